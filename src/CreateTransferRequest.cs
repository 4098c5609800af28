/*
 * Workflow activity that records a transfer request. It translates the facade Transfer to a data
 * contract, marks it "REQ", tags it with the running workflow instance, and sends it through the
 * same CreateTransfer service call that events use. It outputs both the identifier the service
 * returns and the workflow instance id, so later steps can correlate with this flow. Exceptions
 * from translation or the service propagate to the workflow.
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

    public class CreateTransferRequest : CodeActivity
    {
        public InArgument<BMSFacadeData.Transfer> TransferRequest { get; set; }

        public OutArgument<II> TransferRequestId { get; set; }

        public OutArgument<Guid> WorkflowId { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            DateTime enterTime = DateTime.UtcNow;
            if (Tracing.IWTrace.IsEntryEnabled)
                Tracing.IWTrace.Entry(MethodBase.GetCurrentMethod(), enterTime);

            try
            {
                BMSDataContract.Transfer transferRequest = BMSTranslator.BMOperationsTranslator.ToDataContract(
                    this.TransferRequest.Get(context));

                transferRequest.FlowId = context.WorkflowInstanceId;
                transferRequest.OperationType = "REQ";

                II transferRequestId = BMSFactory.BedManagerOperationsClientFromWCF.CreateTransfer(transferRequest);
                TransferRequestId.Set(context, transferRequestId);
                // Both outputs are set only after CreateTransfer returns, so a service failure
                // leaves neither of them set.
                WorkflowId.Set(context, context.WorkflowInstanceId);
            }
            finally
            {
                if (Tracing.IWTrace.IsExitEnabled)
                    Tracing.IWTrace.Exit(MethodBase.GetCurrentMethod(), DateTime.UtcNow, enterTime);
            }
        }
    }
}
