/*
 * Supplies the three tabs of the module screen (Settings, Outputs and Inputs, in that order), each
 * paired with a translated title. All three fragments are created once in the constructor, and
 * GetItem and the title lookup index the same list by tab position.
 */
using Android.Support.V4.App;
using DeviceStorage;
using System.Collections.Generic;
using Java.Lang;
using I18NPortable;

namespace EasySetDroid
{
    public class TorsariaModulePagerAdapter : FragmentStatePagerAdapter
    {
        readonly Device _device;
        readonly string _module;
        List<FragmentWrapper> _fragmentObjs = new List<FragmentWrapper>();

        public TorsariaModulePagerAdapter(FragmentManager manager, Device device, string module) : base(manager)
        {
            _device = device;
            _module = module;
            CreateFragments();
        }

        public override int Count => _fragmentObjs.Count;

        class FragmentWrapper
        {
            public Fragment Fragment { get; private set; }
            public string Title { get; private set; }
            public FragmentWrapper(Fragment fragment, string title)
            {
                Fragment = fragment;
                Title = title;
            }
        }

        public override Fragment GetItem(int position) => _fragmentObjs[position].Fragment;
        /// <summary>
        /// The title is wrapped in a Java string because the tab layout reads titles as
        /// ICharSequence.
        /// </summary>
        public override ICharSequence GetPageTitleFormatted(int position) => new Java.Lang.String(_fragmentObjs[position].Title);

        void CreateFragments()
        {
            _fragmentObjs.Add(new FragmentWrapper(TorsariaSettingsFragment.NewInstance(_device.ID, _module), "Settings".Translate()));
            _fragmentObjs.Add(new FragmentWrapper(TorsariaOutputsFragment.NewInstance(_device.ID, _module), "Outputs".Translate()));
            // Unlike the other two tabs, Inputs receives the Device object itself rather than its
            // ID.
            _fragmentObjs.Add(new FragmentWrapper(TorsariaInputsFragment.NewInstance(_device, _module), "Inputs".Translate()));
        }
    }
}
