/*
 * Wraps one administrator record of one device so its fields can be edited as properties. The base
 * constructor fetches the record from AdministratorManager by admin number and device id, and
 * keeps it for the model's lifetime. Every property reads from and writes into that same object. A
 * setter that changes a field calls UpdateAdmin, which sets the record's Changed flag and hands
 * the record back to the manager. Control turns the stored control-mode string into an index from
 * 0 to 2, and that index also selects the description text.
 */
using I18NPortable;

namespace DeviceStorage
{
    public abstract class SingleAdminModelBase
    {
        /// <summary>
        /// Used twice: to load the record in the constructor and to save it again in UpdateAdmin.
        /// </summary>
        protected AdministratorManager manager;
        protected int deviceId;
        protected Administrator admin;

        protected SingleAdminModelBase(AdministratorManager man, int deviceId, int adminNumber)
        {
            manager = man;
            this.deviceId = deviceId;
            // Fetched once here; no member of this class reloads it, so every property reflects
            // this one object.
            admin = manager.GetParameter(adminNumber, deviceId);
        }

        protected void UpdateAdmin()
        {
            // Changed is set before Update so the saved record carries the flag; every setter that
            // alters a field goes through here.
            admin.Changed = true;
            manager.Update(admin);
        }
    }

    public class SingleAdminModel : SingleAdminModelBase
    {
        public string PhoneNumber
        {
            get { return admin.PhoneNumber; }
            set
            {
                // Compares the raw input before filtering. With "+123" stored, setting "+1 23"
                // passes this test, filters back to "+123" and still triggers an update.
                if (PhoneNumber != value)
                {
                    value = RegionHelper.FilterPhoneNumberString(value);
                    admin.PhoneNumber = value;

                    UpdateAdmin();
                }
            }
        }

        public string PhoneNumberDescr
        {
            // A null or empty number shows the translated "NotSet" text instead.
            get { return (!string.IsNullOrEmpty(PhoneNumber) ? PhoneNumber : "NotSet".Translate()); }
        }

        public string UserName
        {
            get { return admin.UserName; }
            set
            {
                if (UserName != value)
                {
                    admin.UserName = value;

                    UpdateAdmin();
                }
            }
        }

        public string UserNameDescr
        {
            get { return !string.IsNullOrEmpty(UserName) ? UserName : "NotSet".Translate(); }
        }

        public int Control
        {
            get
            {
                // A null or empty mode means 0, "V" means 1, and any other string, "M" included,
                // means 2.
                if (string.IsNullOrEmpty(admin.ControlMode))
                {
                    return 0;
                }

                if (admin.ControlMode == "V")
                {
                    return 1;
                }

                return 2;
            }
            set
            {
                // Unlike the other setters, there is no equality check here, so assigning the
                // current index still writes the record and calls UpdateAdmin.
                admin.ControlMode = GetControlCharValue(value);
                UpdateAdmin();
            }
        }

        /// <summary>
        /// Inverse of the Control getter. Any value other than 1 or 2 becomes "", which reads back
        /// as 0; for example, 5 stores "" and Control then returns 0.
        /// </summary>
        private string GetControlCharValue(int val)
        {
            if (val == 1) return "V";
            if (val == 2) return "M";
            return "";
        }

        // input
        public bool LinkInput1
        {
            // This flag and the boolean flags below share one pattern: the field is written and
            // UpdateAdmin is called only when the new value differs, so assigning the same value
            // again causes no update.
            get { return admin.Input1; }
            set
            {
                if (LinkInput1 != value)
                {
                    admin.Input1 = value;
                    UpdateAdmin();
                }
            }
        }

        public bool LinkInput2
        {
            get { return admin.Input2; }
            set
            {
                if (LinkInput2 != value)
                {
                    admin.Input2 = value;
                    UpdateAdmin();
                }
            }
        }

        public bool LinkInput3
        {
            get { return admin.Input3; }
            set
            {
                if (LinkInput3 != value)
                {
                    admin.Input3 = value;
                    UpdateAdmin();
                }
            }
        }

        public bool LinkInput4
        {
            get { return admin.Input4; }
            set
            {
                if (LinkInput4 != value)
                {
                    admin.Input4 = value;
                    UpdateAdmin();
                }
            }
        }

        public bool PeriodicTest
        {
            get { return admin.PeriodicTest; }
            set
            {
                if (PeriodicTest != value)
                {
                    admin.PeriodicTest = value;
                    UpdateAdmin();
                }
            }
        }

        public bool LowCreditAlert
        {
            get { return admin.LowCreditAlert; }
            set
            {
                if (LowCreditAlert != value)
                {
                    admin.LowCreditAlert = value;
                    UpdateAdmin();
                }
            }
        }

        public bool NotAuthorizedCall
        {
            get { return admin.UnauthorizedCall; }
            set
            {
                if (NotAuthorizedCall != value)
                {
                    admin.UnauthorizedCall = value;
                    UpdateAdmin();
                }
            }
        }

        public bool LogStatus
        {
            get { return admin.LogFull; }
            set
            {
                if (LogStatus != value)
                {
                    admin.LogFull = value;
                    UpdateAdmin();
                }
            }
        }

        public bool Notifications
        {
            get { return admin.Notify; }
            set
            {
                if (Notifications != value)
                {
                    admin.Notify = value;
                    UpdateAdmin();
                }
            }
        }

        public bool TamperSwitch
        {
            get { return admin.TamperSwitch; }
            set
            {
                if (TamperSwitch != value)
                {
                    admin.TamperSwitch = value;
                    UpdateAdmin();
                }
            }
        }

        public bool SystemOnOff
        {
            get { return admin.SystemArmDisarm; }
            set
            {
                if (SystemOnOff != value)
                {
                    admin.SystemArmDisarm = value;
                    UpdateAdmin();
                }
            }
        }

        public bool PowerDown
        {
            get { return admin.PowerDown; }
            set
            {
                if (PowerDown != value)
                {
                    admin.PowerDown = value;
                    UpdateAdmin();
                }
            }
        }

        public bool LowBattery
        {
            get { return admin.BatteryLow; }
            set
            {
                if (LowBattery != value)
                {
                    admin.BatteryLow = value;
                    UpdateAdmin();
                }
            }
        }

        public bool Temperature
        {
            get { return admin.Temperature; }
            set
            {
                if (Temperature != value)
                {
                    admin.Temperature = value;
                    UpdateAdmin();
                }
            }
        }

        public string GetSelectedDescription()
        {
            // Control can return 2, so ZeusControlOptions needs at least three entries for this
            // lookup not to throw.
            return ParamsConstants.ZeusControlOptions[Control];
        }

        /// <summary>
        /// Only forwards to the base constructor, which loads the record.
        /// </summary>
        public SingleAdminModel(AdministratorManager manager, int deviceId, int adminNumber) : base(manager, deviceId, adminNumber)
        {

        }
    }
}
