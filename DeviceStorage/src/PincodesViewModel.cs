/*
 * Loads all pin codes of a device through the manager and keeps those whose Position lies inside
 * an inclusive range as the working list. It turns codes into display strings and changes one
 * field at a time. Each setter acts only when the new value differs, then goes through UpdateCode,
 * which marks the code changed and passes it to the manager. IncrementCodesToEnd walks the full
 * device list rather than the ranged one, so it can change codes outside the range.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using I18NPortable;

namespace DeviceStorage
{
    public class PincodesViewModel
    {
        public IList<PinCode> PinCodesCurrent { get; private set; }
        /// <summary>
        /// Rebuilt on every read; a code with Pin 0 or below counts as an unused slot.
        /// </summary>
        public List<PinCode> ActiveCodes { get { return PinCodesCurrent.Where(x => x.Pin > 0).ToList(); } }

        private PinCodeManager manager;
        private IList<PinCode> codesAll;

        public PincodesViewModel(PinCodeManager manager, int deviceId, int[] range)
        {
            this.manager = manager;
            // The full list is kept apart from the ranged view because IncrementCodesToEnd
            // renumbers by position in it.
            this.codesAll = manager.GetAll(deviceId).ToList();

            // range needs at least two elements, and both bounds are inclusive: {1, 10} keeps
            // positions 1 through 10.
            this.PinCodesCurrent = this.codesAll
                .ToList()
                .Where(c => (c.Position >= range[0]) && (c.Position <= range[1]))
                .ToList();
        }

        public void SetCodeValue(PinCode code, long value)
        {
            if (code.Pin != value)
            {
                code.Pin = value;
                // Enabled follows the pin, so zero or a negative value disables the code.
                code.Enabled = value > 0;
                this.UpdateCode(code);
            }
        }

        public void SetNameValue(PinCode code, string value)
        {
            if (code.Name != value)
            {
                code.Name = value;
                this.UpdateCode(code);
            }
        }

        public void SetNotificationValue(PinCode code, bool value)
        {
            if (code.Notify != value)
            {
                code.Notify = value;
                this.UpdateCode(code);
            }
        }

        public bool IsNameSet(PinCode code)
        {
            return (!string.IsNullOrEmpty(code.Name));
        }

        public void ResetCode(PinCode code)
        {
            code.Pin = 0;
            code.Name = "";
            code.Notify = false;
            code.Outputs = "1";
            this.UpdateCode(code);
        }

        public PinCode GetFirstEmpty()
        {
            // Pin 0 marks a free slot; when every code in the range has a pin, the default value
            // is returned.
            return this.PinCodesCurrent.FirstOrDefault(x => x.Pin == 0);
        }

        private void UpdateCode(PinCode code)
        {
            code.Changed = true;
            this.manager.Update(code);
        }

        public bool GetCodeNotifEnabled(int index)
        {
            return this.PinCodesCurrent[index].Notify;
        }

        /// <summary>
        /// index counts within PinCodesCurrent, not Position; a zero pin shows the translated
        /// "Empty" key, while GetCodeValueStr treats any pin not above 0 as "NotSet".
        /// </summary>
        public string GetPincodeValue(int index)
        {
            long pincode = this.PinCodesCurrent[index].Pin;
            if (pincode != 0)
            {
                return pincode.ToString();
            }
            return "Empty".Translate();
        }

        public bool GetCodeNotifEnabled(PinCode code)
        {
            return code.Notify;
        }

        public string GetCodeValueStr (PinCode code)
        {
            if (code.Pin > 0)
            {
                return code.Pin.ToString();
            }
            return "NotSet".Translate();
        }

        public string GetCodeUserStr(PinCode code)
        {
            if (string.IsNullOrEmpty(code.Name))
            {
                return "NotSet".Translate();
            }
            return code.Name;
        }

        /// <summary>
        /// Each code after codeData in the full list gets the previous pin plus step. For example,
        /// pin 1000 and step 5 give the next three codes 1005, 1010 and 1015. If codeData is not in
        /// the list, IndexOf gives -1 and numbering starts at the first code.
        /// </summary>
        public void IncrementCodesToEnd(PinCode codeData, int step)
        {
            long nextPincode = codeData.Pin;

            int startIndex = this.codesAll.IndexOf(codeData) + 1;
            for (int i = startIndex; i < this.codesAll.Count; ++i)
            {
                nextPincode += step;
                this.codesAll[i].Pin = nextPincode;
                this.UpdateCode(this.codesAll[i]);
            }
        }

        /// <summary>
        /// Only the ranged codes are cleared, and Name becomes null here where ResetCode uses an
        /// empty string; IsNameSet treats both as unset.
        /// </summary>
        public void ResetToDefault()
        {
            foreach (var code in this.PinCodesCurrent)
            {
                code.Pin = 0;
                code.Name = null;
                code.Notify = false;
                this.UpdateCode(code);
            }
        }
    }
}
