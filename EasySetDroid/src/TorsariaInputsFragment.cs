/*
 * Shows the four inputs of one module as a list; each row offers input mode, SMS delay, output
 * links and admin notification. NewInstance packs the device id and module into the fragment
 * arguments. OnActivityCreated reads them back, loads the device and builds an InputsViewModel
 * that feeds TorsariaInputsAdapter. Mode and delay edits go through dialogs into the model and
 * then redraw the list. The two disclosure rows open TorsariaOutputLinksActivity or
 * TorsariaAdminNotificationActivity for the chosen input. Row positions are zero-based, and the
 * input numbers shown and sent onward are position + 1.
 */
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using DeviceStorage;
using I18NPortable;

namespace EasySetDroid
{
  public class TorsariaInputsFragment : Fragment
  {
    #region Constants

    public const string EXTRA_MODULE = "module";

    /// <summary>
    /// This is the same string as TorsariaOutputLinksActivity.EXTRA_ID, which is why the output
    /// links intent below can use this constant as its key.
    /// </summary>
    private const string EXTRA_ID = "deviceId";

    /// <summary>
    /// This matches TorsariaOutputLinksActivity.EXTRA_CONNECTED_EXIOS, under which the output links
    /// intent sends the device's module list.
    /// </summary>
    private const string EXTRA_CONNECTED_EXIOS = "modules";

    #endregion

    #region Fields

    private Device _device;
    private string _module;

    #endregion

    #region Methods

    public static TorsariaInputsFragment NewInstance(Device device, string module)
    {
      TorsariaInputsFragment fragment = new TorsariaInputsFragment();
      Bundle arg = new Bundle();
      arg.PutInt(EXTRA_ID, device.ID);
      arg.PutString(EXTRA_MODULE, module);
      arg.PutString(EXTRA_CONNECTED_EXIOS, device.TorsariaModules);
      fragment.Arguments = arg;
      return fragment;
    }

    /// <summary>
    /// Runs after OnCreateView, so View already holds the inflated layout that SetupRecyclerView
    /// searches.
    /// </summary>
    public override void OnActivityCreated(Bundle savedInstanceState)
    {
      base.OnActivityCreated(savedInstanceState);

      _device = EasySetApp.Current.DeviceManager.GetDevice(Arguments.GetInt(EXTRA_ID));
      _module = Arguments.GetString(EXTRA_MODULE);
      SetupRecyclerView();
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      return inflater.Inflate(Resource.Layout.RecyclerViewLayout, container, false);
    }

    #endregion

    #region Utils

    private void SetupRecyclerView()
    {
      RecyclerView recyclerView = View.FindViewById<RecyclerView>(Resource.Id.recyclerView);
      // The count of 4 must agree with the adapter's fixed ItemCount, since rows index the model
      // by position.
      InputsViewModel model = new InputsViewModel(EasySetApp.Current.SettingsManager, _device.ID, 4, false, false, false, _module);
      recyclerView.SetLayoutManager(new LinearLayoutManager(recyclerView.Context));
      recyclerView.SetAdapter(new TorsariaInputsAdapter(Activity, _device, _module, model));
      // The shared layout's add button is hidden, because this list has a fixed set of rows.
      View.FindViewById<com.refractored.fab.FloatingActionButton>(Resource.Id.btnAdd).Visibility = ViewStates.Gone;  
  }

    #endregion

    #region Types

    private class TorsariaInputsAdapter : RecyclerView.Adapter
    {
      #region Properties and Indexers

      public override int ItemCount
      {
        get
        {
          // This is fixed at four rows and has to match the 4 given to InputsViewModel in
          // SetupRecyclerView.
          return 4;
        }
      }

      #endregion

      #region Fields

      private readonly Android.App.Activity _context;
      private readonly Device _device;
      private readonly string _module;
      private readonly InputsViewModel _model;

      #endregion

      #region Methods

      public TorsariaInputsAdapter(Android.App.Activity context, Device device, string module, InputsViewModel data)
      {
        _context = context;
        _device = device;
        _model = data;
        _module = module;
      }

      public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
      {
        // Holders are reused across rows, so each bind rewrites the captions, the values and the
        // Tag that the click handlers read to find their row.
        ViewHolder vh = (ViewHolder)holder;
        (vh.ItemView as SectionView).Caption = "ModuleName".Translate(_module) + " / " + "InputNumber".Translate(position + 1);
        vh.ModeView.Tag = position;
        vh.ModeView.Value = _model.GetInputModeStr(position);
        vh.ModeView.Caption = "InputMode".Translate(position + 1);
        vh.DelayView.Tag = position;
        vh.DelayView.Value = _model.GetInputDelayStr(position);
        vh.DelayView.Caption = "InputSMSTimeDelay".Translate(position + 1);
        vh.OutputLinksView.Tag = position;
        vh.NotificationView.Tag = position;
      }

