/*
 * Wire forms of a transfer and a waiting-list item for the bed-manager operations service; the
 * DataContract and DataMember attributes choose which properties are serialized.
 */
namespace BMS.DataContracts
{
    using System;
    using System.Runtime.Serialization;

    using MinoTia.HL7.ITS;

    [DataContract]
    public class Transfer
    {
        [DataMember]
        public Guid FlowId { get; set; }

        [DataMember]
        public string OperationType { get; set; }
    }

    [DataContract]
    public class WaitingListItem
    {
        [DataMember]
        public II Id { get; set; }

        [DataMember]
        public Guid FlowId { get; set; }
    }
}
