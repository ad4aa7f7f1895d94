/*
 * Maps one SQLite row per device: identity, network and firmware details, record counts and
 * capability flags, plus a one-to-one link to its ActiveTabs row. DeviceManager builds these rows
 * from server JSON, replaces whole rows, and attaches the tabs through SQLiteNetExtensions.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DeviceStorage
{
  public class Device
  {
    /// <summary>
    /// Not auto-incremented; the value is copied from the server JSON, so a row with the same ID
    /// replaces the earlier one.
    /// </summary>
    [PrimaryKey]
    public int ID { set; get; }
    public string Name { set; get; }
    public string Imei { set; get; }
    public string TypeName { set; get; }
    public string PhoneNumber { set; get; }
    public string Description { set; get; }

    public string StatusTime { set; get; }
    public string FirmWare { set; get; }
    public string FwDate { set; get; }
    public int Type { set; get; }
    public int SignalStrength { set; get; }
    public int SignalStrengthDbm { set; get; }
    public int UsersCount { set; get; }
    public int PinCodesCount { set; get; }
    public int TempPinCodesCount { set; get; }
    public int VideoCodesCount { set; get; }
    public int Apn { set; get; }
    public int ButtonsCount { set; get; }
    public int GroupsCount { set; get; }
    public string NetworkId { set; get; }
    public string TorsariaModules { set; get; }
    public string RegisteredDomain { set; get; }

    public bool SupportsTmp { set; get; }
    public bool SupportsLcd { set; get; }
    public bool SupportsTimer { set; get; }
    public bool SupportsScs { set; get; }
    public bool SupportsTemperature { set; get; }
    public bool HasNewSoloPins { set; get; }
    public bool HasHolidays { set; get; }

    /// <summary>
    /// Set to the ActiveTabs row's ID, which equals this device's ID, when UpdateActiveTabs runs;
    /// CreateDevice leaves it at 0.
    /// </summary>
    [ForeignKey(typeof(ActiveTabs))]
    public int ActiveTabsID { get; set; }

    /// <summary>
    /// A relationship attribute rather than a column; SQLiteNetExtensions loads and saves it
    /// through ActiveTabsID.
    /// </summary>
    [OneToOne]
    public ActiveTabs ActiveTabs { get; set; }
  }
}
