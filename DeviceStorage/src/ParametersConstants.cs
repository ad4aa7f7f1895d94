/*
 * Supplies the option lists and lookup tables that settings screens bind to: localized labels for
 * device modes, input and output pickers, prepaid balance providers, and region-specific
 * device-type names. Most lists are static arrays translated once, when the class is first used.
 * The property-backed lists build and translate a fresh array on every read, so only they pick up
 * a language change made later. Entries are plain strings with no stored value, so a picker can
 * only map a choice back by its position, and reordering an array changes what each index means.
 * Device model names are looked up by numeric type id in a dictionary chosen by region.
 */
using System;
using System.Collections.Generic;
using I18NPortable;

namespace DeviceStorage
{
	/// <summary>
	/// Holds only static members; nothing here depends on an instance.
	/// </summary>
	public class ParamsConstants
	{
        /// <summary>
        /// Static initializers run in textual order, so ADMIN and AND must stay above
        /// AccessOptions; placed below it they would still be null when the access labels are
        /// concatenated.
        /// </summary>
        private static string ADMIN = "AdministratorShort".Translate();
		private static string AND = "And".Translate ();

		/// <summary>
		/// Holds the 26 letters in alphabetical order; as a const its value is copied into every
		/// assembly that references it at compile time.
		/// </summary>
		public const string GROUP_PREFIXES = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

		public static string[] VideoPinTableModes = { 
		    "BasicControlMode".Translate(),
		    "AccessModeTable".Translate(), 
		};

		public static string[] PinTableModes = {
			"BasicControlMode".Translate(), 
			"AccessModeTable".Translate(), 
			"RestrictedAccessMode".Translate(),
			"HotelAccessMode".Translate()
		};

		public static string[] TableModes =  {
			"BothWINFControls".Translate(),
			"WINFTable1WINFTable2".Translate()
		};

		/// <summary>
		/// The second label is a literal and is not passed through Translate.
		/// </summary>
		public static string[] InputOpModes = { 
			"InputsNormalMode".Translate(),
			"Wiegand"
		};

		/// <summary>
		/// The index is passed to Translate as a format argument, so one resource key yields four
		/// labels numbered 0 to 3.
		/// </summary>
		public static string[] WiegandModeOptions = { 
		    "Type".Translate(0),
		    "Type".Translate(1),
		    "Type".Translate(2),
		    "Type".Translate(3),
		};

		public static string[] WiegandTypeOptions = { 
			"W26", 
			"W36"
		};

		public static string[] ParityOptions = { 
		    "OddNumbers".Translate(),
		    "EvenNumbers".Translate(),
		};

		/// <summary>
		/// Same pattern as WiegandModeOptions: one key formatted with 0 and 1.
		/// </summary>
		public static string[] WiegandDataFormatOptions = { 
		    "ModeNumber".Translate(0),
		    "ModeNumber".Translate(1)
		};

		public static string[] OutputModes = { 
		    "Disabled".Translate(),
		    "Latching".Translate(),
		    "TimePulse".Translate(),
		};

		public static string[] DaysOptions = {
		    "Monday".Translate(),
		    "Tuesday".Translate(),
		    "Wednesday".Translate(),
		    "Thursday".Translate(),
		    "Friday".Translate(),
		    "Saturday".Translate(),
		    "Sunday".Translate(),
		}; 
			
		public static string[] LogModes = { 
			"EventLogOff".Translate(),
			"EventLogOnFlash".Translate(),
			"EventLogOnUsb".Translate()
		};

		public static string[] LangOptions = { 
			"English".Translate(), 
			"Italian".Translate(),
			"Slovenian".Translate(),
			"Croatian".Translate(),
			"Dutch".Translate(),
		    "French".Translate(),
		    "Spanish".Translate(),
		    "German".Translate()
		};

