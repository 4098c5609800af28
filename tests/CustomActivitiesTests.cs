using System.Activities;
using BMS.Facade.Data;
using BMS.Workflows.CustomActivities;
using BmsServices;
using MinoTia.HL7.ITS;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CustomActivitiesTests
{
    static CustomActivitiesTests() => BmsServer.Start("http://127.0.0.1:5081");

    private static IDictionary<string, object> Run(Activity activity, string argument, object value)
        => WorkflowInvoker.Invoke(activity, new Dictionary<string, object> { [argument] = value });

    [Fact]
    public void CreateTransferRequestStoresARequestOfThisWorkflow()
    {
        var outputs = Run(new CreateTransferRequest(), "TransferRequest", new Transfer { FlowId = Guid.NewGuid() });

        var stored = BmsServer.Transfers[BmsServer.Key((II)outputs["TransferRequestId"])];
        Assert.Equal("REQ", stored.OperationType);
        Assert.Equal((Guid)outputs["WorkflowId"], stored.FlowId);
        Assert.NotEqual(Guid.Empty, stored.FlowId);
    }

    [Fact]
    public void CreateTransferEventStoresAnEventOfThisWorkflow()
    {
        var input = new Transfer { FlowId = Guid.NewGuid() };
        var outputs = Run(new CreateTransferEvent(), "TransferEvent", input);

        var stored = BmsServer.Transfers[BmsServer.Key((II)outputs["TransferEventId"])];
        Assert.Equal("EVN", stored.OperationType);
        Assert.NotEqual(input.FlowId, stored.FlowId);
        Assert.NotEqual(Guid.Empty, stored.FlowId);
    }

    [Fact]
    public void UpdateWaitingListItemKeepsAFlowIdAndFillsAnEmptyOne()
    {
        var kept = new WaitingListItem { Id = new II { root = "WL", extension = "1" }, FlowId = Guid.NewGuid() };
        var empty = new WaitingListItem { Id = new II { root = "WL", extension = "2" } };
        Run(new UpdateWaitingListItem(), "WaitingListItem", kept);
        Run(new UpdateWaitingListItem(), "WaitingListItem", empty);

        Assert.Equal(kept.FlowId, BmsServer.WaitingListItems[BmsServer.Key(kept.Id)].FlowId);
        Assert.NotEqual(Guid.Empty, BmsServer.WaitingListItems[BmsServer.Key(empty.Id)].FlowId);
    }
}
