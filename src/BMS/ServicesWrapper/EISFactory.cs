/*
 * Contract of the EIS look-up service for beds, their divisions and wards, and a static factory of
 * basic-HTTP channels to it.
 */
namespace BMS.ServicesWrapper.EIS
{
    using System.Collections.Generic;
    using System.Configuration;
    using System.ServiceModel;

    using BMS.Facade.Data;
    using MinoTia.HL7.ITS;

    [ServiceContract]
    public interface IEISOperations
    {
        [OperationContract]
        IList<Division> GetDivisionsForBed(II bed, II vistaSite);

        [OperationContract]
        Bed GetBed(II bed, II vistaSite);

        [OperationContract]
        IList<Ward> GetWards(List<II> wards);
    }

    public static class EISFactory
    {
        /// <summary>
        /// Shared by all callers and built on first use of the class from the "EISServiceUrl" app
        /// setting.
        /// </summary>
        private static readonly ChannelFactory<IEISOperations> eisFactory = new ChannelFactory<IEISOperations>(
            new BasicHttpBinding(), new EndpointAddress(ConfigurationManager.AppSettings["EISServiceUrl"]));

        /// <summary>
        /// Client of the EIS service at app setting "EISServiceUrl".
        /// </summary>
        public static IEISOperations InstanceFromWCF
        {
            // Each get creates a new channel from the shared factory.
            get { return eisFactory.CreateChannel(); }
        }
    }
}
