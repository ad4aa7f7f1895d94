/*
 * Reads and edits which outputs a code or an input is linked to. The links live in a single string
 * owned by a subclass. Subclasses supply that string through DataValue and persist a rebuilt
 * string through Update, which sets the record's Changed flag and passes it to its manager. With
 * no module, outputs are digits in the leading run of the string; with a module, each output is
 * the module name followed by its number. Every OutputN getter reads DataValue again, so nothing
 * is cached.
 */
using System.Text;
using System.Text.RegularExpressions;
using DeviceStorage;

namespace DeviceStorage
{
    public abstract class TorsariaOutputLinksData
    {
        protected readonly string _module;
        /// <summary>
        /// The raw link string of the record a subclass wraps.
        /// </summary>
        protected abstract string DataValue { get; }

        public string Name
        {
            get { return _module; }
        }
        /// <summary>
        /// Counts outputs 1 to 4 whatever the module. For "12A1" with module "A" the result is 1,
        /// from A1 only.
        /// </summary>
        public int CheckedOutputs
        {
            get
            {
                int count = 0;
                if (Output1)
                {
                    count++;
                }
                if (Output2)
                {
                    count++;
                }
                if (Output3)
                {
                    count++;
                }
                if (Output4)
                {
                    count++;
                }
                return count;
            }
        }

        public bool Output1
        {
            get
            {
                return GetSharedOutputProperty(_module + "1", DataValue);
            }
            set
            {
                SetSharedBoolValue(1, DataValue, value);
            }
        }

        public bool Output2
        {
            get
            {
                return GetSharedOutputProperty(_module + "2", DataValue);
            }
            set
            {
                SetSharedBoolValue(2, DataValue, value);
            }
        }
        public bool Output3
        {
            get
            {
                return GetSharedOutputProperty(_module + "3", DataValue);
            }
            set
            {
                SetSharedBoolValue(3, DataValue, value);
            }
        }
        public bool Output4
        {
            get
            {
                return GetSharedOutputProperty(_module + "4", DataValue);
            }
            set
            {
                SetSharedBoolValue(4, DataValue, value);
            }
        }


        public TorsariaOutputLinksData(string module)
        {
            _module = module;
            
        }

        protected abstract void Update(string value);

