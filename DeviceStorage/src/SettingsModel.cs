/*
 * Base class for the settings models. Each instance binds a SettingsManager and a device id, then
 * calls GetData so the subclass can look up its rows with GetProperty. The typed getters turn a
 * row's string value into an int or bool with defaults. The setters write a new string, mark the
 * row Changed and save it through the manager, and do nothing when the row is null or the value is
 * unchanged. The shared-bool pair stores several numbers as digits in one string.
 */
namespace DeviceStorage
{
    public abstract class SettingsModel
    {
        public readonly int deviceId;

        protected SettingsManager DbManager { get; private set; }

        protected SettingsModel(SettingsManager manager, int deviceId, params object[] args)
        {
            DbManager = manager;
            this.deviceId = deviceId;
            // Runs before any derived constructor body, so GetData sees only field initializers
            // and the passed arguments.
            GetData(args);
        }

        protected abstract void GetData(params object[] args);

        protected void SetStringProperty(Settings property, string value)
        {
            if (property != null && property.Value != value)
            {
                property.Value = value;
                property.Changed = true;

                DbManager.Update(property);
            }
        }

        protected void SetIntProperty(Settings property, int value)
        {
            if (property != null && !property.Value.Equals(value.ToString()))
            {
                property.Changed = true;
                property.Value = value.ToString();

                DbManager.Update(property);
            }
        }

        protected int GetIntProperty(Settings property, int defaultVal = 0, int? max = null, int? minVal = null)
        {
            int val = defaultVal;

            if (property != null && int.TryParse(property.Value, out int parsed))
            {
                val = parsed;
                // Out-of-range values fall back to the default rather than being clamped: with max
                // 3, a stored "5" reads as defaultVal.
                if ((max != null && max < val) ||
                    (minVal != null && minVal > val))
                    val = defaultVal;
            }

            return val;
        }

        protected bool GetBoolProperty(Settings property, bool defaultVal = false)
        {
            if (property == null)
                return defaultVal;

            if (!string.IsNullOrEmpty(property.Value))
                return property.Value.Equals("0") ? false : true;
            else
                return defaultVal;
        }

        protected void SetBoolProperty(Settings property, bool value, string defaultTrueVal = "1", string defaultFalseVal = "0")
        {
            string val = value ? defaultTrueVal : defaultFalseVal;

            if (property != null && !property.Value.Equals(val))
            {
                property.Changed = true;
                property.Value = val;

                DbManager.Update(property);
            }
        }

        protected virtual bool GetSharedBoolProperty(Settings property, int searchNumber)
        {
            return !string.IsNullOrEmpty(property.Value) && property.Value.Contains(searchNumber.ToString()) ? true : false;
        }

        protected virtual void SetSharedBoolProperty(string propertyName, Settings property, int number, bool set)
        {
            if (set)
            {
                SetSharedDataValue(property, number);
            }
            else
            {
                // Clearing removes every occurrence of the number's digits from the string.
                property.Value = property.Value.Replace(number.ToString(), "");
            }

            property.Changed = true;
            DbManager.Update(property);
        }

        private void SetSharedDataValue(Settings property, int searchNumber)
        {
            string s = searchNumber.ToString();

            if (string.IsNullOrEmpty(property.Value))
            {
                property.Value = s;
                return;
            }

            if (!property.Value.Contains(searchNumber.ToString()))
            {
                for (int i = 0; i < property.Value.Length; i++)
                {
                    // Finds the first character that sorts after the new digit, so the string
                    // stays ordered. Inserting 2 into "13" compares with '1', then with '3', and
                    // yields "123".
                    if (string.Compare(s, 0, property.Value, i, 1) < 0)
                    {
                        property.Value = property.Value.Insert(i, s);
                        return;
                    }
                }
                // When no larger character is found, the digit goes at the end: inserting 4 into
                // "13" gives "134".
                property.Value += s;
            }
        }

        protected Settings GetProperty(string name)
        {
            return DbManager.GetParameter(name, deviceId);
        }
    }
}
