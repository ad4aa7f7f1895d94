/*
 * Feeds one device's clip list to a ListView and gives it a fast-scroll index in fixed sections of
 * 50 rows. The constructor builds the section start positions and then their titles from those
 * positions, so that order matters. Both stay fixed for the adapter's life. Rows use recycled
 * SectionViews holding a phone field and a name field. The phone field raises RowClick to the
 * activity, while the name field edits the clip name in place through the view model.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.App;
using Android.Widget;
using DeviceStorage;
using I18NPortable;
using Java.Lang;
using ServerConector;
using Math = System.Math;
using Object = Java.Lang.Object;

namespace EasySetDroid
{
    public class UserClipsAdapter : BaseAdapter<Userclip>, ISectionIndexer
    {
        const int SECTION_COUNT = 50;
        UserClipsViewModel _vm;
        int[] _sectionIndexes;
        Java.Lang.Object[] _sectionTitles;

        public event Action<Userclip> RowClick;

        public class ViewHolder : Java.Lang.Object
        {
            public SubValueView UserClipView { get; set; }

        }


        Activity ctx;
     
        public UserClipsAdapter( Activity context, UserClipsViewModel model, Action<Userclip> userClick)
        {
            ctx = context;
            _vm = model;
            // Indexes must be built before titles, which are sized from them.
            _sectionIndexes = GetSectionIndexes();
            _sectionTitles = GetSectionTitles();
            RowClick = userClick;
        }



        public void ResetAllParameters()
        {
            _vm.ResetToDefault();
        }


        public void SetUserClipValue(Userclip clip, string value)
        {
            _vm.SetClipValue(clip, value);
            NotifyDataSetChanged();

        }


        private int[] GetSectionIndexes()
        {
            // Example: 120 clips chunk into 50, 50, 20; running totals 50 and 100 are below 120
            // and added, 120 is not, giving [0, 50, 100]. An empty list or exactly 50 clips gives
            // just [0].
            var originalList = _vm.ClipList;

            var indexList = new List<int>();
            var chunkedList = originalList.Chunk(SECTION_COUNT);

            var accumulatedIndex = 0;

            indexList.Add(0);

            foreach (var list in chunkedList)
            {
                accumulatedIndex += list.Count();

                if(accumulatedIndex < _vm.ClipList.ToList().Count())
                    indexList.Add(accumulatedIndex);
            }

            return indexList.ToArray();
        }

        private Java.Lang.Object[] GetSectionTitles()
        {
            //Get the section title
            _sectionTitles = new Java.Lang.Object[_sectionIndexes.Length];
            for (var j = 0; j < _sectionIndexes.Length; j++)
            {
                // Titles are the section start positions as text, e.g. "0", "50", "100".
                _sectionTitles[j] = _sectionIndexes[j].ToString();
            }

            return _sectionTitles;
        }

        public override Userclip this[int index] => _vm.ClipList[index];

        /// <summary>
        /// Returns the position itself, not the clip; the indexer gives the clip.
        /// </summary>
        public override Object GetItem(int position)  => position;

        public override long GetItemId(int position) => position;

        public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {

            var sectionView = convertView as SectionView;
            SubValueView clipNum = null;
            SubValueView userName = null;

            if (sectionView == null)
            {
                sectionView = new SectionView(parent.Context, $"CLP {position+1}");
                sectionView.AddView(clipNum=new SubValueView(ctx, "PhoneNumber".Translate()));
                sectionView.AddView(userName=new SubValueView(ctx, "UserName".Translate(), "", false));

                // Handlers are attached only when the view is created and read the row from Tag at
                // click time, so a recycled view acts on the row it currently shows.
                clipNum.Click += (s, e) => RowClick?.Invoke(this[(int)sectionView.Tag]);

                userName.Click += (sender, e) =>
                                  {
                                      var pos = (int) sectionView.Tag;
                                      DialogHelper.TextEntryDialog(ctx, "CallerIDNoUser".Translate(pos + 1),
                                                                   this[pos].Name, "", val =>
                                                                                       {
                                                                                           var clip = this[pos];
                                                                                           _vm.SetClipUsername(clip,
                                                                                                               val);
                                                                                           NotifyDataSetChanged();
                                                                                       }, 15);
                                };


            }
            else
            {
                // Relies on the creation order: child 0 is the phone field, child 1 the name
                // field.
                clipNum = sectionView.Views[0] as SubValueView;
                userName = sectionView.Views[1] as SubValueView;

            }

            // Tag is refreshed on every bind so the click handlers above target this position.
            sectionView.Tag = position;

            // The caption from creation is replaced here by the clip's own Position.
            sectionView.Caption = "CLP " + _vm.ClipList[position].Position;
            clipNum.Value = this[position].PhoneNumber;
            userName.Value = this[position].Name;

            return sectionView;
        }

        public override int Count => _vm.ClipList.Count;

        public int GetPositionForSection(int sectionIndex)
        {
            // Out-of-range section indexes are clamped; with [0, 50, 100], section 5 maps to 100
            // and -1 to 0.
            if (sectionIndex >= _sectionIndexes.Length)
            {
                sectionIndex = _sectionIndexes.Length - 1;
            }
            else if (sectionIndex < 0)
            {
                sectionIndex = 0;
            }
            return _sectionIndexes[sectionIndex];
        }

        /// <summary>
        /// Returns the last section whose start is at or below the position: with [0, 50, 100],
        /// position 75 returns 1, 0 returns 0, and 120 falls through to 2.
        /// </summary>
        public int GetSectionForPosition(int position)
        {
            for (var i = 0; i < _sectionIndexes.Length; i++)
            {
                if (position < _sectionIndexes[i])
                {
                    return i - 1;
                }
            }
            return _sectionIndexes.Length - 1;
        }

        public Java.Lang.Object[] GetSections()
        {
            return _sectionTitles;
        }
    }
}
