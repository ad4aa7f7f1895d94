// Plain stand-in for the Android host (Mono.Android): Android.Widget and Android.Text - widgets keep their state,
// raise their events when used, and lists ask their adapters for rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public class TextView : View
    {
        static readonly IInputFilter[] NoFilters = new IInputFilter[0];
        string _text = "";
        IInputFilter[] _filters = NoFilters;

        public TextView(Context context) : base(context) { }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Text = Attr(attrs, "text");
            Hint = Attr(attrs, "hint");
            var inputType = Attr(attrs, "inputType");
            if (inputType != null)
            {
                // Only number, phone, textPassword and numberPassword are known; any other flag
                // name adds ClassText, so number|numberDecimal gives 2|1 = 3, the value of
                // ClassPhone, where Android's number|numberDecimal keeps the number class with its
                // decimal flag.
                InputType = inputType.Split('|').Aggregate(InputTypes.Null, (all, part) => all | part.Trim() switch
                {
                    "number" => InputTypes.ClassNumber,
                    "phone" => InputTypes.ClassPhone,
                    "textPassword" => InputTypes.ClassText | InputTypes.TextVariationPassword,
                    "numberPassword" => InputTypes.ClassNumber | InputTypes.NumberVariationPassword,
                    _ => InputTypes.ClassText
                });
            }
        }

        public string Text
        {
            get => _text;
            set
            {
                var text = value ?? "";
                // Text set here passes the input filters as setText does, and the key listener as typed text would.
                var filters = KeyListener is IInputFilter keys ? _filters.Append(keys) : _filters;
                foreach (var filter in filters)
                {
                    var result = filter.FilterFormatted(new Java.Lang.String(text), 0, text.Length, new SpannedString(""), 0, 0);
                    if (result != null)
                    {
                        text = result.ToString();
                    }
                }
                var old = _text;
                _text = text;
                // TextChanged is raised only when the text differs, whereas Android's setText
                // notifies text watchers on every call, even with the same text.
                if (old != text)
                {
                    TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, old.Length, text.Length));
                }
            }
        }

        public string Hint { get; set; }
        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Left;
        public InputTypes InputType { get; set; } = InputTypes.ClassText;
        public ImeAction ImeOptions { get; set; }
        public IKeyListener KeyListener { get; set; }
        /// <summary>
        /// Starts as opaque black whatever the theme, where Android takes the colour from the theme
        /// or the textColor attribute, which this stub does not read.
        /// </summary>
        public int CurrentTextColor { get; private set; } = unchecked((int)0xff000000);
        public event EventHandler<TextChangedEventArgs> TextChanged;
        /// <summary>
        /// A null array is taken as no filters here, whereas Android's setFilters throws
        /// IllegalArgumentException for null.
        /// </summary>
        public void SetFilters(IInputFilter[] filters) => _filters = filters ?? NoFilters;
        public void SetTextColor(Android.Graphics.Color color) => CurrentTextColor = color.ToArgb();
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context context) : base(context) { }
        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public IListAdapter Adapter { get; set; }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Clickable = true;
        }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
        }
    }

    public abstract class CompoundButton : Button
    {
        bool _checked;

        protected CompoundButton(Context context) : base(context) { }

        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _checked = Attr(attrs, "checked") == "true";
        }

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked != value)
                {
                    _checked = value;
                    CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                }
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class CheckedTextView : TextView
    {
        public CheckedTextView(Context context) : base(context) { }

        public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Checked = Attr(attrs, "checked") == "true";
        }

        public bool Checked { get; set; }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Drawable Drawable { get; private set; }
        public void SetImageResource(int resId) => Drawable = Resources.GetDrawable(resId);
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
            Clickable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
        }
    }

    public class ProgressBar : View
    {
        int _max = 100;
        int _progress;

        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool Indeterminate { get; set; }

        public int Max
        {
            get => _max;
            set
            {
                _max = Math.Max(0, value);
                if (_progress > _max)
                {
                    Progress = _max;
                }
            }
        }

        public int Progress
        {
            get => _progress;
            set
            {
                var progress = Math.Clamp(value, 0, _max);
                if (progress != _progress)
                {
                    _progress = progress;
                    OnProgressRefresh();
                }
            }
        }

        internal virtual void OnProgressRefresh() { }
    }

    public class SeekBar : ProgressBar
    {
        public SeekBar(Context context) : base(context) { }
        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        bool _fromUser;
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        internal override void OnProgressRefresh() => ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, Progress, _fromUser));

        // The user drags the thumb along the bar, from 0 to Max.
        internal bool Drag(int progress)
        {
            if (progress < 0 || progress > Max)
            {
                return false;
            }
            _fromUser = true;
            Progress = progress;
            _fromUser = false;
            return true;
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar;
                Progress = progress;
                FromUser = fromUser;
            }

            public SeekBar SeekBar { get; }
            public int Progress { get; }
            public bool FromUser { get; }
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Attr(attrs, "orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public Orientation Orientation { get; set; }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class NumberPicker : LinearLayout
    {
        readonly EditText _input;
        int _min;
        int _max;
        int _value;
        string[] _displayed;
        IFormatter _formatter;

        public NumberPicker(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;
            _input = new EditText(context) { InputType = InputTypes.ClassNumber };
            Attach(_input, -1);
            ShowValue();
        }

        public NumberPicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;
            _input = new EditText(context) { InputType = InputTypes.ClassNumber };
            Attach(_input, -1);
            ShowValue();
        }

        /// <summary>
        /// Negative values are accepted here, while Android throws IllegalArgumentException for a
        /// negative minimum; a minimum above the maximum also raises the maximum, so MinValue = 5
        /// with a maximum of 3 gives the range 5..5, where Android leaves the maximum alone.
        /// </summary>
        public int MinValue
        {
            get => _min;
            set
            {
                _min = value;
                _max = Math.Max(_max, value);
                Value = _value;
            }
        }

        /// <summary>
        /// Android also throws for a negative maximum, and it does not lower the minimum when the
        /// maximum drops below it, as this setter does.
        /// </summary>
        public int MaxValue
        {
            get => _max;
            set
            {
                _max = value;
                _min = Math.Min(_min, value);
                Value = _value;
            }
        }

        public int Value
        {
            get => _value;
            set
            {
                var count = _max - _min + 1;
                _value = WrapSelectorWheel && (value < _min || value > _max)
                    ? _min + ((value - _min) % count + count) % count
                    : Math.Clamp(value, _min, _max);
                ShowValue();
            }
        }

        public bool WrapSelectorWheel { get; set; }

        public void SetDisplayedValues(string[] displayedValues)
        {
            _displayed = displayedValues;
            _input.InputType = displayedValues == null ? InputTypes.ClassNumber : InputTypes.ClassText;
            ShowValue();
        }

        public string[] GetDisplayedValues() => _displayed;

        public void SetFormatter(IFormatter formatter)
        {
            _formatter = formatter;
            ShowValue();
        }

        // Text typed into the picker's field is taken when the focus leaves it, as Android does.
        public override void ClearFocus()
        {
            var typed = _input.Text;
            if (typed == Display(_value))
            {
                return;
            }
            if (_displayed != null)
            {
                var index = Array.FindIndex(_displayed, d => d.StartsWith(typed, StringComparison.OrdinalIgnoreCase));
                Value = index < 0 ? _min : _min + index;
            }
            else
            {
                Value = int.TryParse(typed, out var number) ? number : _min;
            }
        }

        // The user turns the wheel to the entry showing this text, whatever the field's focus.
        internal bool TurnTo(string entry)
        {
            for (var value = _min; value <= _max; value++)
            {
                if (string.Equals(Display(value), entry, StringComparison.OrdinalIgnoreCase))
                {
                    Value = value;
                    return true;
                }
            }
            return false;
        }

        string Display(int value)
        {
            if (_displayed != null)
            {
                var index = value - _min;
                return index >= 0 && index < _displayed.Length ? _displayed[index] : value.ToString();
            }
            return _formatter?.Format(value) ?? value.ToString();
        }

        void ShowValue() => _input.Text = Display(_value);

        public interface IFormatter
        {
            string Format(int value);
        }
    }

    public class TimePicker : FrameLayout
    {
        public TimePicker(Context context) : base(context) { }
        public TimePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int Hour { get; set; } = DateTime.Now.Hour;
        public int Minute { get; set; } = DateTime.Now.Minute;
    }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { }
        public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int Year { get; private set; } = DateTime.Today.Year;
        public int Month { get; private set; } = DateTime.Today.Month - 1;
        public int DayOfMonth { get; private set; } = DateTime.Today.Day;
        public DateTime DateTime => new DateTime(Year, Month + 1, DayOfMonth);

        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            var date = new DateTime(year, month + 1, dayOfMonth);
            Year = date.Year;
            Month = date.Month - 1;
            DayOfMonth = date.Day;
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public bool PerformItemClick(View view, int position, long id)
        {
            var handler = ItemClick;
            if (handler == null)
            {
                return false;
            }
            handler(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        internal void RaiseItemSelected(View view, int position, long id) => ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, id));

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public abstract class AbsListView : AdapterView
    {
        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class ListView : AbsListView
    {
        readonly ChangeObserver _observer;
        IListAdapter _adapter;
        bool _layoutRequested;

        public ListView(Context context) : base(context)
        {
            _observer = new ChangeObserver(RequestRows);
        }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _observer = new ChangeObserver(RequestRows);
        }

        public IListAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter?.UnregisterDataSetObserver(_observer);
                _adapter = value;
                _adapter?.RegisterDataSetObserver(_observer);
                RemoveAllViews();
                RequestRows();
            }
        }

        void RequestRows()
        {
            if (_layoutRequested)
            {
                return;
            }
            _layoutRequested = true;
            AndroidHost.Schedule(LayoutRows);
        }

        // One row per adapter position; the previous row at a position is handed back as convertView.
        void LayoutRows()
        {
            // Every adapter position gets a child, however long the list, where Android's ListView
            // builds only the rows that fit on screen and hands back a recycled row of the same
            // view type as convertView, not the row that last held the same position.
            _layoutRequested = false;
            var old = Enumerable.Range(0, ChildCount).Select(GetChildAt).ToArray();
            RemoveAllViews();
            for (int i = 0; _adapter != null && i < _adapter.Count; i++)
            {
                Attach(_adapter.GetView(i, i < old.Length ? old[i] : null, this), -1);
            }
        }
    }

    public class Spinner : AdapterView
    {
        readonly ChangeObserver _observer;
        ISpinnerAdapter _adapter;
        int _selected = -1;

        public Spinner(Context context) : base(context)
        {
            _observer = new ChangeObserver(ShowSelection);
        }

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _observer = new ChangeObserver(ShowSelection);
        }

        public ISpinnerAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter?.UnregisterDataSetObserver(_observer);
                _adapter = value;
                _adapter?.RegisterDataSetObserver(_observer);
                _selected = -1;
                ShowSelection();
            }
        }

        public int SelectedItemPosition => _selected;
        public Java.Lang.Object SelectedItem => _selected >= 0 ? _adapter.GetItem(_selected) : null;

        public void SetSelection(int position)
        {
            if (_adapter == null || position < 0 || position >= _adapter.Count || position == _selected)
            {
                return;
            }
            _selected = position;
            ShowSelection();
            NotifySelected();
        }

        // The spinner shows the selected row as its one child; a new adapter selects its first item and says so.
        void ShowSelection()
        {
            var old = GetChildAt(0);
            RemoveAllViews();
            var count = _adapter?.Count ?? 0;
            _selected = Math.Min(_selected, count - 1);
            if (_selected < 0 && count > 0)
            {
                _selected = 0;
                AndroidHost.Schedule(NotifySelected);
            }
            if (_selected >= 0)
            {
                Attach(_adapter.GetView(_selected, old, this), -1);
            }
        }

        void NotifySelected()
        {
            if (_selected >= 0)
            {
                RaiseItemSelected(GetChildAt(0), _selected, _adapter.GetItemId(_selected));
            }
        }
    }

    sealed class ChangeObserver : DataSetObserver
    {
        readonly Action _changed;

        public ChangeObserver(Action changed)
        {
            _changed = changed;
        }

        public override void OnChanged() => _changed();
    }

    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter { }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public interface ISectionIndexer
    {
        int GetPositionForSection(int sectionIndex);
        int GetSectionForPosition(int position);
        Java.Lang.Object[] GetSections();
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<DataSetObserver> _observers = new List<DataSetObserver>();

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);

        public virtual void NotifyDataSetChanged()
        {
            DataSetObserver[] observers;
            lock (_observers)
            {
                observers = _observers.ToArray();
            }
            foreach (var observer in observers)
            {
                observer.OnChanged();
            }
        }

        public void RegisterDataSetObserver(DataSetObserver observer)
        {
            lock (_observers)
            {
                _observers.Add(observer);
            }
        }

        public void UnregisterDataSetObserver(DataSetObserver observer)
        {
            lock (_observers)
            {
                _observers.Remove(observer);
            }
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public class ArrayAdapter : BaseAdapter
    {
        readonly Context _context;
        readonly int _resource;
        readonly IList _objects;
        int _dropDownResource;

        public ArrayAdapter(Context context, int textViewResourceId, IList objects)
        {
            _context = context;
            _resource = _dropDownResource = textViewResourceId;
            _objects = objects;
        }

        public override int Count => _objects.Count;

        public override Java.Lang.Object GetItem(int position)
        {
            var item = _objects[position];
            return item as Java.Lang.Object ?? (item is string text ? new Java.Lang.String(text) : item == null ? null : new Java.Lang.Object(item));
        }

        public override long GetItemId(int position) => position;
        public override View GetView(int position, View convertView, ViewGroup parent) => Row(_resource, position, convertView, parent);
        public override View GetDropDownView(int position, View convertView, ViewGroup parent) => Row(_dropDownResource, position, convertView, parent);
        public void SetDropDownViewResource(int resource) => _dropDownResource = resource;

        View Row(int resource, int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(_context).Inflate(resource, parent, false);
            // Android raises IllegalStateException with this message, and with no text view id
            // given it requires the whole row to be a TextView, with no fallback to text1 as here.
            var text = view as TextView ?? view.FindViewById<TextView>(Android.Resource.Id.Text1)
                ?? throw new InvalidOperationException("ArrayAdapter requires the resource ID to be a TextView");
            // A null item shows empty text here, where Android's ArrayAdapter calls toString on it
            // and fails.
            text.Text = _objects[position]?.ToString();
            return view;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
            : base(context, textViewResourceId, objects as IList ?? new List<T>(objects)) { }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        readonly string _text;

        Toast(string text)
        {
            _text = text;
        }

        /// <summary>
        /// The duration is ignored and Show only records the text with AndroidHost instead of
        /// putting a toast on screen.
        /// </summary>
        public static Toast MakeText(Context context, string text, [GeneratedEnum] ToastLength duration) => new Toast(text);
        public void Show() => AndroidHost.AddToast(_text);
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        TextVariationNormal = 0,
        NumberVariationPassword = 0x10,
        TextVariationPassword = 0x80
    }

    public interface ISpanned : Java.Lang.ICharSequence { }

    public interface IInputFilter
    {
        Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    public class SpannedString : Java.Lang.Object, ISpanned
    {
        readonly string _text;

        public SpannedString(string text)
        {
            _text = text ?? "";
        }

        public int Length() => _text.Length;
        public char CharAt(int index) => _text[index];
        public override string ToString() => _text;
    }

    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        readonly int _max;

        public InputFilterLengthFilter(int max)
        {
            _max = max;
        }

        public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            var keep = _max - (dest.Length() - (dend - dstart));
            if (keep <= 0)
            {
                return new Java.Lang.String("");
            }
            if (keep >= end - start)
            {
                return null;
            }
            // Unlike Android's LengthFilter, the cut is not moved back off a high surrogate, so a
            // character outside the Basic Multilingual Plane can be split, leaving a lone high
            // surrogate at the end.
            return new Java.Lang.String(source.ToString().Substring(start, keep));
        }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
        {
            Text = text;
            Start = start;
            BeforeCount = beforeCount;
            AfterCount = afterCount;
        }

        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }
}

namespace Android.Text.Method
{
    public interface IKeyListener { }

    public class DigitsKeyListener : Java.Lang.Object, IKeyListener, IInputFilter
    {
        readonly string _accepted;

        DigitsKeyListener(string accepted)
        {
            _accepted = accepted;
        }

        public static DigitsKeyListener GetInstance(string accepted) => new DigitsKeyListener(accepted);

        public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            var text = source.ToString().Substring(start, end - start);
            var kept = new string(text.Where(c => _accepted.IndexOf(c) >= 0).ToArray());
            return kept.Length == text.Length ? null : new Java.Lang.String(kept);
        }
    }
}
