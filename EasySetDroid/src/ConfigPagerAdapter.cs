/*
 * Builds the set of configuration tabs shown in a pager for one device. CreateAdapter picks a
 * subclass from the device type. The base constructor stores the device and then calls that
 * subclass's AddFragments, which registers each tab through AddFragment. Every registered tab goes
 * into allFragments, but only tabs whose active flag is true also go into activeFragments, and the
 * pager's Count, GetItem and titles read only that list. The active flags come from
 * device.ActiveTabs, and when it is null every tab counts as active. Dispose disposes every
 * wrapped fragment, including inactive ones, and empties both lists.
 */
using System;
using Android.Support.V4.App;
using DeviceStorage;
using EasySetDroid.Fragments.Solo;
using ZXing.Client.Result;
using EasySetDroid.Fragments.Zeus;
using EasySetDroid.Fragments.Gsw;
using EasySetDroid.Fragments;
using EasySetDroid.Fragments.SoloKp;
using System.Collections.Generic;
using Java.Lang;
using I18NPortable;
using System.Linq;
using ServerConnector.Logic.Functions.Systems;


namespace EasySetDroid
{
    /// <summary>
    /// Pairs a fragment with its display title and a short identifier code; the identifier is what
    /// GetActiveTabsString emits, and the wrapper is exposed to callers through the IDeviceTab
    /// interface via DeviceTabs.
    /// </summary>
    public class FragmentWrapper: IDeviceTab
    {
        public Android.Support.V4.App.Fragment Fragment { get; set; }
        public string Title { get ; set; }

        public string Identifier { get; set ; }

        public FragmentWrapper(Android.Support.V4.App.Fragment fragment, string title, string identifier)
        {
            Fragment=fragment;
            Title=title;
            Identifier=identifier;
        }
    }


    public abstract class ConfigPagerAdapter : FragmentStatePagerAdapter
    {
       /// <summary>
       /// These static fields are computed once, when the type is first initialised, from the
       /// translation in effect at that moment; later changes of language do not update them
       /// because nothing reassigns them here.
       /// </summary>
       public static string INTERCOM = "Intercom".Translate();
       public static string PIN_CODES = "PinAccessCodes".Translate();
       public static string TEMP_CODES = "SpinCodes".Translate();
       public static string VIDEO_CODES = "VideoCodes".Translate();
       public static string DIGITAL = "DigitalInterface".Translate();
       public static string CID = "CallerIDNo".Translate();
       public static string INPUTS = "Inputs".Translate();
       public static string OUTPUTS = "Outputs".Translate();
       public static string ADMINISTRATORS = "Administrators".Translate();
       public static string MISC="Misc".Translate();
       /// <summary>
       /// Unlike the others, TIMER passes an empty string as a format argument, so any placeholder
       /// in the translated text is filled with nothing, and Trim strips the spacing that may
       /// remain around it.
       /// </summary>
       public static string TIMER="Timer".Translate("").Trim();
       public static string EVENTS="EventsLog".Translate();
       public static string SERVICE_BUTTON="ServiceButton".Translate();
       public static string GENERAL="General".Translate();
       public static string IP_CONFIG="IPTab".Translate();
       public static string TEMPERATURE="TemperatureManagement".Translate();

       /// <summary>
       /// Tabs the pager actually shows, kept in registration order; a pager position is an index
       /// into this list.
       /// </summary>
       private List<FragmentWrapper> activeFragments=new List<FragmentWrapper>();
       /// <summary>
       /// Every registered tab, active or not; handed out by DeviceTabs and walked by Dispose.
       /// </summary>
       private List<IDeviceTab> allFragments=new List<IDeviceTab>();

       /// <summary>
       /// Set by the base constructor before AddFragments runs, so subclasses can read it while
       /// registering tabs.
       /// </summary>
       protected Device device;
       /// <summary>
       /// Called from the base constructor, so it runs before any subclass constructor body; state
       /// that a subclass assigns in its own constructor body would not be set yet. The subclasses
       /// here have empty constructors.
       /// </summary>
       protected abstract void AddFragments();
       /// <summary>
       /// Shortcut used by the *Active properties; it may be null, which those properties treat as
       /// every tab being enabled.
       /// </summary>
       private ActiveTabs at{get{return device.ActiveTabs;}}

