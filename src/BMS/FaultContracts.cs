/*
 * Empty fault contracts that a service can send as the detail of a FaultException<T>;
 * HandleGenericServiceFault lifts such a detail into GenericWFServiceFault.ServiceFault.
 */
namespace BMS.FaultContracts
{
    using System.Runtime.Serialization;

    [DataContract]
    public class ConfigValueException { }

    [DataContract]
    public class CustomSQLException { }

    [DataContract]
    public class DefaultConfigException { }

    [DataContract]
    public class EntityNotFoundException { }

    [DataContract]
    public class NullParameterException { }

    [DataContract]
    public class OtherException { }
}
