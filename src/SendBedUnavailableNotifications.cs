/*
 * Workflow activity that emails an out-of-service notice for a bed. It shifts the input's dates to
 * the VistA site's time zone and looks up the bed's divisions and wards through EIS. For each
 * division, it mails the bed controller address configured for the "BED_OOS" event. Any exception
 * is traced and swallowed, so a failed notice never faults the workflow.
 */
namespace BMS.Workflows.CustomActivities
{
    using System;
    using System.Activities;
    using System.Collections.Generic;
    using System.Linq;
    using System.Configuration;
    using System.Reflection;

    using BMS.Facade;
    using BMSData = BMS.Facade.Data;
    using BMSTranslator = BMS.Facade.Translators;
    using BMSUtils = BMS.Utils;

    using BMS.ServicesWrapper.EIS;
    using BMS.ServicesWrapper.Security;
    using MinoTia.HL7.ITS;
    using MinoTia.HL7.DataTypes;

    using Tracing = MinoTia.Tracing;

    public class SendBedUnavailableNotifications : CodeActivity
    {
        public InArgument<BMSData.BedUnavailable> BedUnavailable { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            DateTime enterTime = DateTime.UtcNow;
            if (Tracing.IWTrace.IsEntryEnabled)
                Tracing.IWTrace.Entry(MethodBase.GetCurrentMethod(), enterTime);

            try
            {
                BMSData.BedUnavailable bedUnavailable = this.BedUnavailable.Get(context);

                // A null Type is not filtered out and continues as out of service; only a non-null
                // type with another code returns early, and that return still runs the exit
                // tracing.
                if (bedUnavailable.Type != null && bedUnavailable.Type.code != "OOS")
                    return;

                //Convert all dates with the correct time zone
               var vistaSettings = FacadeManager.ConfigurationInterface.GetVistASettings(bedUnavailable.VistaSite.Id);

               TimeZoneInfo timeZone;

               // The site's time zone displayName is used as a system time zone id. If
               // FindSystemTimeZoneById throws, the outer catch traces it before any date has been
               // converted.
               if (vistaSettings != null && vistaSettings.SiteTimeZone != null)
                   timeZone = TimeZoneInfo.FindSystemTimeZoneById(vistaSettings.SiteTimeZone.displayName);
               else
                   timeZone = TimeZoneInfo.Local;

               // Dates on the shared input object are converted in place; the finally below converts
               // them back to UTC however this ends, so later steps never see local times.
               TimeZoneUtil.ConvertObjectDates(bedUnavailable, true, timeZone);

               try
               {
                   IList<BMSData.Division> divisions
                       = EISFactory.InstanceFromWCF.GetDivisionsForBed(bedUnavailable.Bed.Id, bedUnavailable.VistaSite.Id);

                   BMSData.Bed bed = EISFactory.InstanceFromWCF.GetBed(bedUnavailable.Bed.Id, bedUnavailable.VistaSite.Id);

                   IList<BMSData.Ward> wards = new List<BMSData.Ward>();
                   // When the bed lists no wards, wards stays an empty list and the WARD line of
                   // the mail prints blank.
                   if (bed.WardList != null && bed.WardList.Count > 0)
                   {
                       wards = EISFactory.InstanceFromWCF.GetWards(bed.WardList
                           .Select(wrd => wrd.Id).ToList());
                   }

                   // Divisions are checked only after the bed and ward lookups, so those calls run
                   // even when nothing is sent. Returning here still runs the finally that
                   // converts dates back to UTC.
                   if (divisions == null)
                   {
                       return;
                   }

                   // The current Windows domain is passed with the division name and facility to
                   // select which notification settings apply.
                   string senderDomain = SecurityFactory.InstanceWindows.GetCurrentDomain();

                   foreach (BMSData.Division division in divisions)
                   {
                       BMSData.FacilitySettings facilitySettings = FacadeManager.ConfigurationInterface.GetFacilitySettings(division.Facility.Id);
                       IList<BMSData.EventNotification> notificationEmails = FacadeManager.ConfigurationInterface.GetEventNotification(division.Name,
                        senderDomain, division.Facility.Id);

                       string senderAddress = facilitySettings.EventMailSender;

                       string receiverAddress = string.Empty;
                       // The first entry named "BED_OOS" decides the outcome. If its
                       // BedControllerNotification code is "Yes", its address is taken; otherwise
                       // this division gets no mail. Either way the loop stops at that entry.
                       foreach (BMSData.EventNotification eventNotification in notificationEmails)
                       {
                           if (eventNotification.Name.Equals("BED_OOS"))
                           {
                               if (eventNotification.BedControllerNotification.code == "Yes")
                               {
                                   receiverAddress += (string.IsNullOrEmpty(receiverAddress) ? "" : ",") 
                                       + eventNotification.BedControllerEmailAddress;
                                   break;
                               }
                               else
                               { 
                                    break;
                               }
                           }
                       }

                       // Mail is sent only when both the receiver and the facility's
                       // EventMailSender are non-blank.
                       if (!string.IsNullOrWhiteSpace(receiverAddress) && !string.IsNullOrWhiteSpace(senderAddress))
                       {
                           string messageSubject = "BED OUT OF SERVICE";
                           string messageBodyFormat = "WARD: {0} "
                                + Environment.NewLine + "BED: {1} "
                                + Environment.NewLine + "DATE/TIME: {2} "
                                + Environment.NewLine + "BY: {3} "
                                + Environment.NewLine + "REASON: {4} "
                                + Environment.NewLine + "TYPE: {5}";

                           // Example: EditedDate 3 Apr 2012 14:05 gives "04/03/12 14:05", a 24-hour
                           // clock. When EditedDate is null CreationDate is
                           // used, and if both are null Value throws and the mail is skipped.
                           string messageBody = string.Format(messageBodyFormat
                               , wards != null && wards.Count > 0 ? string.Join("; ", wards.Select(w => w.Name)) : string.Empty
                               , bedUnavailable.Bed.Name
                               , (bedUnavailable.EditedDate ?? bedUnavailable.CreationDate).Value.ToString("MM/dd/yy HH:mm")
                               , string.IsNullOrWhiteSpace(bedUnavailable.EditedBy) ? bedUnavailable.CreatedBy : bedUnavailable.EditedBy
                               , bedUnavailable.Reason != null ? bedUnavailable.Reason.displayName : string.Empty
                               , bedUnavailable.Type != null ? bedUnavailable.Type.displayName : string.Empty);

                           // The SMTP host comes from the SmtpHost app setting, and the port is
                           // fixed at 25. A throw here leaves the loop, so later divisions get no
                           // mail.
                           BMSUtils.SendMail.Execute(senderAddress, receiverAddress, messageSubject, messageBody, ConfigurationManager.AppSettings["SmtpHost"], 25);
                       }
                   }
               }
               finally
               {
                   //Convert dates back to UTC
                   TimeZoneUtil.ConvertObjectDates(bedUnavailable, false, timeZone);
               }
            }
            catch (Exception e)
            {
                // Swallowing the exception keeps notification failures from faulting the workflow;
                // they show up only in the trace.
                BMSUtils.Tracer.TraceException(e);
            }
            finally
            {
                if (Tracing.IWTrace.IsExitEnabled)
                    Tracing.IWTrace.Exit(MethodBase.GetCurrentMethod(), DateTime.UtcNow, enterTime);
            }
        }
    }
}
