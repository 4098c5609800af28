/*
 * Plain facade data objects passed between the workflow activities and the EIS and configuration
 * services. They hold values only, with no behaviour, and refer to one another either by reference
 * or by HL7 II identifiers.
 */
namespace BMS.Facade.Data
{
    using System;
    using System.Collections.Generic;

    using MinoTia.HL7.DataTypes;
    using MinoTia.HL7.ITS;

    public class Transfer
    {
        public Guid FlowId { get; set; }
    }

    public class WaitingListItem
    {
        public II Id { get; set; }

        public Guid FlowId { get; set; }
    }

    public class BedUnavailable
    {
        public CD Type { get; set; }

        public CD Reason { get; set; }

        public VistaSite VistaSite { get; set; }

        public Bed Bed { get; set; }

        /// <summary>
        /// Nullable so that a missing date stays null: TimeZoneUtil.ConvertObjectDates converts
        /// DateTime and DateTime? properties in place and skips null values.
        /// </summary>
        public DateTime? CreationDate { get; set; }

        public DateTime? EditedDate { get; set; }

        public string CreatedBy { get; set; }

        public string EditedBy { get; set; }
    }

    public class VistaSite
    {
        public II Id { get; set; }
    }

    public class Bed
    {
        public II Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// In the tests these wards carry only an Id, while the full wards with names are served
        /// through IEISOperations.GetWards.
        /// </summary>
        public List<Ward> WardList { get; set; }
    }

    public class Ward
    {
        public II Id { get; set; }

        public string Name { get; set; }
    }

    public class Division
    {
        public string Name { get; set; }

        public Facility Facility { get; set; }
    }

    public class Facility
    {
        public II Id { get; set; }
    }

    public class FacilitySettings
    {
        public string EventMailSender { get; set; }
    }

    public class EventNotification
    {
        public string Name { get; set; }

        public CD BedControllerNotification { get; set; }

        public string BedControllerEmailAddress { get; set; }
    }

    public class VistASettings
    {
        public CD SiteTimeZone { get; set; }
    }
}