		/// <summary>
		/// Holds 11 entries: index 0 is the "Anyone" label, and index n from 1 to 10 names
		/// administrators 1 through n, so index 3 reads ADMIN + " 1, 2 " + AND + " 3".
		/// </summary>
		public static string[] AccessOptions= {
			"Anyone".Translate(),
			ADMIN + " 1",
			ADMIN + " 1 " + AND + " 2",
			ADMIN +" 1, 2 " + AND + " 3",
			ADMIN +" 1, 2, 3 " + AND + " 4",
			ADMIN +" 1, 2, 3, 4 " + AND + " 5",
			ADMIN +" 1, 2, 3, 4, 5 " + AND + " 6",
			ADMIN +" 1, 2, 3, 4, 5, 6 " + AND + " 7",
			ADMIN +" 1, 2, 3, 4, 5, 6, 7 " + AND + " 8",
			ADMIN +" 1, 2, 3, 4, 5, 6, 7, 8 " + AND + " 9",
			ADMIN +" 1, 2, 3, 4, 5, 6, 7, 8, 9 " + AND + " 10"
		}; 

		public static string[] ZeusControlOptions = { 
		    "All".Translate(),
		    "Voice".Translate(),
		    "Text".Translate()
		}; 

		public static string[] AlarmReportingModes = { 
            "CIDVoiceReporting".Translate(),
            "CIDSMSReporting".Translate(),
            "Transparent".Translate()
		};

		public static string[] AlarmReportingProtocols = { 
			"Mars custom protocol 1", 
			"Mars custom protocol 2", 
			"SIA DC9 Option 1",
			"SIA DC9 Option 2"
		};

		public static string[] AlarmReportingTextModes = { 
            "Decimal".Translate(),
            "HexaDecimal".Translate()
		};			

		public static string[] InputModeOptions = { 
		    "NormallyOpenNegativeTriggered".Translate(), 
		    "NormallyClosed".Translate(), 
		    "NormallyOpenPositiveTriggered".Translate(), 
		    "FeatureNotUsed".Translate(),
		    "NormallyOpenNegativeTriggeredSMSOnRestore".Translate(), 
		    "NormallyClosedSMSOnRestore".Translate(), 
		    "NormallyOpenPositiveTriggeredSMSOnRestore".Translate() 
		}; 

		/// <summary>
		/// Each preset pairs a calling code, a currency text, a value and a label; Value is 1 in
		/// every entry, and the first two entries carry an empty calling code.
		/// </summary>
		public static PrepayProvider[] ProviderPresetsEU = {
		    new PrepayProvider("", "", 1, "Disabled".Translate()), 
			new PrepayProvider("", "USD", 1, "Custom".Translate()), 
			new PrepayProvider("*777#", "USD", 1, "AT&T"), 
			new PrepayProvider("*225#", "ADD", 1, "T-Mobile"),
			new PrepayProvider("40916", "EURO", 1, "TIM (IT)"),
			new PrepayProvider("404", "E'", 1, "VodaFone (IT)"),
			new PrepayProvider("*123#", "EUR", 1, "Mobitel (SI)"),
			new PrepayProvider("*448#", "EUR", 1, "Simobil (SI)"),
		};

		/// <summary>
		/// Unlike the array fields, each read allocates and translates a new array, so callers get
		/// labels in the current language and can modify the result without affecting other
		/// callers.
		/// </summary>
		public static string[] TimerModeOptions{
			get{
			    return new string[] { "Day".Translate(), "Week".Translate() };
			}
		}

		public static string[] TimerOuputModes{
			get{
				return new string[] { "Slave", "Master", "Precondition".Translate() }; 
			}
		}

		public static string[] ServiceButtonModes{
			get{
                return new string[] { "CallMode".Translate(), "DirectAccessMode".Translate() };
			}
		}

		public static string[] SecurityModes{
			get{
			    return new string[] { "Disabled".Translate(), "CallerIDONForSpecificUsers".Translate(), "CallerIDAllwaysON".Translate() };
			}
		}

