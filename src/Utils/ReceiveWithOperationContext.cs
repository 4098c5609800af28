/*
 * Wraps a Receive so that the workflow gets the OperationContext of the message received. Execute
 * adds an inspector as an execution property before it schedules Body, and OnBodyCompleted reads
 * the context that the inspector recorded.
 */
namespace BMS.Workflows.CustomActivities.Utils
{
    using System.Activities;
    using System.ServiceModel;

    /// <summary>
    /// Runs its Body (a Receive) and hands on the OperationContext of the message it received.
    /// </summary>
    public class ReceiveWithOperationContext : NativeActivity
    {
        private static readonly string InspectorName = typeof(GetMessageOperationContextInspector).FullName;

        public Activity Body { get; set; }

        public OutArgument<OperationContext> OperationContext { get; set; }

        protected override void Execute(NativeActivityContext context)
        {
            // This must come before ScheduleActivity, so that the scheduled Receive finds the
            // inspector among its execution properties.
            context.Properties.Add(InspectorName, new GetMessageOperationContextInspector());
            context.ScheduleActivity(this.Body, this.OnBodyCompleted);
        }

        private void OnBodyCompleted(NativeActivityContext context, ActivityInstance completedInstance)
        {
            // The lookup uses the same full type name under which Execute added the inspector.
            var inspector = (GetMessageOperationContextInspector)context.Properties.Find(InspectorName);
            this.OperationContext.Set(context, inspector.CurrentOperationContext);
        }
    }
}
