/*
 * Shows caller ID settings for a device as a fixed two-row list: a settings row with output and
 * security mode choices, and a row showing a user count that opens a table screen.
 * OnActivityCreated reads the arguments packed by NewInstance and fetches the device from the
 * app's device manager. It then builds a UsersSettingsViewModel from the settings manager, the
 * device id and the counts, and that view model backs the adapter. Choosing a value in a dialog
 * writes it to the view model and calls NotifyDataSetChanged, so OnBindViewHolder re-reads the
 * display strings from the same view model.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using DeviceStorage;
using I18NPortable;
using System;

namespace EasySetDroid.Fragments.Gsw
{
    public class UsersFragment : Android.Support.V4.App.Fragment
    {
        public const string EXTRA_ID = "deviceId";
        public const string EXTRA_OUTPUTS_CNT = "outputCount";
        /// <summary>
        /// The value stored under this key ends up in usersCount below.
        /// </summary>
        public const string EXTRA_CLIPS_CNT = "clipsCount";

        private DeviceStorage.Device device;
        private int outputCount;
        private int usersCount;

        private MainActivity RootActivity => (MainActivity)Activity;

        public static UsersFragment NewInstance(int deviceId, int outputsCount, int clipsCount)
        {
            var fragment = new UsersFragment();
            var args = new Bundle();
            args.PutInt(EXTRA_ID, deviceId);
            args.PutInt(EXTRA_OUTPUTS_CNT, outputsCount);
            args.PutInt(EXTRA_CLIPS_CNT, clipsCount);
            fragment.Arguments = args;

            return fragment;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            int deviceId = Arguments.GetInt(EXTRA_ID, 0);
            // SetupRecyclerView reads device.ID, so this lookup must return a device for the given
            // id.
            this.device = EasySetApp.Current.DeviceManager.GetDevice(deviceId);
            this.outputCount = Arguments.GetInt(EXTRA_OUTPUTS_CNT, 0);
            this.usersCount = Arguments.GetInt(EXTRA_CLIPS_CNT, 0);

            // View is non-null here because OnCreateView has already inflated
            // recycler_fab_fragment, which holds both recyclerView and fabAdd.
            var rv = View.FindViewById<RecyclerView>(Resource.Id.recyclerView);
            SetupRecyclerView(rv);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.recycler_fab_fragment, container, false);
        }

        private void SetupRecyclerView(RecyclerView recyclerView)
        {
            // The clips count argument is handed to the view model as its users count.
            var vm = new DeviceStorage.UsersSettingsViewModel(EasySetApp.Current.SettingsManager, device.ID, outputCount, usersCount);

            recyclerView.SetLayoutManager(new LinearLayoutManager(recyclerView.Context));
            recyclerView.SetAdapter(new UsersAdapter(Activity, vm, device.ID));

            var fab = View.FindViewById<com.refractored.fab.FloatingActionButton>(Resource.Id.fabAdd);
            // The shared layout's add button is hidden on this screen.
            fab.Visibility = ViewStates.Gone;
        } 

        /// <summary>
        /// Serves two fixed rows, each its own view type, whose section views are built in code
        /// rather than inflated.
        /// </summary>
        class UsersAdapter : RecyclerView.Adapter
        {
            private const int SETTINGS_SECTION = 0;
            private const int SHOW_USERS_SECTION = 1;
            private readonly UsersSettingsViewModel _vm;
            private readonly Android.App.Activity _context;
            private int deviceId;

            public UsersAdapter(Android.App.Activity context, UsersSettingsViewModel viewModel, int deviceId)
            {
                _vm = viewModel;
                _context = context;
                this.deviceId = deviceId;
            }

            /// <summary>
            /// Position 0 maps to the settings type and any other position to the show-users type;
            /// with ItemCount fixed at 2, position 1 is the only other one.
            /// </summary>
            public override int GetItemViewType(int position)
            {
                if (position == SETTINGS_SECTION)
                    return SETTINGS_SECTION;

                else
                    return SHOW_USERS_SECTION;
            }

            /// <summary>
            /// Only refreshes the displayed values; click handlers were attached once when the
            /// views were built, so rebinding after NotifyDataSetChanged just updates text from the
            /// view model.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                if (holder is SettingsViewHolder)
                {
                    var vh = holder as SettingsViewHolder;

                    vh.ClipOutputView.Value = _vm.ClipOutpModeStr;
                    vh.SecurityModeView.Value = _vm.ClipSecurityModeStr;
                }
                else
                {
                    var vh = holder as ShowUsersViewHolder;
                    vh.ShowUserClipsView.Value =  _vm.UsersCount.ToString();
                }
            }

            private void SecurityModeClicked(object sender, EventArgs e)
            {
                // Shows the security options with the current mode preselected; the callback
                // stores the chosen index in the view model and triggers a rebind so the row's
                // value string updates.
                DialogHelper.SingleChoiceDialog(
                    _context,
                    "SetSecurityMode".Translate(),
                    _vm.SecurityOptions,
                    _vm.ClipSecurityMode,
                    (idx) =>
                    {
                        _vm.ClipSecurityMode = idx;
                        NotifyDataSetChanged();
                    });

            }

            private void OutputModeClicked(object sender, EventArgs e)
            {
                // Follows the same pattern as SecurityModeClicked, for the output mode.
                DialogHelper.SingleChoiceDialog(
                    _context,
                    "SetOutput".Translate(),
                    _vm.OutputOptions,
                    _vm.ClipOutputMode,
                    (idx) =>
                    {
                        _vm.ClipOutputMode = idx;
                        NotifyDataSetChanged();
                    });
            }

            /// <summary>
            /// The ids given to each SubValueView here are the ones SettingsViewHolder looks up, so
            /// changing one means changing the other.
            /// </summary>
            private Android.Views.View CreateSettingsSection(ViewGroup parent)
            {

                  SectionView settingsSection = new SectionView(parent.Context, "Settings".Translate());

                    var outputView = new SubValueView(parent.Context, "CallerIDActivatesOutput".Translate(), _vm.ClipOutpModeStr, true, Resource.Id.clipOutput);
                    
                    outputView.Click += OutputModeClicked;
                    settingsSection.AddView(outputView);

                    var securityView = new SubValueView(parent.Context, "ClipSecurityMode".Translate(), _vm.ClipSecurityModeStr, false, Resource.Id.securityMode);
                    securityView.Click += SecurityModeClicked;
                    settingsSection.AddView(securityView);

                 return settingsSection;
            }

            private Android.Views.View CreateShowUsersSection(ViewGroup parent)
            {

                var section = new SectionView(parent.Context, "CallerIDNo".Translate());

                // The initial value is the view model's users count, which OnBindViewHolder sets
                // again on every bind.
                var showUserClipsView = new SubValueView(parent.Context, "ShowCIDTable".Translate(), _vm.UsersCount.ToString(), false, Resource.Id.showUserClips);
                // The handler takes its context from the captured view and passes the adapter's
                // device id under UsersFragment's "deviceId" key.
                showUserClipsView.Click += delegate {
                    Context context = showUserClipsView.Context;
                    Intent details = new Intent(context, typeof(UserClipsActivity));
                    details.PutExtra(UsersFragment.EXTRA_ID, deviceId);
                    context.StartActivity(details);
                };
                section.AddView(showUserClipsView);

                return section;
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                if (viewType == SETTINGS_SECTION)
                {
                    return new SettingsViewHolder(CreateSettingsSection(parent));
                }
                else
                {
                    return new ShowUsersViewHolder(CreateShowUsersSection(parent));
                }
            }

            /// <summary>
            /// There are always exactly two rows, regardless of the view model's contents.
            /// </summary>
            public override int ItemCount => 2;

            class SettingsViewHolder : RecyclerView.ViewHolder
            {
                public SubValueView SecurityModeView { get; set; }
                public SubValueView ClipOutputView { get; set; }

                /// <summary>
                /// Finds the value rows by the ids set in CreateSettingsSection; if an id doesn't
                /// match, the property is null and OnBindViewHolder would throw when setting Value.
                /// </summary>
                public SettingsViewHolder(View view)
                    : base(view)
                {
                    SecurityModeView = view.FindViewById<SubValueView>(Resource.Id.securityMode);
                    ClipOutputView = view.FindViewById<SubValueView>(Resource.Id.clipOutput);
                }
            }

            class ShowUsersViewHolder : RecyclerView.ViewHolder
            {
                public SubValueView ShowUserClipsView { get; set; }

                public ShowUsersViewHolder(View view)
                    : base(view)
                {
                    // Matches Resource.Id.showUserClips, the id set in CreateShowUsersSection.
                    ShowUserClipsView = (SubValueView)view.FindViewById(Resource.Id.showUserClips);
                }
            }
        }
    }
}