       /// <summary>
       /// Returns the live list itself rather than a copy, so callers see the Clear performed in
       /// Dispose.
       /// </summary>
       public List<IDeviceTab> DeviceTabs { get {
                    return allFragments;
            } }
       /// <summary>
       /// Joins the identifiers of the active tabs in pager order, then appends "comlg" and "sysmg"
       /// when ActiveTabs enables them. For example, active tabs "inter" and "pinac" with CommsLog
       /// true give "inter,pinac,comlg". With no active tabs and no extras the result is an empty
       /// string.
       /// </summary>
       public string GetActiveTabsString()
       { var toReturn = activeFragments.Select((x)=>x.Identifier).ToList();
            
            // These two codes have no tab registered here and depend only on ActiveTabs. When
            // ActiveTabs is null they are left out, even though every registered tab then counts
            // as active.
            if (device.ActiveTabs != null && device.ActiveTabs.CommsLog){
                   toReturn.Add("comlg");
             }
            if (device.ActiveTabs != null && device.ActiveTabs.SysManagement){
                 toReturn.Add("sysmg");
             }
            return string.Join(",",toReturn.ToArray());
    
        }

       /// <summary>
       /// Each flag is true when the device has no ActiveTabs, otherwise it mirrors the matching
       /// ActiveTabs field. They are read only while AddFragments runs, so changing ActiveTabs
       /// later does not move already registered tabs between the lists.
       /// </summary>
       public bool AdminsActive { get{ return at==null||at.Admins;} }
       public bool IntercomActive { get{ return at==null||at.Intercom;} }
       public bool PinCodesActive { get{ return at==null||at.PinAccess;} }
       public bool TempCodesActive { get{ return at==null||at.TempPinAccess;} }
       public bool VideoCodesActive { get{ return at==null||at.VideoPinAccess;} }
       public bool UsersActive { get{ return at==null||at.Users;} }
       public bool DigitalInterfaceActive { get{ return at==null||at.DigitInterface;} }
       public bool TorsariaActive { get{ return at==null||at.Torsaria;} }
       public bool TemperatureActive { get{ return at==null||at.TempManagement;} }
       public bool InputsActive { get{ return at==null||at.Inputs;} }
       public bool OutputsActive { get{ return at==null||at.Outputs;} }
       public bool MiscActive { get{ return at==null||at.Misc;} }
       public bool TimerActive { get{ return at==null||at.Timer;} }
       public bool LogActive { get{ return at==null||at.EventLog;} }
       public bool ServiceButtonActive { get{ return at==null||at.ServiceButton;} }
       public bool GeneralActive { get{ return at==null||at.General;} }
       public bool IPConfigActive { get{ return at==null||at.IpConfig;} }

        /// <summary>
        /// True when the settings manager holds any "spcg-modep" parameter for this device; only
        /// its presence is tested, not its value. It switches the PIN tab away from
        /// PinCodesFragment in several adapters.
        /// </summary>
        public bool HasPinModeSettings {
            get => EasySetApp.Current.SettingsManager.GetParameter("spcg-modep", device.ID) != null;
        }

        /// <summary>
        /// True when a "switch-advanced-pin" parameter exists for this device; it is combined with
        /// the extended PIN structure check to choose the video codes fragment.
        /// </summary>
        public bool HasExtendedVPinOptions{
            get => EasySetApp.Current.SettingsManager.GetParameter("switch-advanced-pin", device.ID) != null;
        }

