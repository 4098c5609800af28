// Stand-in for the .NET Framework's WF4 runtime (System.Activities) and the Receive of its WCF workflow
// services, which nothing serves for .NET: only the members that this library and its hosts call, with the
// framework's signatures. Activities run synchronously on the caller's thread.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Activities;

namespace System.Activities
{
    public abstract class Activity
    {
        internal abstract void Run(ActivityContext context);
    }

    public abstract class CodeActivity : Activity
    {
        protected abstract void Execute(CodeActivityContext context);

        internal override void Run(ActivityContext context) => Execute(new CodeActivityContext(context));
    }

    public abstract class NativeActivity : Activity
    {
        protected abstract void Execute(NativeActivityContext context);

        internal override void Run(ActivityContext context) => Execute(new NativeActivityContext(context));
    }

    public class ActivityContext
    {
        internal readonly Dictionary<object, object> Values;
        internal readonly ExecutionProperties Scope;

        internal ActivityContext(Guid workflowInstanceId, Dictionary<object, object> values, ExecutionProperties scope)
        {
            WorkflowInstanceId = workflowInstanceId;
            Values = values;
            Scope = scope;
        }

        public Guid WorkflowInstanceId { get; }
    }

    public sealed class CodeActivityContext : ActivityContext
    {
        internal CodeActivityContext(ActivityContext context) : base(context.WorkflowInstanceId, context.Values, context.Scope) { }
    }

    public class NativeActivityContext : ActivityContext
    {
        internal NativeActivityContext(ActivityContext context) : base(context.WorkflowInstanceId, context.Values, context.Scope) { }

        public ExecutionProperties Properties => Scope;

        /// <summary>
        /// Here the child runs at once on the caller's thread, and onCompleted is invoked before
        /// ScheduleActivity returns; WF4 only queues the child and calls onCompleted after the
        /// child completes, which is after the parent's Execute has returned.
        /// </summary>
        public ActivityInstance ScheduleActivity(Activity activity, CompletionCallback onCompleted)
        {
            activity.Run(new ActivityContext(WorkflowInstanceId, Values, new ExecutionProperties(Scope)));
            var instance = new ActivityInstance();
            onCompleted?.Invoke(this, instance);
            return instance;
        }
    }

    public delegate void CompletionCallback(NativeActivityContext context, ActivityInstance completedInstance);

    public sealed class ActivityInstance
    {
        internal ActivityInstance() { }
    }

    public sealed class InArgument<T>
    {
        public T Get(ActivityContext context) => context.Values.TryGetValue(this, out object value) ? (T)value : default;
    }

    public sealed class OutArgument<T>
    {
        public void Set(ActivityContext context, T value) => context.Values[this] = value;
    }

    /// <summary>Properties an activity adds for itself and the children it schedules.</summary>
    public sealed class ExecutionProperties : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly Dictionary<string, object> own = new();
        private readonly ExecutionProperties parent;

        internal ExecutionProperties(ExecutionProperties parent) => this.parent = parent;

        public void Add(string name, object property) => own.Add(name, property);

        public object Find(string name) => own.TryGetValue(name, out object property) ? property : parent?.Find(name);

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            foreach (KeyValuePair<string, object> property in own)
                yield return property;
            if (parent != null)
                foreach (KeyValuePair<string, object> property in parent)
                    if (!own.ContainsKey(property.Key))
                        yield return property;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class WorkflowInvoker
    {
        /// <summary>Binds the inputs to the In arguments by name, runs the activity and returns its Out arguments.</summary>
        public static IDictionary<string, object> Invoke(Activity workflow, IDictionary<string, object> inputs)
        {
            var values = new Dictionary<object, object>();
            var outArguments = new Dictionary<string, (object Argument, Type Value)>();
            // Input names that match no In argument are ignored here, whereas WF4's
            // WorkflowInvoker.Invoke rejects them with an ArgumentException.
            foreach (PropertyInfo property in workflow.GetType().GetProperties())
            {
                Type type = property.PropertyType;
                Type kind = type.IsGenericType ? type.GetGenericTypeDefinition() : null;
                if (kind != typeof(InArgument<>) && kind != typeof(OutArgument<>))
                    continue;
                object argument = property.GetValue(workflow) ?? Activator.CreateInstance(type);
                property.SetValue(workflow, argument);
                if (kind == typeof(OutArgument<>))
                    outArguments[property.Name] = (argument, type.GetGenericArguments()[0]);
                else if (inputs.TryGetValue(property.Name, out object input))
                    values[argument] = input;
            }

            workflow.Run(new ActivityContext(Guid.NewGuid(), values, new ExecutionProperties(null)));

            var outputs = new Dictionary<string, object>();
            foreach (var (name, (argument, valueType)) in outArguments)
                outputs[name] = values.TryGetValue(argument, out object value) ? value
                    : valueType.IsValueType ? Activator.CreateInstance(valueType) : null;
            return outputs;
        }
    }
}

namespace System.ServiceModel.Activities
{
    using System.Activities;

    public interface IReceiveMessageCallback
    {
        void OnReceiveMessage(OperationContext operationContext, ExecutionProperties activityExecutionProperties);
    }

    /// <summary>Takes the message of the current OperationContext as received and tells every
    /// IReceiveMessageCallback among its execution properties.</summary>
    public sealed class Receive : Activity
    {
        /// <summary>
        /// No message is awaited here: the callbacks are called at once with
        /// OperationContext.Current, whereas WF4's Receive calls them when a message arrives on its
        /// endpoint.
        /// </summary>
        internal override void Run(ActivityContext context)
        {
            foreach (KeyValuePair<string, object> property in context.Scope)
                (property.Value as IReceiveMessageCallback)?.OnReceiveMessage(OperationContext.Current, context.Scope);
        }
    }
}
