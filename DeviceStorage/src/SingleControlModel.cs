/*
 * Wraps the stored DirectControl record of one output, keyed by device name, module and output
 * number. The constructor asks DirectControlManager for the record and builds a new one in memory
 * if none is found; that new record reaches the manager only on the first Update. Every property
 * setter writes into the record and passes it straight to the manager's Update. Getters fall back
 * to translated default labels when no text is stored. GetCommandString builds the ORC text for
 * this output and puts the module in front when one is set.
 */
using I18NPortable;
using System;

namespace DeviceStorage
{
    public class SingleControlModel
    {
        private readonly string _deviceName;
        private readonly string _module;
        private readonly int _output;

        #region database props

        private DirectControlManager _manager;
        private DirectControl _control;
        
        public string ButtonONText
        {
            get
            {
                // With no custom name stored, the label is the translated "Output" text for this
                // output, a space, and the upper-cased short ON text.
                return string.IsNullOrEmpty(_control.ButtonONName)
                                   ? "Output".Translate(_output) + " " + "ONShort".Translate().ToUpper()
                                    : _control.ButtonONName;
            }
            set
            {
                _control.ButtonONName = value;
                Update();
            }
        }

        public string ButtonOFFText
        {
            get
            {
                return string.IsNullOrEmpty(_control.ButtonOFFName)
                                    ? "Output".Translate(_output) + " " + "OFFShort".Translate().ToUpper()
                                    : _control.ButtonOFFName;
            }
            set
            {
                _control.ButtonOFFName = value;
                Update();
            }
        }

        public string DisplayName
        {
            get
            {
                if (!string.IsNullOrEmpty(_module))
                {
                    return "Output".Translate(_output) + "(" + _module + ")";
                }
                else
                {
                    return "Output".Translate(_output);
                }
            }
        }

        /// <summary>
        /// The ON/OFF word is chosen first but is dropped when TimeStamp is 0, which gives the "no
        /// command sent" text instead. A null LastCommand with a nonzero timestamp leaves the word
        /// empty, and any nonzero command reads as ON.
        /// </summary>
        public string LastCommandStr
        {
            get
            {
                string res = "";

                if (LastCommand != null)
                    res = LastCommand == 0 ? "OFF".Translate() : "ON".Translate();

                if (TimeStamp == 0)
                    return "NoCommandSent".Translate();

                // TimeStamp holds DateTime ticks, written by SetSuccess from DateTime.Now, so it
                // reads back as local time. A command from today shows only the time, for example
                // 9:05; older ones show day, month and time.
                var dt = new DateTime(TimeStamp);

                if (dt.Date == DateTime.Now.Date)
                {
                    return res + " - " + "TodayAt".Translate() + " " + dt.ToString("H:mm");
                }
                else
                {
                    return res + " " + dt.ToString("dd-MMM H:mm");
                }
            }
        }

        public long TimeStamp
        {
            get
            {
                return _control.LastCommandTimeStamp;
            }
            set
            {
                _control.LastCommandTimeStamp = value;
                Update();
            }
        }

        public int? LastCommand
        {
            get
            {
                return _control.LastCommand;
            }
            set
            {
                _control.LastCommand = value;
                Update();
            }
        }

        #endregion database props

        public SingleControlModel(DirectControlManager man, int output, string deviceName, string module)
        {
            _manager = man;
            _output = output;
            _deviceName = deviceName;
            _module = module;

            GetOrCreate();
        }

        /// <summary>
        /// Example: output 3, command 1, module "A" and appendSemiColon true give ";AORC3=1;". With
        /// a null command the "=value" part is left out, giving ";AORC3;".
        /// </summary>
        public string GetCommandString(int? command, bool appendSemiColon)
        {
            string commandText;
            if (command.HasValue)
            {
                commandText = string.Format("ORC{0}={1}", _output, command);
            }
            else
            {
                commandText = string.Format("ORC{0}", _output);
            }

            if (!string.IsNullOrEmpty(_module))
            {
                commandText = _module + commandText;
            }

            if (appendSemiColon)
            {
                commandText = ";" + commandText + ";";
            }
         
            return commandText;
        }

        /// <summary>
        /// Records a successful command as the current local time in ticks plus the command value.
        /// Each assignment already persists, so the record goes to the manager three times.
        /// </summary>
        public void SetSuccess(int command)
        {
            TimeStamp = DateTime.Now.Ticks;
            LastCommand = command;
            Update();
        }

        #region DB methods

        /// <summary>
        /// Must run before any property is read, because every property dereferences _control. The
        /// constructor calls it last, after the key fields are set.
        /// </summary>
        void GetOrCreate()
        {
            _control = _manager.Get(_deviceName, _module, _output);
            if (_control == null)
            {
                _control = new DirectControl()
                {
                    DeviceName = _deviceName,
                    Output = _output,
                    Module = _module
                };
            }
        }

        void Update()
        {
            _manager.Update(_control);
        }
        #endregion DB methods
    }
}
