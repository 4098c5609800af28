namespace BMS.Facade.Fault
{
    /// <summary>
    /// Fault a workflow returns: a service's fault contract, or the exception itself when it had none.
    /// </summary>
    public class GenericWFServiceFault
    {
        public object ServiceFault { get; set; }
    }
}
