/*
 * List adapter that shows one section per intercom group, with rows for apartment number, up to
 * three phone numbers, drive output, redirect delay and name, each editable through a dialog.
 * Every edit changes the IntercomGroup in _groups, sets its Changed flag and calls UpdateGroup,
 * which stores it in the group manager and redraws the list. Phone rows do not edit directly: they
 * raise CallNumberClick so the hosting activity can run the phone dialog and call
 * SetPhoneNumber1/2/3 back. The adapter also implements ISectionIndexer, splitting the list into
 * fast-scroll sections of SECTION_COUNT groups computed once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using I18NPortable;
using Java.Lang;

namespace EasySetDroid
{
    public class IntercomGroupsAdapter : BaseAdapter<IntercomGroup>, ISectionIndexer
    {
        /// <summary>
        /// Number of groups per fast-scroll section.
        /// </summary>
        const int SECTION_COUNT = 20;

        protected IList<IntercomGroup> _groups;
        /// <summary>
        /// Labels for the drive output row; a group's Output is used as an index into this array,
        /// so it must stay within its length.
        /// </summary>
        protected string[] OutputOptions = ParamsConstants.GetOutputOptions(2, true);
        protected Activity _context;

        /// <summary>
        /// Start position of each section, e.g. [0, 20, 40] for 45 groups; fixed at construction,
        /// so later changes to the list size are not reflected.
        /// </summary>
        private int[] _sectionIndexes;
        /// <summary>
        /// Selects the layout: SoloAlba shows a third phone row and no apartment row, other types
        /// show the apartment row and no third phone.
        /// </summary>
        private bool _isSoloAlba;
        private Java.Lang.Object[] _sectionTitles;

        public event Action<IntercomGroup, int> CallNumberClick;
        /// <summary>
        /// Section indexes must be built before the titles, since GetSectionTitles reads
        /// _sectionIndexes. Assigning the callback with = replaces any handler already on the
        /// event.
        /// </summary>
        public IntercomGroupsAdapter(Activity context, IList<IntercomGroup> groups, Action<IntercomGroup, int> callNumberClick, bool isSoloAlba)
        {
            _isSoloAlba = isSoloAlba;
            _groups = groups;
            _context = context;
            _sectionIndexes = GetSectionIndexes();
            _sectionTitles = GetSectionTitles();
            CallNumberClick = callNumberClick;
        }

        /// <summary>
        /// Records 0, then the running total after each chunk of SECTION_COUNT groups, skipping a
        /// total that reaches the list size so no section starts past the end. With 45 groups the
        /// chunks hold 20, 20 and 5, the totals are 20, 40 and 45, and the result is [0, 20, 40];
        /// an empty list yields [0].
        /// </summary>
        int[] GetSectionIndexes()
        {
            var sectionIndexes = new List<int>();
            var parts = _groups.Chunk(SECTION_COUNT);

            var offset = 0;

            sectionIndexes.Add(0);

            foreach (var item in parts)
            {
                offset += item.Count();
                if (offset < _groups.ToList().Count())
                    sectionIndexes.Add(offset);
            }

            return sectionIndexes.ToArray();
        }

        /// <summary>
        /// Titles are the zero-based start positions as text, e.g. "0", "20", "40"; the array is
        /// also stored in the field before being returned.
        /// </summary>
        Java.Lang.Object[] GetSectionTitles()
        {
            _sectionTitles = new Java.Lang.Object[_sectionIndexes.Length];

            for (int i = 0; i < _sectionIndexes.Length; i++)
            {
                _sectionTitles[i] = _sectionIndexes[i].ToString();
            }

            return _sectionTitles;
        }

        /// <summary>
        /// Clears all three phones and the name, sets the apartment to the group's Position, the
        /// delay to 25 and the output to option 0, and flags each group changed. UpdateGroup runs
        /// for each group, so every one is stored and the list is notified once per group.
        /// </summary>
        public void ResetAllParameters()
        {
            foreach (var item in _groups)
            {
                item.Phone1 = null;
                item.Phone2 = null;
                item.Phone3 = null;
                item.Name = null;
                item.Appartment = item.Position;
                item.Delay = 25;
                item.Output = 0;
                item.Changed = true;

                UpdateGroup(item);
            }
        }

        public override IntercomGroup this[int index] { get { return _groups[index]; } }


        /// <summary>
        /// Returns the position itself, not the group; the group is reached through the indexer.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }



        /// <summary>
        /// A recycled view keeps its rows and click handlers; only the bound values change.
        /// Handlers are attached once, when a view is first built, and read the position from
        /// sectionView.Tag at click time, because the same view can later show another group. Both
        /// layouts have six rows: apartment, phone 1, phone 2, output, delay, name for other
        /// devices, and phone 1, phone 2, phone 3, output, delay, name for SoloAlba.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var sectionView = convertView as SectionView;

                SubValueView apartmentView = null;
                SubValueView phone1 = null;
                SubValueView phone2 = null;
                SubValueView phone3 = null;

                SubValueView outputView = null;
                SubValueView delayView = null;
                SubValueView nameView = null;
                
                if (sectionView == null)
                {
                    var context = parent.Context;

                    sectionView = new SectionView(parent.Context, "Group".Translate(position + 1));

                    
                    if (!_isSoloAlba)
                    {
                        sectionView.AddView(apartmentView = new SubValueView(context, "AppartmentNo".Translate(), "", true));
                    }

                    sectionView.AddView(phone1 = new SubValueView(context, "PhoneNumber".Translate() + " 1", "", true));
                    sectionView.AddView(phone2 = new SubValueView(context, "PhoneNumber".Translate() + " 2","", true));

                    if (_isSoloAlba)
                    {
                        sectionView.AddView(phone3 = new SubValueView(context, "PhoneNumber".Translate() + " 3", "", true));
                    }

                    sectionView.AddView(outputView = new SubValueView(context, "DriveOutput".Translate(), "", true));
                    sectionView.AddView(delayView = new SubValueView(context, "RedirectDelay".Translate(), "", true));
                    sectionView.AddView(nameView = new SubValueView(context, "Name".Translate(), "", false));

                    if (apartmentView != null)
                    {
                        apartmentView.Click += (sender, e) =>
                        {
                            int pos = (int)sectionView.Tag;

                            // Apartment numbers range from 1 to the number of groups.
                            DialogHelper.NumberPickerDialog(_context, "AppartmentNo".Translate(), 1, _groups.Count, _groups[pos].Appartment, val =>
                            {
                                var gr = _groups[pos];
                                // Picking the current value neither flags the group nor triggers a
                                // store and redraw; the other dialogs follow the same rule.
                                if (gr.Appartment != val)
                                {
                                    gr.Appartment = val;
                                    gr.Changed = true;
                                    UpdateGroup(gr);
                                }
                            });
                        };
                    }

                    phone1.Click += (sender, e) =>
                    {
                        int pos = (int)sectionView.Tag;
                        OnCallNumberClick(pos, (int)RequestCodes.GroupCallNumber1);                    
                    };

                    phone2.Click += (sender, e) =>
                    {
                        int pos = (int)sectionView.Tag;
                        OnCallNumberClick(pos, (int)RequestCodes.GroupCallNumber2);
                    };

                    if (phone3 != null)
                    {
                        phone3.Click += (sender, e) =>
                        {
                            int pos = (int)sectionView.Tag;
                            OnCallNumberClick(pos, (int)RequestCodes.GroupCallNumber3);
                        };
                    }

                    outputView.Click += (sender, e) =>
                    {
                        int pos = (int)sectionView.Tag;

                        DialogHelper.SingleChoiceDialog(_context, "DriveOutput".Translate(), OutputOptions, _groups[pos].Output, val =>
                        {

                            var gr = _groups[pos];
                            if (gr.Output != val)
                            {
                                gr.Output = val;
                                gr.Changed = true;
                                UpdateGroup(gr);
                            }
                        });
                    };

                    delayView.Click += (sender, e) =>
                    {
                        int pos = (int)sectionView.Tag;

                        // Delay range is 0 to 100; the row shows it with a sec suffix.
                        DialogHelper.NumberPickerDialog(_context, "RedirectDelay".Translate(), 0, 100, _groups[pos].Delay, val =>
                        {

                            var gr = _groups[pos];
                            if (gr.Delay != val)
                            {
                                gr.Delay = val;
                                gr.Changed = true;
                                UpdateGroup(gr);
                            }
                        });
                    };

                    nameView.Click += (sender, e) =>
                    {
                        int pos = (int)sectionView.Tag;

                        DialogHelper.TextEntryDialog(_context, "GroupName".Translate(pos + 1), _groups[pos].Name, "", val =>
                        {
                            var gr = _groups[pos];
                            if (gr.Name != val)
                            {
                                gr.Name = val;
                                gr.Changed = true;
                                UpdateGroup(gr);
                            }
                        }, 0, InputTypes.ClassText);
                    };
                }
                else
                {
                    // Row positions follow the build order above: the phones start at 0 for
                    // SoloAlba and at 1 otherwise, and output, delay and name are the last three
                    // rows in both layouts.
                    if (!_isSoloAlba)
                         apartmentView = (sectionView.Views[0]) as SubValueView;

                    var firstPhone = _isSoloAlba ? 0 : 1;
                    phone1 = (sectionView.Views[firstPhone]) as SubValueView;
                    phone2 = (sectionView.Views[firstPhone + 1]) as SubValueView;

                    if (_isSoloAlba)
                        phone3 = (sectionView.Views[2]) as SubValueView;

                    outputView = (sectionView.Views[sectionView.Views.Count - 3]) as SubValueView;
                    delayView = (sectionView.Views[sectionView.Views.Count - 2]) as SubValueView;
                    nameView = (sectionView.Views[sectionView.Views.Count - 1]) as SubValueView;
                }

                // Tag is updated on every bind so the handlers attached at build time act on the
                // group this view now shows.
                sectionView.Tag = position;
                sectionView.Caption = "Group".Translate(position + 1);

                if (apartmentView != null)
                    apartmentView.Value = _groups[position].Appartment.ToString();

                phone1.Value = GetPhoneNumberText(_groups[position].Phone1);
                phone2.Value = GetPhoneNumberText(_groups[position].Phone2);

                if (phone3 != null)
                    phone3.Value = GetPhoneNumberText(_groups[position].Phone3);

                // Output indexes OutputOptions directly; a value outside its range throws here.
                outputView.Value = OutputOptions[_groups[position].Output];
                delayView.Value = _groups[position].Delay.ToString() + " sec";

                nameView.Value = string.IsNullOrEmpty(_groups[position].Name) ? "NotSet".Translate() : _groups[position].Name;

                return sectionView;
        }

        /// <summary>
        /// Null or empty numbers display as the translated NotSet text.
        /// </summary>
        protected static string GetPhoneNumberText(string value)
        {
                return string.IsNullOrEmpty(value) ? "NotSet".Translate() : value;
        }

        /// <summary>
        /// The comparison uses the input before RegionHelper.FilterPhoneNumberString runs, so an
        /// input that filters down to the number already stored still flags the group and stores it
        /// again.
        /// </summary>
        public void SetPhoneNumber1(string val, IntercomGroup group)
        {
            if (group.Phone1 != val)
            {
                val = RegionHelper.FilterPhoneNumberString(val);
                group.Phone1 = val;
                group.Changed = true;
                UpdateGroup(group);
            }
        }

        public void SetPhoneNumber2(string val, IntercomGroup group)
        {
            if (group.Phone2 != val)
            {
                val = RegionHelper.FilterPhoneNumberString(val);
                group.Phone2 = val;
                group.Changed = true;
                UpdateGroup(group);
            }
        }

        public void SetPhoneNumber3(string val, IntercomGroup group)
        {
            if (group.Phone3 != val)
            {
                val = RegionHelper.FilterPhoneNumberString(val);
                group.Phone3 = val;
                group.Changed = true;
                UpdateGroup(group);
            }
        }



        /// <summary>
        /// Stores the edited group through the group manager, then redraws the list so the new
        /// values appear.
        /// </summary>
        protected void UpdateGroup(IntercomGroup group)
        {
            EasySetApp.Current.GroupManager.Update(group);

            NotifyDataSetChanged();
        }

        public override int Count { get { return _groups.Count; } }

        /// <summary>
        /// Clamps out-of-range sections to the first or last one; with [0, 20, 40], section 5 gives
        /// 40 and -1 gives 0.
        /// </summary>
        public int GetPositionForSection(int sectionIndex)
        {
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
        /// Finds the first section that starts after the position and returns the one before it.
        /// With [0, 20, 40], position 25 stops at 40 and returns 1, position 45 falls through to
        /// the last section, 2, and a negative position returns -1.
        /// </summary>
        public int GetSectionForPosition(int position)
        {
            for (int i = 0; i < _sectionIndexes.Length; i++)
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


        /// <summary>
        /// Passes the group at pos and the request code to the subscriber; nothing happens when
        /// none is set.
        /// </summary>
        protected void OnCallNumberClick(int pos, int requestCode)
        {
            if (CallNumberClick != null)
            {
                CallNumberClick(this[pos], requestCode);
            }
        }
    }
}
