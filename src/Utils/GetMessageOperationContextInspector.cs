/*
 * Receive message callback that stores the OperationContext of an incoming WCF message in
 * CurrentOperationContext, so code holding the same instance can read it after the receive. Each
 * call overwrites the previous value. Entry and exit tracing wrap the assignment, with exit in a
 * finally.
 */
namespace BMS.Workflows.CustomActivities.Utils
{
    using System;
    using System.Reflection;
    using System.Activities;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.ServiceModel.Activities;
    using Tracing = MinoTia.Tracing;

    [DataContractAttribute]
    public class GetMessageOperationContextInspector : IReceiveMessageCallback
    {
        public OperationContext CurrentOperationContext { get; set; }

        public void OnReceiveMessage(OperationContext operationContext, ExecutionProperties activityExecutionProperties)
        {
            DateTime enterTime = DateTime.UtcNow;
            if (Tracing.IWTrace.IsEntryEnabled)
                Tracing.IWTrace.Entry(MethodBase.GetCurrentMethod(), enterTime);

            try
            {
                this.CurrentOperationContext = operationContext;
            }
            finally
            {
                if (Tracing.IWTrace.IsExitEnabled)
                    Tracing.IWTrace.Exit(MethodBase.GetCurrentMethod(), DateTime.UtcNow, enterTime);
            }
        }
    }
}
