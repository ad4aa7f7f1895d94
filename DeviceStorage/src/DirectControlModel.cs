/*
 * Holds one SingleControlModel per device output and looks them up by 1-based output number, so
 * output 1 is list index 0. Each getter and setter forwards to that entry, which loads or creates
 * its own stored record when it is built here.
 */
using System.Collections.Generic;

namespace DeviceStorage
{
    public class DirectControlModel
    {
        private readonly List<SingleControlModel> _controls;
        public List<SingleControlModel> Controls { get { return _controls; } }

        public DirectControlModel(DirectControlManager man, string deviceName, string module, int outputs)
        {
            _controls = new List<SingleControlModel>();
            // Output numbers run from 1 to outputs. With outputs 0 the list stays empty and every
            // accessor below throws ArgumentOutOfRangeException.
            for (int i = 0; i < outputs; i++)
            {
                _controls.Add(new SingleControlModel(man, i + 1, deviceName, module));
            }
        }

        public SingleControlModel GetControl(int output)
        {
            return _controls[output - 1];
        }

        public string GetDisplayName(int output)
        {
            return _controls[output - 1].DisplayName;
        }

        public string GetButtonONName(int output)
        {
            return _controls[output - 1].ButtonONText;
        }

        public string GetButtonOFFName(int output)
        {
            return _controls[output - 1].ButtonOFFText;
        }

        /// <summary>
        /// Each assignment persists on its own, so one call here writes the record twice.
        /// </summary>
        public void SetButtonsText(int output, string btnONText, string btnOFFText)
        {
            _controls[output - 1].ButtonONText = btnONText;
            _controls[output - 1].ButtonOFFText = btnOFFText;
        }

        public string GetLastCommand(int output)
        {
            return _controls[output - 1].LastCommandStr;
        }

    }
}