        /// <summary>
        /// Maps the integer device.Type to an adapter subclass, with several controller ids sharing
        /// one adapter. Constructing the adapter immediately creates every tab's fragment. Any type
        /// not listed returns null, so callers must handle a null adapter.
        /// </summary>
        public static ConfigPagerAdapter CreateAdapter(FragmentManager fm, Device device)
        {   switch (device.Type)
            {
                // All five Zeus variants share ZeusPagerAdapter, which then tells them apart to
                // choose the outputs count.
                case (int)ControllerTypeId.Zeus:
                case (int)ControllerTypeId.Zeus_CE:
                case (int)ControllerTypeId.Zeus_CE2:
                case (int)ControllerTypeId.N8_CE_ZEUS_KP2:
                case (int)ControllerTypeId.N8_CE_ZEUS_KP2_REV2:
                    return new ZeusPagerAdapter(fm, device);
                case (int)ControllerTypeId.GSW2:
                case (int)ControllerTypeId.SOLO_CE:
                    return new Gsw2PagerAdapter(fm, device);
                case (int)ControllerTypeId.N8_SMALL_INTERCOM:
                    return new SoloPagerAdapter(fm, device);
                case (int)ControllerTypeId.N8_KP:
                case (int)ControllerTypeId.EV11_KP:
                    return new SoloKpPagerAdapter(fm, device);
                case (int)ControllerTypeId.W_LOCK:
                    return new WlockPagerAdapter(fm, device);
                case (int)ControllerTypeId.GSW1:
                case (int)ControllerTypeId.GSW1_VIDEO:
                    return new Gsw1PagerAdapter(fm, device);
                case (int)ControllerTypeId.N8_SMALL:
                    return new AlbaPagerAdapter(fm, device);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The cast holds because AddFragment is the only code that fills allFragments, and it
        /// always adds a FragmentWrapper. Clearing both lists afterwards makes Count return 0.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            foreach (var tab in allFragments)
            {
                ((FragmentWrapper)tab).Fragment.Dispose();
            }
            allFragments.Clear();
            activeFragments.Clear();
        }

        /// <summary>
        /// Registration order is tab order. The fragment instance is created by the caller even
        /// when isActive is false, and it is then kept only in allFragments. Identifiers are not
        /// checked for duplicates.
        /// </summary>
        protected void AddFragment(Android.Support.V4.App.Fragment fragment, string title, string identificator, bool isActive)
        {
            var item = new FragmentWrapper(fragment, title, identificator);
            allFragments.Add(item);
            if (isActive)
            {
                activeFragments.Add(item);
            }
        }

        /// <summary>
        /// The device must be stored before AddFragments, because the registration code and every
        /// *Active property read it.
        /// </summary>
        protected ConfigPagerAdapter(FragmentManager fm, Device device) : base(fm)
        {
            this.device = device;
            AddFragments();
        }
        /// <summary>
        /// Returning PositionNone makes the ViewPager treat every page as removed when the data set
        /// changes, so it rebuilds the pages instead of keeping existing ones at their old
        /// positions.
        /// </summary>
        public override int GetItemPosition(Java.Lang.Object objectValue)
        {
            return PositionNone;
        }
        /// <summary>
        /// Hands back the same stored fragment instance on each call rather than creating a new
        /// one; position is expected to lie in the range 0 to Count-1.
        /// </summary>
        public override Fragment GetItem(int position)
        {
            return activeFragments[position].Fragment;
        }

        /// <summary>
        /// Only active tabs are counted, so inactive ones never reach the pager.
        /// </summary>
        public override int Count
        {
            get
            {
                return activeFragments.Count;
            }
        }
        /// <summary>
        /// The plain title string is wrapped in a Java string because the pager API expects an
        /// ICharSequence.
        /// </summary>
        public override ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(activeFragments[position].Title);
        }
    }

    /// <summary>
    /// Tab layout for the controller types that CreateAdapter maps to GSW2 and SOLO_CE; the one-
    /// and two-argument fragment parameters here use 2.
    /// </summary>
    public class Gsw2PagerAdapter : ConfigPagerAdapter
    {
        public Gsw2PagerAdapter(FragmentManager fm, Device device) : base(fm, device) { }

