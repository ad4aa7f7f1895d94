/*
 * Builds the fragment that lists one kind of device code, and gives its subclasses helpers that
 * show a count row for that kind. NewInstance picks the concrete subclass from the type constant
 * and the extended flag, and stores only the device id in the arguments. OnActivityCreated reads
 * that id back to load the Device, which the title and count helpers read for each type. Clips
 * share the default branches, so any unknown type is also treated as clips.
 */
using System;
using Android.App;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using I18NPortable;
using Fragment = Android.Support.V4.App.Fragment;
using ServerConector;
using Android.Support.V7.App;

namespace EasySetDroid
{
    public class TorsariaCodesFragment : Fragment
    {
        public const string EXTRA_ID = "deviceId";
        public const string EXTRA_TYPE = "codesType";

        /// <summary>
        /// These type constants are passed to NewInstance, GetRowTitleText and GetRecordsCount.
        /// CLIPS has no case of its own and reaches each default branch.
        /// </summary>
        public const int STANDARD_CODES = 0;
        public const int TEMP_CODES = 1;
        public const int CLIPS = 2;
        public const int VIDEO_CODES = 3;

        /// <summary>
        /// showExtended matters only for TEMP_CODES and VIDEO_CODES. The type is not stored in the
        /// arguments, so the subclass chosen here is the only record of it.
        /// </summary>
        public static TorsariaCodesFragment NewInstance(int deviceId, int type, bool showExtended)
        {
            TorsariaCodesFragment codesFragment;
            switch (type)
            {
                case STANDARD_CODES:
                    codesFragment = new TorsariaPinCodesFragment();
                    break;
                case TEMP_CODES:
                    if (showExtended)
                        codesFragment = new ExtendedSPinCodesFragment();
                    else
                        codesFragment = new TorsariaSpinCodesFragment();
                    break;
                case VIDEO_CODES:
                    if (showExtended)
                        codesFragment = new ExtendedVideoCodesFragment();
                    else
                        codesFragment = new TorsariaVideoCodesFragment();
                    break;
                default:
                    codesFragment = new TorsariaClipsFragment();
                    break;
                
            }
            Bundle args = new Bundle();
            args.PutInt(EXTRA_ID, deviceId);
            codesFragment.Arguments = args;
            return codesFragment;
        }

        protected Device _device;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.TorsariaCodesFragment, container, false);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // Missing arguments give device id 0. _device is null until this runs, so
            // AddCodesSection and GetRecordsCount must be called from here or later.
            _device = EasySetApp.Current.DeviceManager.GetDevice(Arguments.GetInt(EXTRA_ID, 0));
        }

        // Adds a section with the row "<title> (count)" that opens the codes list
        protected void AddCodesSection(int type, Action openList)
        {
            var section = new SectionView(Activity, GetRowTitleText(type));
            // The row text is, for example, "PIN codes (50)" when PinCodesCount is 50. The count
            // is read once and does not refresh. The root view is cast to LinearLayout below, so
            // the layout's root must be a LinearLayout.
            var listView = new DisclosureView(Activity, string.Format("{0} ({1})", GetRowTitleText(type), GetRecordsCount(_device, type)), false);
            listView.SetDisclosureImage(Resource.Drawable.icon_disclosure_indicator, 22, 22);
            listView.Click += (sender, e) => openList();
            section.AddView(listView);
            ((LinearLayout)View).AddView(section);
        }

        protected string GetRowTitleText(int type)
        {
            switch (type)
            {
                case STANDARD_CODES:
                    return "PinAccessCodes".Translate();
                case TEMP_CODES:
                    return "SpinCodes".Translate();
                case VIDEO_CODES:
                    return "VideoCodes".Translate();
                default:
                    return "ShowCIDTable".Translate();
            }
        }

        protected int GetRecordsCount(Device device, int type)
        {
            switch (type)
            {
                case STANDARD_CODES:
                    return device.PinCodesCount;
                case TEMP_CODES:
                    return device.TempPinCodesCount;
                case VIDEO_CODES:
                    return device.VideoCodesCount;
                default:
                    // Clips are counted by the device's UsersCount.
                    return device.UsersCount;
            }
        }
    }
}
