/*
 * Contract of the bed-manager operations service, whose CreateTransfer returns an II identifier,
 * and a static factory of basic-HTTP channels to it.
 */
namespace BMS.ServicesWrapper.BMService
{
    using System.Configuration;
    using System.ServiceModel;

    using BMS.DataContracts;
    using MinoTia.HL7.ITS;

    [ServiceContract]
    public interface IBedManagerOperations
    {
        [OperationContract]
        II CreateTransfer(Transfer transfer);

        [OperationContract]
        void UpdateWaitingListItem(WaitingListItem waitingListItem);
    }

    public static class BMSFactory
    {
        /// <summary>
        /// One factory per process, built on first use of the class from the
        /// "BedManagerOperationsServiceUrl" app setting; a missing setting fails there as a
        /// TypeInitializationException.
        /// </summary>
        private static readonly ChannelFactory<IBedManagerOperations> bedManagerOperationsFactory = new ChannelFactory<IBedManagerOperations>(
            new BasicHttpBinding(), new EndpointAddress(ConfigurationManager.AppSettings["BedManagerOperationsServiceUrl"]));

        /// <summary>
        /// Client of the bed-manager operations service at app setting "BedManagerOperationsServiceUrl".
        /// </summary>
        public static IBedManagerOperations BedManagerOperationsClientFromWCF
        {
            // Each get creates a new channel; the tests cast one to IContextChannel to build an
            // OperationContext.
            get { return bedManagerOperationsFactory.CreateChannel(); }
        }
    }
}
