/*
 * Converts an exception passed to this workflow activity into a
 * FaultException<GenericWFServiceFault> and returns it through FaultResult. Faults of six known
 * detail types are unwrapped, and their Detail object becomes the ServiceFault. Any other
 * exception is stored as the ServiceFault unchanged. Entry and exit tracing run around the mapping
 * only when the tracer has them switched on.
 */
using System;
using System.Activities;
using System.ServiceModel;
using System.Reflection;
using BMS.Facade.Fault;
using BMS.FaultContracts;
using MinoTia.Tracing;

namespace BMS.Workflows.CustomActivities.Utils
{

    /// <summary>
    ///    Handles Generic Service Fault.
    /// </summary>
    public class HandleGenericServiceFault : CodeActivity
    {

        #region public properties
        
        /// <summary>
        /// Fault Data
        /// </summary>
        public InArgument<Exception> FaultData { get; set; }

        #endregion

        #region public properties
        
        /// <summary>
        /// Fault Result
        /// </summary>
        public OutArgument<FaultException<GenericWFServiceFault>> FaultResult { get; set; }

        #endregion

        #region protected methods

        /// <summary>
        /// Execute
        /// </summary>
        /// <param name="context">context</param>
        protected override void Execute(CodeActivityContext context)
        {
            // Start time, passed again to the exit trace so the trace can pair entry and exit.
            var enterTime = DateTime.UtcNow;
            // Entry is recorded only when entry tracing is on, but the start time above is taken
            // either way so the exit call always has it.
            if (IWTrace.IsEntryEnabled)
            {
                IWTrace.Entry(MethodBase.GetCurrentMethod(), enterTime);
            }

            // The try/finally makes sure the exit trace is written even if reading the argument or
            // building the fault throws.
            try
            {
                // A null input matches none of the typed checks below, so it falls through to the
                // last branch, which wraps null as the ServiceFault.
                var faultData = FaultData.Get(context);
                // Each branch tests one closed generic type. FaultException<T> types with
                // different T are unrelated, so at most one typed branch can match and their order
                // does not change the result.
                if (faultData is FaultException<ConfigValueException>)
                {
                    // The as cast cannot give null here because the is check above has already
                    // succeeded.
                    var configValFault = faultData as FaultException<ConfigValueException>;
                    // Only the Detail payload is copied across, so the incoming fault's reason
                    // text is not carried into the new fault.
                    var fault = new FaultException<GenericWFServiceFault>(
                        new GenericWFServiceFault { ServiceFault = configValFault.Detail });
                    FaultResult.Set(context, fault);
                }
                else if (faultData is FaultException<CustomSQLException>)
                {
                    var customSQLFault = faultData as FaultException<CustomSQLException>;
                    var fault = new FaultException<GenericWFServiceFault>(
                        new GenericWFServiceFault { ServiceFault = customSQLFault.Detail });
                    FaultResult.Set(context, fault);
                }
                else if (faultData is FaultException<DefaultConfigException>)
                {
                    var defaultConfFault = faultData as FaultException<DefaultConfigException>;
                    var fault = new FaultException<GenericWFServiceFault>(
                        new GenericWFServiceFault { ServiceFault = defaultConfFault.Detail });
                    FaultResult.Set(context, fault);
                }
                else if (faultData is FaultException<EntityNotFoundException>)
                {
                    var entityNotFndFault = faultData as FaultException<EntityNotFoundException>;
                    var fault = new FaultException<GenericWFServiceFault>(
                        new GenericWFServiceFault { ServiceFault = entityNotFndFault.Detail });
                    FaultResult.Set(context, fault);
                }
                else if (faultData is FaultException<NullParameterException>)
                {
                    var nullParamFault = faultData as FaultException<NullParameterException>;
                    var fault = new FaultException<GenericWFServiceFault>(
                        new GenericWFServiceFault { ServiceFault = nullParamFault.Detail });
                    FaultResult.Set(context, fault);
                }
                else if (faultData is FaultException<OtherException>)
                {
                    var otherFault = faultData as FaultException<OtherException>;
                    var fault = new FaultException<GenericWFServiceFault>(
                        new GenericWFServiceFault { ServiceFault = otherFault.Detail });
                    FaultResult.Set(context, fault);
                }
                else
                {
                    // Any exception not matched above is wrapped whole rather than unwrapped,
                    // whether it is a plain FaultException, a FaultException with another detail
                    // type, or a non-fault exception.
                    var fault = new FaultException<GenericWFServiceFault>(
                        new GenericWFServiceFault { ServiceFault = faultData });
                    FaultResult.Set(context, fault);
                }
            }
            finally
            {
                if (IWTrace.IsExitEnabled)
                {
                    // MethodBase.GetCurrentMethod resolves to Execute here, the same method named
                    // in the entry trace.
                    IWTrace.Exit(MethodBase.GetCurrentMethod(), DateTime.UtcNow, enterTime);
                }
            }
        }

        #endregion

    }
}
