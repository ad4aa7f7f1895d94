/*
 * Wraps two stored settings, a phone number and a name, for one call slot of one button on a
 * device. The base constructor passes the button number and slot to GetData, which looks up both
 * rows by keys built from those numbers. The setters write changes back through the base helpers,
 * which flag the rows as changed.
 */
using I18NPortable;

namespace DeviceStorage
{
    public class CallNumberModel : SettingsModel
    {
        private Settings _phoneNumber;
        private Settings _name;

        public int SlotNumber { get; set; }

        public string CallNumber
        {
            get { return _phoneNumber.Value; }
            set
            {
                // The number is filtered before the comparison, so input that filters down to the
                // stored value marks nothing as changed.
                value = RegionHelper.FilterPhoneNumberString(value);
                SetStringProperty(_phoneNumber, value);
            }
        }

        public string CallNumberDescr
        {
            get { return !string.IsNullOrEmpty(CallNumber) ? CallNumber: "NotSet".Translate(); }
        }

        public string UserName
        {
            get { return _name.Value; }
            set { SetStringProperty(_name, value); }
        }

        public string UserNameDescr 
        {
            get { return !string.IsNullOrEmpty(UserName) ? UserName : "NotSet".Translate(); }
        }

        protected override void GetData(params object[] args)
        {
            var buttonNumber = (int)args[0];
            this.SlotNumber = (int)args[1];

            _phoneNumber  = GetProperty(string.Format("ssbcm{0}-atn{1}", buttonNumber, SlotNumber));
            _name = GetProperty(string.Format("ssbcm{0}-at{1}n", buttonNumber, SlotNumber));
        }

        public CallNumberModel(SettingsManager manager, int deviceId, int buttonNumber, int callNumberSlot) 
            : base(manager, deviceId, buttonNumber, callNumberSlot) {}
    }
}
