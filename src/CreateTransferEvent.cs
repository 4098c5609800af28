/*
 * Workflow activity that turns a facade Transfer into a data contract, marks it as an event
 * ("EVN") tied to the running workflow instance, and sends it through the bed manager operations
 * WCF client. It returns the identifier the service assigns. Exit tracing sits in a finally, so it
 * also runs when translation or the service call throws.
 */
namespace BMS.Workflows.CustomActivities
{
    using System;
    using System.Activities;
    using System.Reflection;

    using BMS.ServicesWrapper.BMService;

    using MinoTia.HL7.ITS;

    using Tracing = MinoTia.Tracing;
    using BMSDataContract = BMS.DataContracts;
    using BMSFacadeData = BMS.Facade.Data;
    using BMSTranslator = BMS.Facade.Translators;

    public class CreateTransferEvent : CodeActivity
    {
        public InArgument<BMSFacadeData.Transfer> TransferEvent { get; set; }

        public OutArgument<II> TransferEventId { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            DateTime enterTime = DateTime.UtcNow;
            if (Tracing.IWTrace.IsEntryEnabled)
                Tracing.IWTrace.Entry(MethodBase.GetCurrentMethod(), enterTime);

            try
            {
                BMSDataContract.Transfer transferEvent = BMSTranslator.BMOperationsTranslator.ToDataContract(
                    this.TransferEvent.Get(context));

                // "EVN" is what separates this record from the "REQ" records that
                // CreateTransferRequest sends through the same CreateTransfer call.
                transferEvent.OperationType = "EVN";
                transferEvent.FlowId = context.WorkflowInstanceId;

                // Service exceptions are not caught and fault the workflow.
                II transferEventId = BMSFactory.BedManagerOperationsClientFromWCF.CreateTransfer(transferEvent);
                
                // The output is set only after CreateTransfer returns, so a failed call leaves it
                // unset.
                TransferEventId.Set(context, transferEventId);
            }
            finally
            {
                if (Tracing.IWTrace.IsExitEnabled)
                    Tracing.IWTrace.Exit(MethodBase.GetCurrentMethod(), DateTime.UtcNow, enterTime);
            }
        }
    }
}
