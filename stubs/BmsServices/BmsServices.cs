// Stand-in for the bed-manager operations, EIS and configuration WCF services: serves this library's own
// service contracts over SOAP (basic HTTP, SoapCore) from memory. Transfers and waiting-list items are stored
// as they come; the EIS and configuration look-ups answer from the data its caller fills.
// Run: dotnet run --project stubs/BmsServices -- http://127.0.0.1:5080
using System.Collections.Concurrent;
using BMS.Facade;
using BMS.Facade.Data;
using BMS.ServicesWrapper.BMService;
using BMS.ServicesWrapper.EIS;
using MinoTia.HL7.ITS;
using SoapCore;

namespace BmsServices;

public class BmsServer : IBedManagerOperations, IEISOperations, IConfigurationOperations
{
    private static int lastTransferId;

    public static readonly ConcurrentDictionary<string, BMS.DataContracts.Transfer> Transfers = new();
    public static readonly ConcurrentDictionary<string, BMS.DataContracts.WaitingListItem> WaitingListItems = new();
    public static readonly ConcurrentDictionary<string, Bed> Beds = new();
    public static readonly ConcurrentDictionary<string, List<Division>> DivisionsByBed = new();
    public static readonly ConcurrentDictionary<string, Ward> Wards = new();
    public static readonly ConcurrentDictionary<string, VistASettings> VistASettingsBySite = new();
    public static readonly ConcurrentDictionary<string, FacilitySettings> FacilitySettingsByFacility = new();
    public static readonly ConcurrentDictionary<string, List<EventNotification>> EventNotifications = new();

    /// <summary>The key under which an identifier, or a look-up's several, is stored.</summary>
    public static string Key(params object[] parts) => string.Join("|", parts.Select(p => p is II id ? id.root + "^" + id.extension : p));

    public static void Main(string[] args) => Start(args.Length > 0 ? args[0] : "http://127.0.0.1:5080").WaitForShutdown();

    public static WebApplication Start(string url)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder();
        builder.Services.AddSoapCore();
        builder.Services.AddSingleton<BmsServer>();
        builder.Services.AddSingleton<IBedManagerOperations>(s => s.GetRequiredService<BmsServer>());
        builder.Services.AddSingleton<IEISOperations>(s => s.GetRequiredService<BmsServer>());
        builder.Services.AddSingleton<IConfigurationOperations>(s => s.GetRequiredService<BmsServer>());
        WebApplication app = builder.Build();
        app.UseSoapEndpoint<IBedManagerOperations>("/BedManagerOperations.svc", new SoapEncoderOptions());
        app.UseSoapEndpoint<IEISOperations>("/EIS.svc", new SoapEncoderOptions());
        app.UseSoapEndpoint<IConfigurationOperations>("/Configuration.svc", new SoapEncoderOptions());
        app.Urls.Add(url);
        app.Start();
        return app;
    }

    public II CreateTransfer(BMS.DataContracts.Transfer transfer)
    {
        var id = new II { root = "BMS.Transfer", extension = Interlocked.Increment(ref lastTransferId).ToString() };
        Transfers[Key(id)] = transfer;
        return id;
    }

    public void UpdateWaitingListItem(BMS.DataContracts.WaitingListItem waitingListItem) => WaitingListItems[Key(waitingListItem.Id)] = waitingListItem;

    public IList<Division> GetDivisionsForBed(II bed, II vistaSite) => DivisionsByBed.GetValueOrDefault(Key(bed, vistaSite));

    public Bed GetBed(II bed, II vistaSite) => Beds.GetValueOrDefault(Key(bed, vistaSite));

    public IList<Ward> GetWards(List<II> wards) => wards.Select(w => Wards.GetValueOrDefault(Key(w))).OfType<Ward>().ToList();

    public VistASettings GetVistASettings(II vistaSite) => VistASettingsBySite.GetValueOrDefault(Key(vistaSite));

    public FacilitySettings GetFacilitySettings(II facility) => FacilitySettingsByFacility.GetValueOrDefault(Key(facility));

    public IList<EventNotification> GetEventNotification(string division, string domain, II facility)
        => EventNotifications.GetValueOrDefault(Key(division, domain, facility));
}