		public static string[] AccessModes{
			get{
                return new string[] { "Disabled".Translate(), "AccessCount".Translate(), "Time".Translate(), "CombinedAccessMode".Translate() };
			}
		}

		public static string[] TimerModes{
			get{
			    return new string[] { "CalendarMode".Translate(), "DailyMode".Translate() };
			}
		}

		public static string[] TimerModesExtended{
			get{
                return new string[] { "WorkTimeConstraints".Translate(), "FullTimeConstraints".Translate() };
			}
		}

		public static string[] ThermostatModes{
			get{
			    return new string[] { "Disabled".Translate(), "TemperatureModeHeating".Translate(), "TemperatureModeCooling".Translate() };
			}
		}

		public static string[] NotificationModes{
			get{
				return new string[] { "SMSOnly".Translate(), "SMSAndVoice".Translate()};
			}
		}

        /// <summary>
        /// Maps a device-type id to a model name; the EU, US and UK maps share the same 15 ids (9
        /// and 13 are absent), so a missing id yields null from any of them.
        /// </summary>
        private static IDictionary<int, string> deviceNamesMapEU = new Dictionary<int, string>{
            {5, "SOLO"},
            {6, "SOLO KP"},
            {7, "SOLO KP LCD"},
            {8, "SOLO KC"},
            {12, "WIGI"},
            {10, "WLOCK"},
            {3, "GSW1"},
            {4, "GSW2"},
            {11, "GSW2-TORSARIA"},
            {0, "ZEUS4 MC"},
            {14, "ZEUS4 MC Lite"},
            {1, "ZEUS4 VD"},
            {2, "ZEUS4 VD Lite"},
            {16, "ZEUS8"},
            {15, "SOLO ALBA"},
        };

        private static IDictionary<int, string> deviceNamesMapUS = new Dictionary<int, string>{
            {5, "EIS-1, EIS-2, EIS-4, EIS-R"},
            {6, "EIS-40"},
            {7, "EIS-LCD"},
            {8, "SOLO KC"},
            {12, "EIS ENTRY-CR"},
            {10, "EIS ENTRY-LOCK"},
            {3, "EIS ENTRY-RX"},
            {4, "EIS ENTRY-CONTROLLER"},
            {11, "EIS ENTRY-CONTROLLER TORSARIA"},
            {0, "ZEUS4 MC"},
            {14, "ZEUS4 MC Lite"},
            {1, "ZEUS4 VD"},
            {2, "ZEUS4 VD Lite"},
            {16, "ZEUS8"},
            {15, "SOLO ALBA"},
        };

        private static IDictionary<int, string> deviceNamesMapUK = new Dictionary<int, string>{
            {5, "CFQ"},
            {6, "KP200"},
            {7, "KP-LCD200/1000"},
            {8, "SOLO KC"},
            {12, "GKEY-W26"},
            {10, "GKEY-PIN"},
            {3, "G1"},
            {4, "G2"},
            {11, "G2-TORSARIA"},
            {0, "PRO-M+"},
            {14, "PRO-M"},
            {1, "PRO+"},
            {2, "PRO"},
            {16, "ZEUS8"},
            {15, "SOLO ALBA"},
        };        

        /// <summary>
        /// Always reads the UK map, whatever the region; an unknown id leaves name null, and that
        /// null is returned.
        /// </summary>
        public static string GetDeviceTypeNameAndroid(int id)
        {
            string name;
            deviceNamesMapUK.TryGetValue(id, out name);
            return name;
        }

		/// <summary>
		/// Region 1 selects the EU map, 2 the UK map, and any other value (including 0 or a
		/// negative) the US map. For example, (5, 2) returns the UK name for id 5, while (5, 9)
		/// falls through to the US map; an id absent from the chosen map returns null.
		/// </summary>
		public static string GetDeviceTypeNameIos (int deviceType, int region)
		{
			string name;

            if (region == 1)
            {
				//Europe
                deviceNamesMapEU.TryGetValue(deviceType, out name);
            }
            else if (region == 2)
            {
                //UK
                deviceNamesMapUK.TryGetValue(deviceType, out name);
            }
            else
            {
				//US
                deviceNamesMapUS.TryGetValue(deviceType, out name);
			}

			return name;
		}

