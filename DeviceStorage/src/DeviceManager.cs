/*
 * Keeps the local SQLite device table in step with server device data and answers lookups against
 * it. Device reads and writes go through a repository over the connection, while ActiveTabs rows
 * and the device-to-tabs link use the raw connection. CreateDevice turns each DeviceJson into a
 * fresh Device, which is then stored one row at a time or by a full wipe and reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using ServerConector;
using SQLite;
using SQLiteNetExtensions.Extensions;

namespace DeviceStorage
{
  public class DeviceManager 
  {
    private readonly IRepository<Device> repository;
    private readonly SQLiteConnection db;

    /// <summary>
    /// Creates only the Device and ActiveTabs tables, so a new database is usable for every method
    /// here.
    /// </summary>
    public DeviceManager(SQLiteConnection conn)
    {
      db = conn;
      db.CreateTable<Device>();
      db.CreateTable<ActiveTabs>();
      repository = new Repository<Device>(db);
    }

    public Device GetDevice(int id)
    {            
      return repository.GetWithChildren(id);
    }

    public Device GetDeviceByPhone(string phone)
    {
      // string.Equals is an exact, case-sensitive match, and the phone number is not normalised.
      return repository.Get(x => x.PhoneNumber.Equals(phone));
    }

    public Device GetDeviceByName(string deviceName)
    {
      return repository.Get(x => x.Name.Equals(deviceName));
    }

    public IList<Device> GetDevices()
    {
      var devices = new List<Device>(repository.GetAll());
      // Sorted by Name with the default comparer, while GetDevicesWithChildren keeps repository
      // order.
      return devices.OrderBy(x => x.Name).ToList();
    }

    public IList<Device> GetDevicesWithChildren()
    {
      return new List<Device>(repository.GetAllWithChildren());
    }

    public void UpdateDevice(Device device)
    {
      repository.InsertOrReplace(device);
    }

    public JObject GetPendingDeviceJson(string phoneNumber)
    {
      var device = repository.Get(x => x.PhoneNumber.Equals(phoneNumber));
      var pendingJson = new JObject();

      // The id key is added only when ID is positive, so a device with ID 0 is sent without one.
      if (device.ID > 0)
      {
        pendingJson.Add("id", device.ID);
      }

      // Type 0 counts as unset and is sent as JSON null. For example, Type 3 gives "type": 3, and
      // Type 0 gives "type": null.
      int? type = device.Type == 0 ? (int?)null : device.Type;
      pendingJson.Add("phone_number", device.PhoneNumber);
      pendingJson.Add("name", device.Name);
      pendingJson.Add("type", type);
      pendingJson.Add("apn", device.Apn);
      pendingJson.Add("imei", device.Imei);
      pendingJson.Add("description", device.Description);

      return pendingJson;
    }

    private Device CreateDevice(DeviceJson jsonD)
    {
      // Null counts become 0, and a null Name, PhoneNumber or Description becomes an empty string,
      // while FirmWare, FwDate, Imei and similar text fields stay null. ActiveTabsID is not set
      // and stays 0, so storing the result replaces any earlier tabs link.
      var d = new Device()
      {
        ID = jsonD.Id,
        Name = jsonD.Name ?? "",
        Type = jsonD.Type ?? 0,
        TypeName = jsonD.TypeName,
        PhoneNumber = jsonD.PhoneNumber ?? "",
        Apn = jsonD.Apn ?? 0,
        ButtonsCount = jsonD.ButtonsCount ?? 0,
        PinCodesCount = jsonD.PinCodesCount ?? 0,
        TempPinCodesCount = jsonD.TempPinCodesCount ?? 0,
        VideoCodesCount = jsonD.VideoCodesCount ?? 0,
        GroupsCount = jsonD.GroupsCount ?? 0,
        Description = jsonD.Description ?? "",
        FirmWare = jsonD.FirmWare,
        FwDate = jsonD.FwDate,
        SignalStrength = jsonD.SignalStrength ?? 0,
        SignalStrengthDbm = jsonD.SignalStrengthDbm ?? 0,
        NetworkId = jsonD.NetworkId,
        TorsariaModules = jsonD.TorsariaModules,
        SupportsTmp = jsonD.SupportsTmp,
        SupportsLcd = jsonD.SupportsLcd,
        SupportsTimer = jsonD.SupportsTimer,
        SupportsScs = jsonD.SupportsScs,
        SupportsTemperature = jsonD.SupportsTemperature,
        HasNewSoloPins = jsonD.HasNewSoloPin,
        HasHolidays = jsonD.HasHolidays,
        StatusTime = jsonD.StatusTime,
        Imei = jsonD.Imei,
        UsersCount = jsonD.UsersCount ?? 0,
        RegisteredDomain = jsonD.HwDomain.ToString()
      };

      return d;
    }

    public void UpdateSingleDevice(DeviceJson deviceJson)
    {
      var device = CreateDevice(deviceJson);
      repository.InsertOrReplace(device);
    }

    public void UpdateDevices(IEnumerable<DeviceJson> devicesJson)
    {
      // All device rows are deleted first, so devices missing from the new list disappear;
      // ActiveTabs rows are left untouched.
      repository.DeleteAll<Device>();
      var devices = new List<Device>();

      foreach (var jsonD in devicesJson)
      {
        var d = CreateDevice(jsonD);
        devices.Add(d);
      }

      repository.InsertAll(devices);
    }

    public void UpdateActiveTabs(ActiveTabs tabs)
    {
      db.InsertOrReplace(tabs);
    }

    /// <summary>
    /// Order matters: the device is loaded, the tabs row is built and saved, and then
    /// UpdateWithChildren stores the device with ActiveTabsID pointing at that row.
    /// </summary>
    public void UpdateActiveTabs(int deviceId, string activeTabs)
    {
      Device dev = GetDevice(deviceId);
      var tabs = CreateActiveTabsRecord(deviceId, activeTabs);
      dev.ActiveTabs = tabs;
      db.UpdateWithChildren(dev);
    }

    private ActiveTabs CreateActiveTabsRecord(int deviceId, string data)
    {
      var tabsRecord = db.Table<ActiveTabs>().Where(p => p.ID == deviceId).FirstOrDefault();

      if (tabsRecord == null)
      {
        tabsRecord = new ActiveTabs();
        tabsRecord.ID = deviceId;
      }

      // Each flag is true when its code appears anywhere in data, and all 19 flags are
      // overwritten. Example: "admin,users,timer" sets Admins, Users and Timer true and the other
      // 16 false.
      if (!string.IsNullOrEmpty(data))
      {
        tabsRecord.Admins = data.Contains("admin");
        tabsRecord.CommsLog = data.Contains("comlg");
        tabsRecord.PinAccess = data.Contains("pinac");
        tabsRecord.TempPinAccess = data.Contains("pinte");
        tabsRecord.VideoPinAccess = data.Contains("video");
        tabsRecord.Intercom = data.Contains("inter");
        tabsRecord.ServiceButton = data.Contains("servc");
        tabsRecord.Users = data.Contains("users");
        tabsRecord.Outputs = data.Contains("outpt");
        tabsRecord.Inputs = data.Contains("input");
        tabsRecord.DigitInterface = data.Contains("digin");
        tabsRecord.Torsaria = data.Contains("torsaria");
        tabsRecord.Misc = data.Contains("miscc");
        tabsRecord.IpConfig = data.Contains("ipcfg");
        tabsRecord.TempManagement = data.Contains("temps");
        tabsRecord.Timer = data.Contains("timer");
        tabsRecord.General = data.Contains("genrl");
        tabsRecord.EventLog = data.Contains("loggg");
        tabsRecord.SysManagement = data.Contains("sysmg");
      }
      else
      { // Enable all by default
        // Reflection covers every bool property declared on ActiveTabs, so a new flag is enabled
        // here automatically but needs its own line in the branch above; the int ID fails the type
        // check.
        foreach (var p in tabsRecord.GetType().GetTypeInfo().DeclaredProperties)
        {
          if (p.PropertyType == typeof(bool))
          {
            p.SetValue(tabsRecord, true);
          }
        }
      }

      // The row is saved before it is returned, so it exists when the device is linked to it.
      UpdateActiveTabs(tabsRecord);

      return tabsRecord;
    }
  }
}
