/*
 * Application object created before any screen. It sets the static Current, starts localization
 * and HTTP settings, opens one SQLite database file in the app's files folder and builds each data
 * manager on that shared connection. IsDataChanged and ResetAllChanged act on a set of nine of
 * those managers.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using DeviceStorage;
using ServerConector;
using ServerConnector;
using SQLite;

namespace EasySetDroid
{
    [Application]
    public class EasySetApp : Application
    {
        /// <summary>
        /// Set in OnCreate, so it is null until the application has been created.
        /// </summary>
        public static EasySetApp Current { get; private set; }

        /// <summary>
        /// Held only on this object; this class does not store it.
        /// </summary>
        public string AuthToken { get; set; }

        public DeviceManager DeviceManager { get; private set; }
        public SettingsManager SettingsManager { get; private set; }
        public PinCodeManager PinCodeManager { get; private set; }
        public TempPinCodeManager TempPinCodeManager { get; private set; }
        public VideoPinCodeManager VideoPinCodeManager { get; private set; }
        public ClipsManager ClipsManager { get; private set; }
        public IntercomGroupManager GroupManager { get; private set; }
        public AdministratorManager AdminManager { get; private set; }
        public TimerManager TimerManager { get; private set; }
        public ButtonManager ButtonManager { get; private set; }
        public ApnManager ApnManager { get; private set; }
        public DirectControlManager DirectControlManager { get; private set; }

        public override void OnCreate()
        {
            base.OnCreate();
            Current = this;
            // Made only for what their constructors set up; the objects are not kept.
            new LocalizationService.App();
            new FlurlSettings();

            var db = new SQLiteConnection(Path.Combine(FilesDir.AbsolutePath, "easyset.db3"));
            DeviceManager = new DeviceManager(db);
            SettingsManager = new SettingsManager(db);
            PinCodeManager = new PinCodeManager(db);
            TempPinCodeManager = new TempPinCodeManager(db);
            VideoPinCodeManager = new VideoPinCodeManager(db);
            ClipsManager = new ClipsManager(db);
            GroupManager = new IntercomGroupManager(db);
            AdminManager = new AdministratorManager(db);
            TimerManager = new TimerManager(db);
            ButtonManager = new ButtonManager(db);
            ApnManager = new ApnManager(db);
            DirectControlManager = new DirectControlManager(db);
        }

        /// <summary>
        /// The device, APN and direct control managers are not in this list, so their data never
        /// counts as changed here and is never reset here.
        /// </summary>
        IEnumerable<IDbManager> DbManagers
        {
            get
            {
                // A new array each call, read from the current properties.
                return new IDbManager[] { SettingsManager, PinCodeManager, TempPinCodeManager, VideoPinCodeManager,
                                          ClipsManager, GroupManager, AdminManager, TimerManager, ButtonManager };
            }
        }

        public bool IsDataChanged(int deviceId)
        {
            // True as soon as any listed manager reports changes for the device.
            return DbManagers.Any(m => m.IsDataChanged(deviceId));
        }

        public void ResetAllChanged(int deviceId)
        {
            foreach (var manager in DbManagers)
                manager.ResetAllChanged(deviceId);
        }

        /// <summary>
        /// Only the settings manager takes server settings responses.
        /// </summary>
        public void UpdateAllSettings(IEnumerable<PostSettingsResponse> settings)
        {
            SettingsManager.UpdateFromResponse(settings);
        }
    }
}