        /// <summary>
        /// Every selected entry is followed by a space, so a non-empty result ends with one. With
        /// no module, outputs appear as "M1" and "M2", and 3 and 4 are never listed.
        /// </summary>
        public string GetSelectedOutputsString()
        {
            var sb = new StringBuilder();

            if (string.IsNullOrEmpty(_module))
            {
                if (Output1)
                {
                    sb.Append("M").Append("1").Append(" ");
                }

                if (Output2)
                {
                    sb.Append("M").Append("2").Append(" ");
                }
            }
            else
            {
                if (Output1)
                {
                    sb.Append(_module).Append("1").Append(" ");
                }

                if (Output2)
                {
                    sb.Append(_module).Append("2").Append(" ");
                }

                if (Output3)
                {
                    sb.Append(_module).Append("3").Append(" ");
                }

                if (Output4)
                {
                    sb.Append(_module).Append("4").Append(" ");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Uses the digit form when there is no module and the module-name form otherwise. It is
        /// virtual so a subclass can override this choice.
        /// </summary>
        protected virtual void SetSharedBoolValue(int output, string dataVal, bool value)
        {
            if (string.IsNullOrEmpty(_module))
            {
                SetSharedOutputProperty(output.ToString(), dataVal, value);
            }
            else
            {
                SetSharedModuleOutputProperty(_module + output.ToString(), dataVal, value);
            }
        }

        /// <summary>
        /// Cuts off the leading digits (the module-less links), adds or removes the module entry in
        /// the rest, then puts the digits back in front. Example: setting "A3" on "12A1" gives
        /// "12A1A3"; clearing "A1" from that gives "12A3".
        /// </summary>
        private void SetSharedModuleOutputProperty(string module, string value, bool set)
        {
            if (set)
            {
                var digit = Regex.Match(value, @"^\d+(?=.*)").Value;
                value = value.Substring(digit.Length);
                value = FormatSharedOutputValue(module, value);
                if (!string.IsNullOrEmpty(digit))
                {
                    value = value.Insert(0, digit);
                }
            }
            else
            {
                // Removes every occurrence of the module-output text.
                value = value.Replace(module, "");
            }
            Update(value);
        }

        /// <summary>
        /// Works only on the leading digit run. Example: setting "1" on "2" gives "12"; clearing
        /// "1" from "12" gives "2"; clearing "2" from "2" leaves an empty string, which is stored
        /// as "0".
        /// </summary>
        private void SetSharedOutputProperty(string output, string value, bool set)
        {
            // Zeros are stripped from the whole string first, so a stored "0" meaning "no links"
            // becomes empty before parsing.
            value = value.Replace("0", "");

            string front;

            var reg = @"^\d+(?=.*)";

            front = Regex.Match(value, reg).Value;

            if (set)
            {
                front = FormatSharedOutputValue(output, front);
            }
            else
            {
                front = front.Replace(output, "");
            }

            // TrimStart drops the old leading 1s and 2s so that the rebuilt run takes their place.
            value = value.TrimStart('1', '2').Insert(0, front);

            value = value == "" ? "0" : value;

            Update(value);
        }

        /// <summary>
        /// A purely numeric key means a module-less output digit, searched for in the leading digit
        /// run after trimming zeros from both ends. Any other key is searched for anywhere in the
        /// string.
        /// </summary>
        private bool GetSharedOutputProperty(string module, string val)
        {
            int i = 0;
            if (int.TryParse(module, out i))
            {
                // if it's digit
                var reg = @"^\d+(?=.*)";
                return Regex.Match(val.Trim('0'), reg).Value.Contains(i.ToString());
            }

            return val.Contains(module);
        }

        /// <summary>
        /// Returns currentValue with value added if it is absent. Value goes before the first
        /// character that sorts after value's first character; otherwise it is appended. Example:
        /// "1" into "2" gives "12", and "A3" into "A1" gives "A1A3".
        /// </summary>
        private string FormatSharedOutputValue(string value, string currentValue)
        {
            if (string.IsNullOrEmpty(currentValue))
            {
                currentValue = value;
                return currentValue;
            }

            if (!currentValue.Contains(value))
            {
                for (int i = 0; i < currentValue.Length; i++)
                {
                    if (string.Compare(value, 0, currentValue, i, 1) < 0)
                    {
                        currentValue = currentValue.Insert(i, value);
                        return currentValue;
                    }
                }
                currentValue += value;
            }

            return currentValue;
        }
    }

    /// <summary>
    /// Keeps the links in a Userclip's Outputs. The subclasses below differ only in their record
    /// type and manager, and each marks its record changed before the manager stores it.
    /// </summary>
    public class TorsariaClipOutputLinksData : TorsariaOutputLinksData
    {
        private readonly ClipsManager _manager;
        private readonly Userclip _code;

        protected override string DataValue
        {
            get { return _code.Outputs; }
        }

        public TorsariaClipOutputLinksData(ClipsManager manager, Userclip code, string module) : base(module)
        {
            _manager = manager;
            _code = code;
        }

        protected override void Update(string value)
        {
            _code.Outputs = value;
            _code.Changed = true;
            _manager.Update(_code);
        }
    }

    public class TorsariaSpinOutputLinksData : TorsariaOutputLinksData
    {
        private readonly TempPinCodeManager _manager;
        private readonly TemporaryPinCode _code;

        protected override string DataValue
        {
            get { return _code.Outputs; }
        }

        public TorsariaSpinOutputLinksData(TempPinCodeManager manager, TemporaryPinCode code, string module) : base(module)
        {
            _manager = manager;
            _code = code;
        }

        protected override void Update(string value)
        {
            _code.Outputs = value;
            _code.Changed = true;
            _manager.Update(_code);
        }
    }

    public class TorsariaPinOutputLinksData : TorsariaOutputLinksData
    {
        private readonly PinCodeManager _manager;
        private readonly PinCode _code;

        protected override string DataValue
        {
            get { return _code.Outputs; }
        }

        public TorsariaPinOutputLinksData(PinCodeManager manager, PinCode code, string module) : base(module)
        {
            _manager = manager;
            _code = code;
        }

        protected override void Update(string value)
        {
            _code.Outputs = value;
            _code.Changed = true;
            _manager.Update(_code);
        }
    }

    public class TorsariaVPinOutputLinksData : TorsariaOutputLinksData
    {
        private readonly VideoPinCodeManager _manager;
        private readonly VideoPinCode _code;

        protected override string DataValue
        {
            get { return _code.Outputs; }
        }

        public TorsariaVPinOutputLinksData(VideoPinCodeManager manager, VideoPinCode code, string module) : base(module)
        {
            _manager = manager;
            _code = code;
        }

        protected override void Update(string value)
        {
            _code.Outputs = value;
            _code.Changed = true;
            _manager.Update(_code);
        }
    }

    /// <summary>
    /// Here the link string is the Value of a Settings entry rather than a code record's Outputs.
    /// </summary>
    public class TorsariaInputOutputLinksData : TorsariaOutputLinksData
    {
        private SettingsManager _manager;
        private Settings _input;

        public TorsariaInputOutputLinksData(SettingsManager manager, Settings inputData, string module) : base(module)
        {
            _manager = manager;
            _input = inputData;
        }

        protected override string DataValue
        {
            get { return _input.Value; }
        }

        protected override void Update(string value)
        {
            _input.Value = value;
            _input.Changed = true;
            _manager.Update(_input);
        }
    }
}