        protected override void AddFragments()
        {

            AddFragment(Fragments.Solo.IntercomFragment.NewInstance(device.ID, true), INTERCOM, "inter", IntercomActive);
            // A PIN tab is added only when the device has PIN codes. Without pin-mode settings it
            // uses PinCodesFragment. With them, an extended PIN structure gives
            // TorsariaCodesFragment in TEMP_CODES mode with true, an SCS device gives
            // STANDARD_CODES with false, and a device with neither gets no PIN tab at all.
            if (device.PinCodesCount > 0)
            {
                if (!HasPinModeSettings)
                {
                    AddFragment(PinCodesFragment.NewInstance(device.ID), PIN_CODES, "pinac", PinCodesActive);
                }
                else
                {
                    if (DeviceStorage.FWUtils.HasExtendedPinsVpinsStructure(device))
                    {
                        AddFragment(TorsariaCodesFragment.NewInstance(device.ID, TorsariaCodesFragment.TEMP_CODES, true), PIN_CODES, "pinac", PinCodesActive);
                    }
                    else if (device.SupportsScs)
                    {
                        AddFragment(TorsariaCodesFragment.NewInstance(device.ID, TorsariaCodesFragment.STANDARD_CODES, false), PIN_CODES, "pinac", PinCodesActive);
                    }
                }
            }
            // Extended structure or SCS support selects TorsariaCodesFragment in TEMP_CODES mode,
            // with the extended flag passed through; otherwise the older SPinCodesFragment is
            // used.
            if (device.TempPinCodesCount > 0)
            {
                if (DeviceStorage.FWUtils.HasExtendedPinsVpinsStructure(device) || device.SupportsScs)
                {
                    AddFragment(TorsariaCodesFragment.NewInstance(device.ID, TorsariaCodesFragment.TEMP_CODES, DeviceStorage.FWUtils.HasExtendedPinsVpinsStructure(device)), TEMP_CODES, "pinte", TempCodesActive);
                }
                else
                {
                    AddFragment(SPinCodesFragment.NewInstance(device.ID, 2), TEMP_CODES, "pinte", TempCodesActive);
                }
            }
            if (device.VideoCodesCount > 0)
            {
                // && binds tighter than ||, so this reads (extended && advanced-pin) || SCS. For
                // example, an SCS device without the extended structure takes this branch, and its
                // fragment receives false as the third argument.
                if (DeviceStorage.FWUtils.HasExtendedPinsVpinsStructure(device) && HasExtendedVPinOptions || device.SupportsScs)
                {
                    AddFragment(TorsariaCodesFragment.NewInstance(device.ID, TorsariaCodesFragment.VIDEO_CODES, DeviceStorage.FWUtils.HasExtendedPinsVpinsStructure(device) && HasExtendedVPinOptions), VIDEO_CODES, "video", VideoCodesActive);
                }
                else
                {
                    AddFragment(VideoCodesFragment.NewInstance(device.ID, 2), VIDEO_CODES, "video", VideoCodesActive);
                }
            }
            AddFragment(Fragments.Solo.DigitalInterfaceFragment.NewInstance(device.ID, true, true), DIGITAL, "digin", DigitalInterfaceActive);
            // Adds the modules tab only for a non-empty value other than "NONE", and passes that
            // string on to the fragment; this tab's title is a fixed, untranslated literal.
            if (!string.IsNullOrEmpty(device.TorsariaModules) && device.TorsariaModules != "NONE")
            {
                AddFragment(Fragments.Gsw.TorsariaModulesFragment.NewInstance(device.ID, device.TorsariaModules), "TORSARIA", "torsaria", TorsariaActive);
            }
            // SCS devices list caller IDs through TorsariaCodesFragment in CLIPS mode; others use
            // UsersFragment, which receives the user count.
            if (device.UsersCount > 0)
            {
                if (device.SupportsScs)
                {
                    AddFragment(TorsariaCodesFragment.NewInstance(device.ID, TorsariaCodesFragment.CLIPS, false), CID, "users", UsersActive);
                }
                else
                {
                    AddFragment(Fragments.Gsw.UsersFragment.NewInstance(device.ID, 2, device.UsersCount), CID, "users", UsersActive);
                }
            }
            AddFragment(Fragments.Solo.InputsFragment.NewInstance(device.ID, 2, false), INPUTS, "input", InputsActive);
            AddFragment(Fragments.Solo.OutputsFragment.NewInstance(device.ID, 2, 2), OUTPUTS, "outpt", OutputsActive);
            AddFragment(Fragments.AdministratorsFragment.NewInstance(device.ID), ADMINISTRATORS, "admin", AdminsActive);
            AddFragment(MiscViewFragment.NewInstance(device.ID), MISC, "miscc", MiscActive);
            // Temperature depends on device support, while the timer tab below is always added in
            // this adapter, unlike the other adapters, which check SupportsTimer.
            if(device.SupportsTemperature)
            {
                AddFragment(TemperatureFragment.NewInstance(device.ID), TEMPERATURE, "temps",  TemperatureActive);
            }
            AddFragment(TimerSettingsFragment.NewInstance(device.ID), TIMER, "timer", TimerActive);
            AddFragment(LogFragment.NewInstance(device.ID), EVENTS, "loggg", LogActive);

        }
    }

    /// <summary>
    /// Tab layout for GSW1 and GSW1_VIDEO; the fragment parameters here use 1 where other adapters
    /// use 2.
    /// </summary>
    public class Gsw1PagerAdapter : ConfigPagerAdapter
    {
        public Gsw1PagerAdapter(FragmentManager fm, Device device) : base(fm, device) { }

