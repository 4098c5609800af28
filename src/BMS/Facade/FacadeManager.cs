/*
 * Contract of the configuration service and a static factory of basic-HTTP channels to it, built
 * from the "ConfigurationServiceUrl" app setting.
 */
namespace BMS.Facade
{
    using System.Collections.Generic;
    using System.Configuration;
    using System.ServiceModel;

    using BMS.Facade.Data;
    using MinoTia.HL7.ITS;

    [ServiceContract]
    public interface IConfigurationOperations
    {
        [OperationContract]
        VistASettings GetVistASettings(II vistaSite);

        [OperationContract]
        FacilitySettings GetFacilitySettings(II facility);

        [OperationContract]
        IList<EventNotification> GetEventNotification(string division, string domain, II facility);
    }

    public static class FacadeManager
    {
        /// <summary>
        /// Built once, on first use of the class; a missing app setting makes the EndpointAddress
        /// constructor throw, and that surfaces as a TypeInitializationException.
        /// </summary>
        private static readonly ChannelFactory<IConfigurationOperations> configurationFactory = new ChannelFactory<IConfigurationOperations>(
            new BasicHttpBinding(), new EndpointAddress(ConfigurationManager.AppSettings["ConfigurationServiceUrl"]));

        /// <summary>
        /// Client of the configuration service at app setting "ConfigurationServiceUrl".
        /// </summary>
        public static IConfigurationOperations ConfigurationInterface
        {
            // Each get creates a new channel from the shared factory; closing it is left to the
            // caller.
            get { return configurationFactory.CreateChannel(); }
        }
    }
}
