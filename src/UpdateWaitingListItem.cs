/*
 * Workflow activity that translates a facade waiting list item into a data contract and sends it
 * to the bed manager operations service as an update. A FlowId already on the item is kept, and
 * only an empty one is filled with the running workflow instance id. Exceptions from translation
 * or the service are not caught; the finally only records exit tracing.
 */
namespace BMS.Workflows.CustomActivities
{
    using System;
    using System.Activities;
    using System.Reflection;

    using BMS.ServicesWrapper.BMService;

    using Tracing = MinoTia.Tracing;
    using BMSDataContract = BMS.DataContracts;
    using BMSFacadeData = BMS.Facade.Data;
    using BMSTranslator = BMS.Facade.Translators;

    public class UpdateWaitingListItem : CodeActivity
    {
        public InArgument<BMSFacadeData.WaitingListItem> WaitingListItem { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            DateTime enterTime = DateTime.UtcNow;
            if (Tracing.IWTrace.IsEntryEnabled)
                Tracing.IWTrace.Entry(MethodBase.GetCurrentMethod(), enterTime);

            try
            {
                BMSDataContract.WaitingListItem waitingListItem = BMSTranslator.BMOperationsTranslator.ToDataContract(
                    this.WaitingListItem.Get(context));

                if (waitingListItem.FlowId == Guid.Empty)
                    waitingListItem.FlowId = context.WorkflowInstanceId;

                BMSFactory.BedManagerOperationsClientFromWCF.UpdateWaitingListItem(waitingListItem);
            }
            finally
            {
                if (Tracing.IWTrace.IsExitEnabled)
                    Tracing.IWTrace.Exit(MethodBase.GetCurrentMethod(), DateTime.UtcNow, enterTime);
            }
        }
    }
}