        protected override void AddFragments()
        {
            // Compares device.Type with the raw code 12. Every tab guarded by this flag is skipped
            // for the other type that CreateAdapter routes here.
            bool hasPowerSupplyModule = device.Type == 12;

            if (hasPowerSupplyModule)
            {
                // Unlike Gsw2 there is no SCS branch: with pin-mode settings but no extended
                // structure, no PIN tab is added.
                if (device.PinCodesCount > 0)
                {
                    if (!HasPinModeSettings)
                    { 
                        AddFragment(PinCodesFragment.NewInstance(device.ID), PIN_CODES, "pinac", PinCodesActive);
                    }
                    else if (DeviceStorage.FWUtils.HasExtendedPinsVpinsStructure(device))
                    {
                        AddFragment(TorsariaCodesFragment.NewInstance(device.ID, TorsariaCodesFragment.TEMP_CODES, true), PIN_CODES, "pinac", PinCodesActive);
                    }
                }
                if (device.TempPinCodesCount > 0)
                {
                    AddFragment(SPinCodesFragment.NewInstance(device.ID, 1), TEMP_CODES, "pinte", TempCodesActive);
                }
            }
            if (device.VideoCodesCount > 0)
            {
                // TorsariaCodesFragment is chosen only when all three conditions hold; in every
                // other case, including types without the flag, the plain VideoCodesFragment is
                // used.
                if (DeviceStorage.FWUtils.HasExtendedPinsVpinsStructure(device) && HasExtendedVPinOptions && hasPowerSupplyModule)
                {
                    // The third argument repeats the extended structure check, which is always
                    // true inside this branch.
                    AddFragment(TorsariaCodesFragment.NewInstance(device.ID, TorsariaCodesFragment.VIDEO_CODES, DeviceStorage.FWUtils.HasExtendedPinsVpinsStructure(device)), VIDEO_CODES, "video", VideoCodesActive);
                }
                else
                {
                    AddFragment(VideoCodesFragment.NewInstance(device.ID, 1), VIDEO_CODES, "video", VideoCodesActive);
                }

            }


            // Users, inputs and outputs are added for both types that reach this adapter, subject
            // only to their active flags.
            AddFragment(Fragments.Gsw.UsersFragment.NewInstance(device.ID, 1, device.UsersCount), CID, "users", UsersActive);
            AddFragment(Fragments.Solo.InputsFragment.NewInstance(device.ID, 1, false), INPUTS, "input", InputsActive);
            AddFragment(Fragments.Solo.OutputsFragment.NewInstance(device.ID, 1, 1), OUTPUTS, "outpt", OutputsActive);
            // Digital interface and event log tabs need the same type 12 flag, while Misc and
            // Administrators do not.
            if (hasPowerSupplyModule)
            {
                AddFragment(Fragments.Solo.DigitalInterfaceFragment.NewInstance(device.ID, true, false), DIGITAL, "digin", DigitalInterfaceActive);
            }
            AddFragment(Fragments.AdministratorsFragment.NewInstance(device.ID), ADMINISTRATORS, "admin", AdminsActive);
            AddFragment(MiscViewFragment.NewInstance(device.ID), MISC, "miscc", MiscActive);
            // The timer tab depends on the device reporting timer support.
            if (device.SupportsTimer)
            {
                AddFragment(TimerSettingsFragment.NewInstance(device.ID), TIMER, "timer", TimerActive);
            }
            if (hasPowerSupplyModule)
            {
                AddFragment(LogFragment.NewInstance(device.ID), EVENTS, "loggg", LogActive);
            }

        }
    }
    /// <summary>
    /// Same layout as the type 12 path of Gsw1PagerAdapter, but every code tab is available and the
    /// digital interface and log tabs are always added.
    /// </summary>
    public class WlockPagerAdapter : ConfigPagerAdapter
    {
        public WlockPagerAdapter(FragmentManager fm, Device config) : base(fm, config) { }

