/*
 * Hosts TorsariaInputOutputLinksFragment for one input of one module. OnCreate reads the device
 * id, input number, module and connected module list from the intent. It then titles the screen
 * with the module and input and adds the fragment in a transaction. The Home button closes the
 * activity.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using I18NPortable;

namespace EasySetDroid
{
  [Activity(Label = "Garage doors", MainLauncher = false, Icon = "@drawable/icon", Theme = "@style/MainActivityTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
  public class TorsariaOutputLinksActivity : AppCompatActivity
  {
    #region Constants
    
    /// <summary>
    /// These key strings must match the ones TorsariaInputsFragment uses when it starts this
    /// activity.
    /// </summary>
    public const string EXTRA_ID = "deviceId";
    public const string EXTRA_MODULE = "module";
    public const string EXTRA_INPUT = "input";
    public const string EXTRA_CONNECTED_EXIOS = "modules";

    #endregion

    #region Fields
    
    private int _deviceId;
    private int _input;
    private string _module;
    private string _connectedExios;

    #endregion

    #region Methods
    
    protected override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);
      _deviceId = Intent.GetIntExtra(EXTRA_ID, 0);
      _input = Intent.GetIntExtra(EXTRA_INPUT, 0);
      _module = Intent.GetStringExtra(EXTRA_MODULE);
      _connectedExios = Intent.GetStringExtra(EXTRA_CONNECTED_EXIOS);
      SetContentView(Resource.Layout.TorsariaLinks);
      Title = "ModuleName".Translate(_module) + " / " + "InputNumber".Translate(_input);
      SetupToolBar();
      // On recreation the fragment manager restores the fragment itself, so adding it again would
      // stack a second copy.
      if (savedInstanceState == null)
        AddContentFragment();
    }


    public override bool OnOptionsItemSelected(IMenuItem item)
    {
      if (item.ItemId == Android.Resource.Id.Home)
      {
        Finish();
        return true;
      }
      return base.OnOptionsItemSelected(item);
    }

    #endregion
    #region Utils


    private void AddContentFragment()
    {
      TorsariaInputOutputLinksFragment fragment = TorsariaInputOutputLinksFragment.NewInstance(_deviceId, _module, _input, _connectedExios);
      var fragmentTx = SupportFragmentManager.BeginTransaction();
      // The tag "linksFragment" lets the fragment be looked up later by tag.
      fragmentTx.Add(Resource.Id.fragmentContainer, fragment, "linksFragment");
      fragmentTx.Commit();
    }

    private void SetupToolBar()
    {
      var toolBar = FindViewById<Toolbar>(Resource.Id.toolbar);
      SetSupportActionBar(toolBar);
      SupportActionBar.SetDisplayHomeAsUpEnabled(true);

    }

    #endregion
  }
}
