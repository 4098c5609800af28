/*
 * Runs the custom activities through WorkflowInvoker against the in-memory SOAP services and a
 * local SMTP server, then checks what the services stored, what mail arrived and what the
 * activities returned. The tests share both servers and their static stores, so parallel runs are
 * turned off. Each mail test first fills the stores through OutOfServiceBed, which also clears the
 * mail received so far.
 */
using System.Activities;
using System.ServiceModel;
using System.ServiceModel.Activities;
using BMS.Facade.Data;
using BMS.Facade.Fault;
using BMS.FaultContracts;
using BMS.ServicesWrapper.BMService;
using BMS.Workflows.CustomActivities;
using BMS.Workflows.CustomActivities.Utils;
using BmsServices;
using MinoTia.HL7.DataTypes;
using MinoTia.HL7.ITS;
using netDumbster.smtp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CustomActivitiesTests
{
    private static readonly SimpleSmtpServer Smtp = SimpleSmtpServer.Start(25);

    /// <summary>
    /// The activities reach these services only if the service URLs in the app settings point at
    /// this port.
    /// </summary>
    static CustomActivitiesTests() => BmsServer.Start("http://127.0.0.1:5081");

    private static IDictionary<string, object> Run(Activity activity, string argument, object value)
        => WorkflowInvoker.Invoke(activity, new Dictionary<string, object> { [argument] = value });

    [Fact]
    public void CreateTransferRequestStoresARequestOfThisWorkflow()
    {
        var outputs = Run(new CreateTransferRequest(), "TransferRequest", new Transfer { FlowId = Guid.NewGuid() });

        var stored = BmsServer.Transfers[BmsServer.Key((II)outputs["TransferRequestId"])];
        // The activity sets the operation type itself, since the translator copies only FlowId.
        Assert.Equal("REQ", stored.OperationType);
        // The stored FlowId is the workflow's own id, the same value that is returned as
        // WorkflowId.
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
        // Unlike a request, an event is stored under a new FlowId instead of the input's.
        Assert.NotEqual(input.FlowId, stored.FlowId);
        Assert.NotEqual(Guid.Empty, stored.FlowId);
    }

    [Fact]
    public void UpdateWaitingListItemKeepsAFlowIdAndFillsAnEmptyOne()
    {
        var kept = new WaitingListItem { Id = new II { root = "WL", extension = "1" }, FlowId = Guid.NewGuid() };
        var empty = new WaitingListItem { Id = new II { root = "WL", extension = "2" } };
        Run(new UpdateWaitingListItem(), "WaitingListItem", kept);
        // The second item's FlowId is Guid.Empty, so a new id must be filled in before it is
        // stored, while the first item keeps its own.
        Run(new UpdateWaitingListItem(), "WaitingListItem", empty);

        Assert.Equal(kept.FlowId, BmsServer.WaitingListItems[BmsServer.Key(kept.Id)].FlowId);
        Assert.NotEqual(Guid.Empty, BmsServer.WaitingListItems[BmsServer.Key(empty.Id)].FlowId);
    }

    /// <summary>An out-of-service bed of two wards, owned by two divisions when owned, the second not told of it.</summary>
    private static BedUnavailable OutOfServiceBed(bool owned, string type = "OOS")
    {
        var site = new II { root = "Site", extension = "1" };
        // Both wards are stored whole for GetWards, while the bed lists them by Id only, so the
        // mail's ward names must come from that look-up.
        var wards = new[] { "1 EAST", "1 WEST" }.Select(n => new Ward { Id = new II { root = "Ward", extension = n }, Name = n }).ToList();
        wards.ForEach(w => BmsServer.Wards[BmsServer.Key(w.Id)] = w);
        // owned + type gives each case its own bed id, such as "TrueOOS" or "FalseOOS", so an
        // unowned bed never finds the divisions stored for an owned one.
        var bed = new Bed { Id = new II { root = "Bed", extension = owned + type }, Name = "B-1", WardList = wards.Select(w => new Ward { Id = w.Id }).ToList() };
        BmsServer.Beds[BmsServer.Key(bed.Id, site)] = bed;
        if (owned)
            BmsServer.DivisionsByBed[BmsServer.Key(bed.Id, site)] = new List<Division>
            {
                Division("MEDICINE", "bms@one.test", "BED_OOS", "controller@one.test"),
                Division("SURGERY", "bms@two.test", "BED_CLEAN", "controller@two.test"),
            };
        BmsServer.VistASettingsBySite[BmsServer.Key(site)] = new VistASettings { SiteTimeZone = new CD { displayName = "Eastern Standard Time" } };
        Smtp.ClearReceivedEmail();
        return new BedUnavailable
        {
            Type = new CD { code = type, displayName = "Out of service" },
            Reason = new CD { displayName = "Broken frame" },
            VistaSite = new VistaSite { Id = site },
            Bed = bed,
            CreationDate = new DateTime(2012, 4, 3, 12, 0, 0, DateTimeKind.Utc),
            EditedDate = new DateTime(2012, 4, 3, 18, 5, 0, DateTimeKind.Utc),
            CreatedBy = "creator",
            EditedBy = "editor",
        };
    }

    private static Division Division(string name, string mailSender, string notification, string controller)
    {
        var facility = new Facility { Id = new II { root = "Facility", extension = name } };
        BmsServer.FacilitySettingsByFacility[BmsServer.Key(facility.Id)] = new FacilitySettings { EventMailSender = mailSender };
        // The key matches what GetEventNotification is asked with: division name, the current
        // Windows domain (the same value that WindowsSecurity returns) and facility id.
        BmsServer.EventNotifications[BmsServer.Key(name, Environment.UserDomainName, facility.Id)] = new List<EventNotification>
        {
            new EventNotification { Name = notification, BedControllerNotification = new CD { code = "Yes" }, BedControllerEmailAddress = controller },
        };
        return new Division { Name = name, Facility = facility };
    }

    [Fact]
    public void SendBedUnavailableNotificationsMailsTheBedControllersInTheSiteTimeZone()
    {
        var bedUnavailable = OutOfServiceBed(owned: true);

        Run(new SendBedUnavailableNotifications(), "BedUnavailable", bedUnavailable);

        var mail = Assert.Single(Smtp.ReceivedEmail);
        Assert.Equal("bms@one.test", mail.FromAddress.Address);
        Assert.Equal("controller@one.test", Assert.Single(mail.ToAddresses).Address);
        Assert.Equal("BED OUT OF SERVICE", mail.Subject);
        // The body uses EditedDate, not CreationDate: 18:05 UTC becomes 14:05 in the site zone,
        // which is four hours behind UTC under daylight saving on that date.
        Assert.Equal(string.Join(Environment.NewLine, "WARD: 1 EAST; 1 WEST ", "BED: B-1 ", "DATE/TIME: 04/03/12 14:05 ", "BY: editor ",
            "REASON: Broken frame ", "TYPE: Out of service"), mail.MessageParts[0].BodyData.Replace("\r\n", Environment.NewLine));
        // DateTime equality ignores Kind, so these two checks confirm only that both dates end
        // with their UTC clock values again after the mail is built.
        Assert.Equal(new DateTime(2012, 4, 3, 18, 5, 0), bedUnavailable.EditedDate);
        Assert.Equal(new DateTime(2012, 4, 3, 12, 0, 0), bedUnavailable.CreationDate);
    }

    [Fact]
    public void SendBedUnavailableNotificationsSendsNothingForAnotherTypeNoDivisionOrNoSettings()
    {
        // No mail goes out for the "CLEANING" type, even though the bed has divisions.
        Run(new SendBedUnavailableNotifications(), "BedUnavailable", OutOfServiceBed(owned: true, "CLEANING"));
        Assert.Empty(Smtp.ReceivedEmail);

        var withoutDivision = OutOfServiceBed(owned: false);
        Run(new SendBedUnavailableNotifications(), "BedUnavailable", withoutDivision);
        Assert.Empty(Smtp.ReceivedEmail);
        Assert.Equal(new DateTime(2012, 4, 3, 18, 5, 0), withoutDivision.EditedDate);

        var withoutSettings = OutOfServiceBed(owned: true);
        // Clearing all facility settings leaves no sender address, so nothing is sent, and the
        // dates must still end unchanged.
        BmsServer.FacilitySettingsByFacility.Clear();
        Run(new SendBedUnavailableNotifications(), "BedUnavailable", withoutSettings);
        Assert.Empty(Smtp.ReceivedEmail);
        Assert.Equal(new DateTime(2012, 4, 3, 18, 5, 0), withoutSettings.EditedDate);
    }

    [Fact]
    public void HandleGenericServiceFaultUnwrapsAKnownFaultContractAndKeepsAnyOtherExceptionWhole()
    {
        var detail = new EntityNotFoundException();
        var other = new InvalidOperationException();

        var unwrapped = Run(new HandleGenericServiceFault(), "FaultData", new FaultException<EntityNotFoundException>(detail));
        var whole = Run(new HandleGenericServiceFault(), "FaultData", other);

        // A FaultException<T> is reduced to its Detail, while any other exception is kept whole;
        // both come back wrapped in FaultException<GenericWFServiceFault>.
        Assert.Same(detail, ((FaultException<GenericWFServiceFault>)unwrapped["FaultResult"]).Detail.ServiceFault);
        Assert.Same(other, ((FaultException<GenericWFServiceFault>)whole["FaultResult"]).Detail.ServiceFault);
    }

    [Fact]
    public void ReceiveWithOperationContextHandsOnTheReceivedMessagesContext()
    {
        // The proxy implements IContextChannel, which the OperationContext constructor requires;
        // it is never opened.
        var operationContext = new OperationContext((IContextChannel)BMSFactory.BedManagerOperationsClientFromWCF);

        // The scope makes this the OperationContext.Current that Receive hands to the inspector.
        using (new OperationContextScope(operationContext))
        {
            var outputs = WorkflowInvoker.Invoke(new ReceiveWithOperationContext { Body = new Receive() }, new Dictionary<string, object>());
            Assert.Same(operationContext, outputs["OperationContext"]);
        }
    }
}