        protected override void AddFragments()
        {

            // With pin-mode settings but no extended structure, no PIN tab is added.
            if (device.PinCodesCount > 0)
            {
                if (!HasPinModeSettings)
                {
                    AddFragment(PinCodesFragment.NewInstance(device.ID), PIN_CODES, "pinac", PinCodesActive);
                }
                else if (DeviceStorage.FWUtils.HasExtendedPinsVpinsStructure(device))
                {
                    AddFragment(TorsariaCodesFragment.NewInstance(device.ID, TorsariaCodesFragment.TEMP_CODES, true), PIN_CODES, "pinac", PinCodesActive);
                }
            }
            if (device.TempPinCodesCount > 0)
            {
                AddFragment(SPinCodesFragment.NewInstance(device.ID, 1), TEMP_CODES, "pinte", TempCodesActive);
            }
            if (device.VideoCodesCount > 0)
            {
                // Without the SCS alternative that Gsw2 has, the extended video fragment needs
                // both the extended structure and the advanced-pin parameter.
                if (DeviceStorage.FWUtils.HasExtendedPinsVpinsStructure(device) && HasExtendedVPinOptions)
                {
                    AddFragment(TorsariaCodesFragment.NewInstance(device.ID, TorsariaCodesFragment.VIDEO_CODES, true), VIDEO_CODES, "video", VideoCodesActive);
                }
                else
                {
                    AddFragment(VideoCodesFragment.NewInstance(device.ID, 1), VIDEO_CODES, "video", VideoCodesActive);
                }

            }


            AddFragment(Fragments.Gsw.UsersFragment.NewInstance(device.ID, 1, device.UsersCount), CID, "users", UsersActive);
            AddFragment(Fragments.Solo.InputsFragment.NewInstance(device.ID, 1, false), INPUTS, "input", InputsActive);
            AddFragment(Fragments.Solo.OutputsFragment.NewInstance(device.ID, 1, 1), OUTPUTS, "outpt", OutputsActive);
            AddFragment(Fragments.Solo.DigitalInterfaceFragment.NewInstance(device.ID, true, false), DIGITAL, "digin", DigitalInterfaceActive);
            AddFragment(Fragments.AdministratorsFragment.NewInstance(device.ID), ADMINISTRATORS, "admin", AdminsActive);
            AddFragment(MiscViewFragment.NewInstance(device.ID), MISC, "miscc", MiscActive);
            if (device.SupportsTimer)
            {
                AddFragment(TimerSettingsFragment.NewInstance(device.ID), TIMER, "timer", TimerActive);
            }
            AddFragment(LogFragment.NewInstance(device.ID), EVENTS, "loggg", LogActive);

        }
    }
    /// <summary>
    /// Layout for N8_SMALL_INTERCOM; it mirrors WlockPagerAdapter but starts with an intercom tab
    /// and uses 2 as the fragment parameter.
    /// </summary>
    public class SoloPagerAdapter : ConfigPagerAdapter
    {
        public SoloPagerAdapter(FragmentManager fm, Device device) : base(fm, device) { }

        protected override void AddFragments()
        {

            // Same intercom fragment as Gsw2 but created with false instead of true.
            AddFragment(Fragments.Solo.IntercomFragment.NewInstance(device.ID, false), INTERCOM, "inter", IntercomActive);
            if (device.PinCodesCount > 0)
            {
                if (!HasPinModeSettings)
                {
                    AddFragment(PinCodesFragment.NewInstance(device.ID), PIN_CODES, "pinac", PinCodesActive);
                }
                else if (DeviceStorage.FWUtils.HasExtendedPinsVpinsStructure(device))
                {
                    AddFragment(TorsariaCodesFragment.NewInstance(device.ID, TorsariaCodesFragment.TEMP_CODES, true), PIN_CODES, "pinac", PinCodesActive);
                }
            }
            if (device.TempPinCodesCount > 0)
            {
                AddFragment(SPinCodesFragment.NewInstance(device.ID, 2), TEMP_CODES, "pinte", TempCodesActive);
            }
            if (device.VideoCodesCount > 0)
            {
                if (DeviceStorage.FWUtils.HasExtendedPinsVpinsStructure(device) && HasExtendedVPinOptions)
                {
                    AddFragment(TorsariaCodesFragment.NewInstance(device.ID, TorsariaCodesFragment.VIDEO_CODES, true), VIDEO_CODES, "video", VideoCodesActive);
                }
                else
                {
                    AddFragment(VideoCodesFragment.NewInstance(device.ID, 2), VIDEO_CODES, "video", VideoCodesActive);
                }

            }
            AddFragment(Fragments.Gsw.UsersFragment.NewInstance(device.ID, 2, device.UsersCount), CID, "users", UsersActive);
            // The third InputsFragment argument is true here, while Gsw2, Gsw1 and Wlock pass
            // false.
            AddFragment(Fragments.Solo.InputsFragment.NewInstance(device.ID, 2, true), INPUTS, "input", InputsActive);
            AddFragment(Fragments.Solo.OutputsFragment.NewInstance(device.ID, 2, 2), OUTPUTS, "outpt", OutputsActive);
            AddFragment(Fragments.Solo.DigitalInterfaceFragment.NewInstance(device.ID, true, true), DIGITAL, "digin", DigitalInterfaceActive);
            AddFragment(Fragments.AdministratorsFragment.NewInstance(device.ID), ADMINISTRATORS, "admin", AdminsActive);
            AddFragment(MiscViewFragment.NewInstance(device.ID), MISC, "miscc", MiscActive);
            if (device.SupportsTimer)
            {
                AddFragment(TimerSettingsFragment.NewInstance(device.ID), TIMER, "timer", TimerActive);
            }
            AddFragment(LogFragment.NewInstance(device.ID), EVENTS, "loggg", LogActive);

        }
    }
    /// <summary>
    /// Layout for N8_KP and EV11_KP: SoloKp's intercom fragment, followed by a service button tab
    /// that no other adapter adds.
    /// </summary>
    public class SoloKpPagerAdapter : ConfigPagerAdapter
    {
        public SoloKpPagerAdapter(FragmentManager fm, Device device) : base(fm, device) { }

