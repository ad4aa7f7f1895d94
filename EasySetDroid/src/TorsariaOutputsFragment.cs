/*
 * Lists the outputs of one module and lets the user set each output's mode and, for mode 2, its
 * pulse duration. NewInstance stores the device id and module in the arguments. OnActivityCreated
 * reads them and builds an OutputsViewModel and a TorsariaOutputsAdapter. The row count comes from
 * the model's SingleOutputs. Each dialog writes its choice into the model and then refreshes the
 * list, so SetUpRowView can show or hide the pulse row for the new mode.
 */
#region

using System;
using System.Linq;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using DeviceStorage;
using I18NPortable;
using Fragment = Android.Support.V4.App.Fragment;

#endregion

namespace EasySetDroid
{
  public class TorsariaOutputsFragment : Fragment
  {
    #region Constants

    public const string EXTRA_ID = "deviceId";
    public const string EXTRA_MODULE = "module";

    #endregion

    #region Fields

    private int _deviceId;
    private string _module;

    #endregion

    #region Methods

    public static TorsariaOutputsFragment NewInstance(int deviceId, string module)
    {
      TorsariaOutputsFragment fragment = new TorsariaOutputsFragment();
      Bundle args = new Bundle();
      args.PutInt(EXTRA_ID, deviceId);
      args.PutString(EXTRA_MODULE, module);
      fragment.Arguments = args;
      return fragment;
    }

    /// <summary>
    /// Runs after OnCreateView, so View is available to SetupRecyclerView.
    /// </summary>
    public override void OnActivityCreated(Bundle savedInstanceState)
    {
      base.OnActivityCreated(savedInstanceState);

      _deviceId = Arguments.GetInt(EXTRA_ID);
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

      OutputsViewModel model = new OutputsViewModel(EasySetApp.Current.SettingsManager, _deviceId, 4,
                                                    DeviceType.Control, _module);
      recyclerView.SetLayoutManager(new LinearLayoutManager(recyclerView.Context));
      recyclerView.SetAdapter(new TorsariaOutputsAdapter(Activity, model, _module));
      View.FindViewById<com.refractored.fab.FloatingActionButton>(Resource.Id.btnAdd).Visibility = ViewStates.Gone;
    }


    private class TorsariaOutputsAdapter : RecyclerView.Adapter
    {
      #region Fields

      private Android.App.Activity _context;
      private OutputsViewModel _model;
      private string _module;

      #endregion

      #region Properties and Indexers

      public override int ItemCount
      {
        // SingleOutputs is counted on every call, so the row count follows the model.
        get { return _model.SingleOutputs.Count(); }
      }

      #endregion

      #region Methods

      public TorsariaOutputsAdapter(Android.App.Activity context, OutputsViewModel data, string module)
      {
        _model = data;
        _context = context;
        _module = module;
      }

      public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
      {
        ViewHolder vh = (ViewHolder) holder;
        // Tags carry the position because holders are recycled, and the click handlers, attached
        // once in OnCreateViewHolder, read the row from them.
        vh.ModeView.Tag = position;
        vh.PulseView.Tag = position;
        (vh.ItemView as SectionView).Caption = "ModuleName".Translate(_module) + " / " + "Output".Translate(position + 1);
        vh.ModeView.Value = _model.GetOutputModeStr(position);
        vh.ModeView.Caption = "OutputMode".Translate(position + 1);
        vh.PulseView.Value = _model.GetTimePulseStr(position);
        // Visibility depends on the mode, so it is set again on each bind to replace what a
        // recycled row left behind.
        SetUpRowView(vh, _model.GetOutputMode(position));
      }

      public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
      {
        SectionView sectionView = new SectionView(parent.Context, "");
        // The caption and value passed here are replaced on bind.
        SubValueView mode = new SubValueView(parent.Context, "OutputMode".Translate(), "OutputPulseDuration".Translate(), true);
        mode.Click += (sender, e) =>
        {
          SubValueView sv = sender as SubValueView;
          int pos = (int)sv.Tag;
          DialogHelper.SingleChoiceDialog(_context, "ClipOutput".Translate(), _model.GetSingleOutputModes, _model.GetOutputMode(pos), (val) =>
          {
            _model.SetOutputMode(pos, val);
            // Updates the clicked view right away. NotifyDataSetChanged then rebinds all rows,
            // which also reapplies SetUpRowView for the new mode.
            sv.Value = _model.GetOutputModeStr(pos);
            NotifyDataSetChanged();
          });
        };
        sectionView.AddView(mode);
        SubValueView pulse = new SubValueView(parent.Context, "OutputPulseDuration".Translate(), "5 seconds");
        pulse.Click += (sender, e) =>
        {
          SubValueView sv = sender as SubValueView;
          int pos = (int)sv.Tag;
          // Pulse duration ranges from 2 to 10000 and starts at the output's current value.
          DialogHelper.NumberPickerDialog(_context, "OutputPulseDuration".Translate(), 2, 10000, _model.GetTimePulse(pos), (val) =>
          {
            _model.SetTimePulse(pos, val);
            sv.Value = _model.GetTimePulseStr(pos);
            NotifyDataSetChanged();
          }
          );
        };
        sectionView.AddView(pulse);
        return new ViewHolder(sectionView);
      }

      private void SetUpRowView(ViewHolder vh, int mode)
      {
        // Modes 0 and 1 show only the mode row, with no divider. Mode 2 adds the pulse row and a
        // divider between the two. Any other mode value leaves visibility and divider as the
        // holder last had them.
        switch (mode)
        {
          case 0:
          case 1:
            vh.ModeView.Visibility = ViewStates.Visible;
            vh.PulseView.Visibility = ViewStates.Gone;
            vh.ModeView.ItemDivider = false;
            break;
          case 2:
            vh.ModeView.Visibility = ViewStates.Visible;
            vh.PulseView.Visibility = ViewStates.Visible;
            vh.ModeView.ItemDivider = true;
            break;
        }
      }

      #endregion
    }


    private class ViewHolder : RecyclerView.ViewHolder
    {
      #region Properties and Indexers

      public SubValueView ModeView { get; set; }

      public SubValueView PulseView { get; set; }

      #endregion

      #region Methods

      public ViewHolder(SectionView view)
        : base(view)
      {
        // Index 0 is the mode view and index 1 the pulse view, matching the add order in
        // OnCreateViewHolder.
        ModeView = view.Views[0] as SubValueView;
        PulseView = view.Views[1] as SubValueView;
      }

      #endregion
    }

    #endregion
  }
}
