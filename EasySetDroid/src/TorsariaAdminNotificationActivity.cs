/*
 * Lets the user choose which of five administrators are notified for one input of one module on a
 * device. OnCreate reads the device id, input number and module from the intent, builds an
 * AdminNotificationModel and adds one checkbox per AdminData entry, and ticking a box writes
 * straight through to that entry. Every AdminData is built around the same Settings record, whose
 * value is a string of administrator digits, so each checkbox edits only its own digit within that
 * shared string.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using I18NPortable;

namespace EasySetDroid
{
    [Activity(Label = "Garage doors", MainLauncher = false, Icon = "@drawable/icon", Theme = "@style/MainActivityTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
  public class TorsariaAdminNotificationActivity : AppCompatActivity
  {
    #region Constants

    public const string EXTRA_ID = "devId";
    public const string EXTRA_INPUT = "input";
    public const string EXTRA_MODULE = "module";

    #endregion

    #region Fields

    private int _deviceId;
    private int _input;
    private string _module;
    private AdminNotificationModel _model;

    #endregion

    #region Methods

    protected override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);
      SetContentView(Resource.Layout.AdminNotification);
      // Missing int extras fall back to 0, and a missing module extra leaves _module null.
      _deviceId = Intent.GetIntExtra(EXTRA_ID, 0);
      _input = Intent.GetIntExtra(EXTRA_INPUT, 0);
      _module = Intent.GetStringExtra(EXTRA_MODULE);
            //Set Page Title
            Title = "ModuleName".Translate(_module) + " / " + "InputNumber".Translate(_input);
      SetupToolBar();

      LinearLayout mainLayout = FindViewById<LinearLayout>(Resource.Id.notification_layout);
      SectionView sectionView = new SectionView(this, "AdminNotification".Translate());
      _model = new AdminNotificationModel(EasySetApp.Current.SettingsManager, _deviceId, _input, _module);
      // GetData always creates five entries, so five checkboxes are added.
      for (int i = 0; i < _model.Data.Count; i++)
      {
        CheckboxView checkboxView = new CheckboxView(this, "Administrator".Translate(i + 1), _model.Data[i].Notification,
                                                     i < _model.Data.Count - 1);
        // The handler reads the row index from Tag instead of capturing i, because a C# for loop
        // shares one i across iterations and every handler would otherwise see its final value.
        checkboxView.Tag = i;
        checkboxView.CheckedChanged += (val) =>
        {
          _model.Data[(int) checkboxView.Tag].Notification = val;
        };
        sectionView.AddView(checkboxView);
      }
      mainLayout.AddView(sectionView);
    }

    public override bool OnOptionsItemSelected(IMenuItem item)
    {
      if (item.ItemId == Android.Resource.Id.Home)
      {
        // Home is the up arrow enabled in SetupToolBar, and pressing it just closes this screen.
        Finish();
        return true;
      }
      return base.OnOptionsItemSelected(item);
    }

    #endregion
    #region Utils

    private void SetupToolBar()
    {
      var toolBar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
      SetSupportActionBar(toolBar);
      SupportActionBar.SetDisplayHomeAsUpEnabled(true);
    }

        #endregion

        #region Types

        public class AdminNotificationModel : SettingsModel
        {
            #region Properties and Indexers

            public IList<AdminData> Data { get; private set; }

            #endregion

            #region Methods

            /// <summary>
            /// The input number and module are packed into args in this order, and GetData reads
            /// them back by index.
            /// </summary>
            public AdminNotificationModel(SettingsManager manager, int deviceId, int inputNumber, string module) : base(manager, deviceId, new object[] { inputNumber, module })
            {
            }

            protected override void GetData(params object[] args)
            {
                int inputNumber = (int)args[0];
                string module = args[1].ToString().ToLower();
                // The key is built from the lower-cased module and the input number: module "A"
                // with input 2 gives sexioia_2-all.
                _data = GetProperty(string.Format("sexioi{0}_{1}-all", module, inputNumber));
                Data = new List<AdminData>();
                // Administrators are numbered 1 to 5, and all five entries get the same Settings
                // record, so they read and write one shared string.
                for (int i = 0; i < 5; i++)
                {
                    Data.Add(new AdminData(DbManager, deviceId, _data, i+1));
                }
            }

            #endregion

            #region Fields

            private Settings _data;

            #endregion
        }

    /// <summary>
    /// One administrator's view of the shared value: the administrator counts as enabled when its
    /// digit appears in the string.
    /// </summary>
    public class AdminData : SettingsModel
    {
      #region Properties and Indexers

      public int Number { get; private set; }

      public bool Notification
      {
        get
        {
          return GetAdminNotificationEnabled(Number);
        }
        set
        {
          SetSharedAdminData(Number, value);
        }
      }

      #endregion

      #region Methods

      public AdminData(SettingsManager man, int deviceId, Settings data, int adminNumber)
        : base(man, deviceId, new object[] { data })
      {
        Number = adminNumber;
      }

      private bool GetAdminNotificationEnabled(int adminNumber)
      {
        // This is a plain substring test, so the value "135" reads as administrators 1, 3 and 5
        // enabled.
        return _data.Value.Contains(adminNumber.ToString());    
      }

      /// <summary>
      /// Enabling merges the digit in sorted order, and disabling deletes every occurrence of it.
      /// The result is saved through SetStringProperty.
      /// </summary>
      private void SetSharedAdminData(int adminNumber, bool set)
      {
        var newValue = _data.Value;
        if (set)
        {
          newValue = FormatSharedAdminValue(adminNumber, newValue);
        }
        else
        {
          newValue = newValue.Replace(adminNumber.ToString(), "");
        }
        SetStringProperty(_data, newValue);
      }

      private string FormatSharedAdminValue(int adminNumber, string currentValue)
      {
        // A stored "0" means no administrator, so zeros are dropped before merging. For example,
        // "0" with administrator 4 becomes "4".
        currentValue = currentValue.Replace("0", "");
        var adminDigit = adminNumber.ToString();
        if (string.IsNullOrEmpty(currentValue))
        {
          currentValue = adminDigit;
          return currentValue;
        }
        // The digit is inserted before the first larger digit to keep the string ascending. With
        // "135" plus 2, it is compared with 1 (not smaller), then 3 (smaller), giving "1235". When
        // no digit is larger, such as 6 on "135", it is appended. A digit already present leaves
        // the value unchanged.
        if (!currentValue.Contains(adminDigit))
        {
          for(var i = 0; i < currentValue.Length; i++)
          {
            if (string.Compare(adminDigit, 0, currentValue, i, 1) < 0)
            {
              currentValue = currentValue.Insert(i, adminDigit);
              return currentValue;
            }
          }
          currentValue += adminDigit;
        }
        return currentValue;
      }

      protected override void GetData(params object[] args)
      {
        _data = (Settings)args[0];
        // A stored "0" is turned into an empty string and written to the database at once, so
        // later checks see no administrator enabled.
        if ((_data.Value != null) && (_data.Value == "0"))
        {
          ResetData();
        }
      }

      private void ResetData()
      {
        _data.Value = "";
        _data.Changed = true;
        DbManager.Update(_data);
      }

      #endregion

      #region Fields

      private Settings _data;

      #endregion
    }

    #endregion
  }
}