        protected override void AddFragments()
        {

            AddFragment(Fragments.SoloKp.IntercomFragment.NewInstance(device.ID), INTERCOM, "inter", IntercomActive);
            AddFragment(Fragments.SoloKp.ServiceButtonFragment.NewInstance(device.ID), SERVICE_BUTTON, "servc", ServiceButtonActive);
            if (device.PinCodesCount > 0)
            {
                if (!HasPinModeSettings)
                {
                    AddFragment(PinCodesFragment.NewInstance(device.ID), PIN_CODES, "pinac", PinCodesActive);
                }
                else if (DeviceStorage.FWUtils.HasExtendedPinsVpinsStructure(device))
                {
                    AddFragment(TorsariaCodesFragment.NewInstance(device.ID, TorsariaCodesFragment.TEMP_CODES, true), PIN_CODES, "pinac", PinCodesActive);
                }
            }
            if (device.TempPinCodesCount > 0)
            {
                AddFragment(SPinCodesFragment.NewInstance(device.ID, 2), TEMP_CODES, "pinte", TempCodesActive);
            }
            if (device.VideoCodesCount > 0)
            {
                if (DeviceStorage.FWUtils.HasExtendedPinsVpinsStructure(device) && HasExtendedVPinOptions)
                {
                    AddFragment(TorsariaCodesFragment.NewInstance(device.ID, TorsariaCodesFragment.VIDEO_CODES, true), VIDEO_CODES, "video", VideoCodesActive);
                }
                else
                {
                    AddFragment(VideoCodesFragment.NewInstance(device.ID, 2), VIDEO_CODES, "video", VideoCodesActive);
                }

            }
            AddFragment(Fragments.Gsw.UsersFragment.NewInstance(device.ID, 2, device.UsersCount), CID, "users", UsersActive);
            AddFragment(Fragments.Solo.InputsFragment.NewInstance(device.ID, 2, true), INPUTS, "input", InputsActive);
            AddFragment(Fragments.Solo.OutputsFragment.NewInstance(device.ID, 2, 2), OUTPUTS, "outpt", OutputsActive);
            // The digital interface fragment gets false as its first argument, where Solo passes
            // true.
            AddFragment(Fragments.Solo.DigitalInterfaceFragment.NewInstance(device.ID, false, true), DIGITAL, "digin", DigitalInterfaceActive);
            AddFragment(Fragments.AdministratorsFragment.NewInstance(device.ID), ADMINISTRATORS, "admin", AdminsActive);
            AddFragment(MiscViewFragment.NewInstance(device.ID), MISC, "miscc", MiscActive);
            if (device.SupportsTimer)
            {
                AddFragment(TimerSettingsFragment.NewInstance(device.ID), TIMER, "timer", TimerActive);
            }
            AddFragment(LogFragment.NewInstance(device.ID), EVENTS, "loggg", LogActive);

        }
    }
    /// <summary>
    /// Layout for N8_SMALL. It has no pin-mode, extended structure or SCS checks, so each code tab
    /// uses the plain fragment whenever its count is above zero.
    /// </summary>
    public class AlbaPagerAdapter : ConfigPagerAdapter
    {
        public AlbaPagerAdapter(FragmentManager fm, Device device) : base(fm, device) { }