      public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
      {
        SectionView sectionView = new SectionView(parent.Context, "");
        // The caption and value given here are replaced by OnBindViewHolder before the row is
        // shown.
        SubValueView mode = new SubValueView(parent.Context, "Input mode", "Normally open - Negative triggered", true);
        mode.Click += (sender, e) =>
        {
          int pos = (int)(sender as SubValueView).Tag;
          // Handlers are attached once per holder, so pos comes from Tag at click time rather than
          // from the position at creation.
          DialogHelper.SingleChoiceDialog(_context, "InputMode".Translate(pos + 1), _model.GetSingleInputsModes,
                                          _model.GetInputMode(pos),
                                          val =>
                                          {
                                            _model.SetInputMode(pos, val);
                                            // Rebinds every row so the new mode text appears.
                                            NotifyDataSetChanged();
                                          });
        };
        sectionView.AddView(mode);
        SubValueView delay = new SubValueView(parent.Context, "Input SMS delay", "5 seconds", true);
        delay.Click += (sender, e) =>
        {
          int pos = (int)(sender as SubValueView).Tag;
          // The picker allows 0 to 1000 and starts at the input's current delay.
          DialogHelper.NumberPickerDialog(_context, "InputSMSTimeDelay".Translate(pos + 1), 0, 1000,
                                          _model.GetInputDelay(pos), (int val) =>
          {
            _model.SetInputDelay(pos, val);
            NotifyDataSetChanged();
          }
          );
        };
        sectionView.AddView(delay);
        DisclosureView outputLinks = new DisclosureView(parent.Context, "OutputLinks".Translate(), true);
        outputLinks.SetDisclosureImage(Resource.Drawable.icon_disclosure_indicator, 22, 22);
        outputLinks.Click += (sender, e) =>
        {
          int pos = (int)(sender as DisclosureView).Tag;
          Intent intent = new Intent(_context, typeof(TorsariaOutputLinksActivity));
          // Sends the 1-based input number and the device's module list. The keys equal the
          // constants TorsariaOutputLinksActivity reads.
          intent.PutExtra(EXTRA_ID, _device.ID);
          intent.PutExtra(TorsariaOutputLinksActivity.EXTRA_INPUT, pos + 1);
          intent.PutExtra(EXTRA_MODULE, _module);
          intent.PutExtra(EXTRA_CONNECTED_EXIOS, _device.TorsariaModules);
          _context.StartActivity(intent);
        };
        sectionView.AddView(outputLinks);
        DisclosureView notification = new DisclosureView(parent.Context, "AdminNotification".Translate(), false);
        notification.SetDisclosureImage(Resource.Drawable.icon_disclosure_indicator, 22, 22);
        notification.Click += (sender, e) =>
        {
          int pos = (int)(sender as DisclosureView).Tag;
          Intent intent = new Intent(_context, typeof(TorsariaAdminNotificationActivity));
          // The admin notification activity reads its device id under its own key "devId", so its
          // EXTRA_ID is used here instead of the fragment's.
          intent.PutExtra(TorsariaAdminNotificationActivity.EXTRA_ID, _device.ID);
          intent.PutExtra(TorsariaAdminNotificationActivity.EXTRA_INPUT, pos + 1);
          intent.PutExtra(EXTRA_MODULE, _module);
          _context.StartActivity(intent);
        };
        sectionView.AddView(notification);
        // The four child views are added in the order ViewHolder reads them by index.
        return new ViewHolder(sectionView);
      }

      #endregion
    }


    private class ViewHolder : RecyclerView.ViewHolder
    {
      #region Properties and Indexers

      public SubValueView ModeView { get; set; }

      public SubValueView DelayView { get; set; }

      public DisclosureView OutputLinksView { get; set; }

      public DisclosureView NotificationView { get; set; }

      #endregion

      #region Methods

      public ViewHolder(SectionView view)
        : base(view)
      {
        // Indices 0 to 3 follow the add order in OnCreateViewHolder. Reordering one side without
        // the other makes these as-casts yield null.
        ModeView = view.Views[0] as SubValueView;
        DelayView = view.Views[1] as SubValueView;
        OutputLinksView = view.Views[2] as DisclosureView;
        NotificationView = view.Views[3] as DisclosureView;
      }

      #endregion
    }

    #endregion
  }
}