		/// <summary>
		/// Holds the same four entries that open ProviderPresetsEU.
		/// </summary>
		public static PrepayProvider[] ProviderPresetsUS = {
            new PrepayProvider("", "", 1, "Disabled".Translate()), 
            new PrepayProvider("", "USD", 1, "Custom".Translate()), 
			new PrepayProvider("*777#", "USD", 1, "AT&T"), 
			new PrepayProvider("*225#", "ADD", 1, "T-Mobile")
		};

        public static PrepayProvider[] ProviderPresets = {
            new PrepayProvider("", "", 1, "Disabled".Translate()), 
            new PrepayProvider("", "USD", 1, "Custom".Translate()), 
            new PrepayProvider("*777#", "USD", 1, "AT&T"), 
            new PrepayProvider("*225#", "ADD", 1, "T-Mobile")
        };

        /// <summary>
        /// Holds only eight of the ids: 3 to 8, 10 and 12.
        /// </summary>
        private static IDictionary<int, string> deviceNamesMap = new Dictionary<int, string>{
			{5, "EIS-1, EIS-2, EIS-4, EIS-R"},
			{6, "EIS-40"},
			{7, "EIS-LCD"},
			{8, "SOLO KC"},
			{12, "EIS ENTRY-CR"},
			{10, "EIS ENTRY-LOCK"},
			{3, "EIS ENTRY-RX"},
			{4, "EIS ENTRY-CONTROLLER"}
		};

		/// <summary>
		/// Labels are 1-based ("Output" formatted with 1 to outputsCount), while list positions are
		/// 0-based. With isForWicketSetting, "NotUsed" is inserted at index 0 and every output
		/// moves up by one: outputsCount 2 gives [NotUsed, Output 1, Output 2], so index 1 means
		/// output 1. A count of zero or less adds no output entries.
		/// </summary>
		public static string[] GetOutputOptions(int outputsCount, bool isForWicketSetting = false)
		{
		    var outputOptions = new List<string>();
			for (var i = 0; i < outputsCount; i++){
			    outputOptions.Add("Output".Translate(i + 1));	
			}
		    
		    if (isForWicketSetting) {
			    outputOptions.Insert(0, "NotUsed".Translate());
		    }

			return outputOptions.ToArray();
		}

		/// <summary>
		/// Has the same shape as GetOutputOptions: 3 inputs with showNotUsed give four entries,
		/// NotUsed first, and index k then refers to input k.
		/// </summary>
		public static string[] GetInputOptions(int inputsCount, bool showNotUsed = false)
		{
            var inputOptions = new List<string>();
            for (var i = 0; i < inputsCount; i++)
            {
                inputOptions.Add("InputNumber".Translate(i + 1));
            }
            
		    if (showNotUsed) {
                inputOptions.Insert(0, "NotUsed".Translate());
		    }

            return inputOptions.ToArray();
		}

	}

	/// <summary>
	/// Plain data holder, filled through the constructor wherever it is built in this document; its
	/// properties remain settable afterwards.
	/// </summary>
	public class PrepayProvider
	{
		public PrepayProvider (string callingCode, string currencyCode, int value, string description)
		{
			CallingCode = callingCode;
			CurrencyCode = currencyCode;
			Value = value;
			Description = description;
		}

		public string Description { get; set; }

		public string CallingCode { get; set; }

		public string CurrencyCode { get; set; }

		public int Value { get; set; }
	}

	/// <summary>
	/// Pairs a name with a numeric id and has no behaviour.
	/// </summary>
	public class GprsPreset
	{
		public string Name { get; set; }

		public int Id { get; set; }
	}
}