        protected override void AddFragments()
        {

            AddFragment(Fragments.SoloKp.IntercomFragment.NewInstance(device.ID), INTERCOM, "inter", IntercomActive);
            if (device.PinCodesCount > 0)
            {
                AddFragment(PinCodesFragment.NewInstance(device.ID), PIN_CODES, "pinac", PinCodesActive);
            }
            if (device.TempPinCodesCount > 0)
            {
                AddFragment(SPinCodesFragment.NewInstance(device.ID, 2), TEMP_CODES, "pinte", TempCodesActive);
            }
            if (device.VideoCodesCount > 0)
            {
                AddFragment(VideoCodesFragment.NewInstance(device.ID, 2), VIDEO_CODES, "video", VideoCodesActive);
            }
            AddFragment(Fragments.Gsw.UsersFragment.NewInstance(device.ID, 2, device.UsersCount), CID, "users", UsersActive);
            AddFragment(Fragments.Solo.InputsFragment.NewInstance(device.ID, 2, true), INPUTS, "input", InputsActive);
            AddFragment(Fragments.Solo.OutputsFragment.NewInstance(device.ID, 2, 2), OUTPUTS, "outpt", OutputsActive);
            AddFragment(Fragments.AdministratorsFragment.NewInstance(device.ID), ADMINISTRATORS, "admin", AdminsActive);
            AddFragment(MiscViewFragment.NewInstance(device.ID), MISC, "miscc", MiscActive);
            if (device.SupportsTimer)
            {
                AddFragment(TimerSettingsFragment.NewInstance(device.ID), TIMER, "timer", TimerActive);
            }
            AddFragment(LogFragment.NewInstance(device.ID), EVENTS, "loggg", LogActive);

        }
    }

    /// <summary>
    /// Layout for the five Zeus variants; unlike the others, it starts with Administrators and ends
    /// with General and IP configuration tabs.
    /// </summary>
    public class ZeusPagerAdapter : ConfigPagerAdapter
    {
        public ZeusPagerAdapter(FragmentManager fm, Device device) : base(fm, device) { }

        protected override void AddFragments()
        {


            // Chosen from the Zeus variants that CreateAdapter routes here: Zeus and Zeus_CE give
            // 4, N8_CE_ZEUS_KP2 gives 8, and the remaining two, Zeus_CE2 and N8_CE_ZEUS_KP2_REV2,
            // give 2. The same number is passed to the inputs, outputs, users and video fragments.
            int outputsCount;

            if (device.Type == (int)ControllerTypeId.Zeus || device.Type == (int)ControllerTypeId.Zeus_CE)
            {
                outputsCount = 4;
            }
            else
            if (device.Type == (int)ControllerTypeId.N8_CE_ZEUS_KP2)
            {
                outputsCount = 8;
            }
            else
            {
                outputsCount = 2;
            }

            AddFragment(Fragments.AdministratorsFragment.NewInstance(device.ID), ADMINISTRATORS, "admin", AdminsActive);
            AddFragment(Fragments.Zeus.InputsFragment.NewInstance(device.ID, outputsCount), INPUTS, "input", InputsActive);
            // N8_CE_ZEUS_KP2, the only variant with 8, gets no outputs tab.
            if (device.Type != (int)ControllerTypeId.N8_CE_ZEUS_KP2)
            {
                AddFragment(Fragments.Solo.OutputsFragment.NewInstance(device.ID, outputsCount, outputsCount), OUTPUTS, "outpt", OutputsActive);
            }
            AddFragment(MiscViewFragment.NewInstance(device.ID), MISC, "miscc", MiscActive);
            // Only the variants with 4, Zeus and Zeus_CE, get the caller ID tab.
            if (outputsCount == 4)
            {
                AddFragment(Fragments.Gsw.UsersFragment.NewInstance(device.ID, outputsCount, device.UsersCount), CID, "users", UsersActive);
            }
            if (device.VideoCodesCount > 0)
            {
                AddFragment(VideoCodesFragment.NewInstance(device.ID, outputsCount), VIDEO_CODES, "video", VideoCodesActive);
            }
            // General and IP configuration are added for every Zeus variant and hidden only
            // through their active flags.
            AddFragment(GeneralFragment.NewInstance(device.ID), GENERAL, "genrl", GeneralActive);
            AddFragment(AlarmServerFragment.NewInstance(device.ID), IP_CONFIG, "ipcfg", IPConfigActive);
        }
    }
}
