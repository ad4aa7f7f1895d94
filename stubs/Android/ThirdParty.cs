// Plain stand-in for the third-party bindings EasySet uses: AndroidSwipeLayout, AndroidViewAnimations (YoYo),
// and the floating action button (com.refractored.fab).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidSwipeLayout
{
    // The last child is the surface; the children before it are the bottom views shown when the layout is opened.
    public class SwipeLayout : FrameLayout
    {
        ShowMode _showMode = ShowMode.PullOut;
        bool _open;

        public SwipeLayout(Context context) : base(context) { }
        public SwipeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public enum ShowMode
        {
            LayDown,
            PullOut
        }

        public enum Status
        {
            Middle,
            Open,
            Close
        }

        public View SurfaceView => ChildCount == 0 ? null : GetChildAt(ChildCount - 1);
        public event EventHandler<OpenEventArgs> Opened;
        internal event Action<SwipeLayout> Closed;
        public void SetShowMode(ShowMode mode) => _showMode = mode;
        public ShowMode GetShowMode() => _showMode;
        /// <summary>
        /// Only Open or Close can come back from this stub, which has no dragging; the library also
        /// reports Middle while the surface is partly moved.
        /// </summary>
        public Status GetOpenStatus() => _open ? Status.Open : Status.Close;

        public void Open()
        {
            if (!_open)
            {
                _open = true;
                Opened?.Invoke(this, new OpenEventArgs(this));
            }
        }

        /// <summary>
        /// The smooth argument is ignored here and the layout flips to closed at once, unlike the
        /// library, where close(true) animates the surface back.
        /// </summary>
        public void Close(bool smooth)
        {
            if (_open)
            {
                _open = false;
                Closed?.Invoke(this);
            }
        }

        public class OpenEventArgs : EventArgs
        {
            public OpenEventArgs(SwipeLayout layout)
            {
                Layout = layout;
            }

            public SwipeLayout Layout { get; }
        }
    }
}

namespace AndroidSwipeLayout.Adapters
{
    using AndroidSwipeLayout.Implements;

    public abstract class RecyclerSwipeAdapter : RecyclerView.Adapter
    {
        protected RecyclerSwipeAdapter()
        {
            MItemManager = new SwipeItemRecyclerMangerImpl(this);
        }

        public SwipeItemRecyclerMangerImpl MItemManager { get; }
        public abstract int GetSwipeLayoutResourceId(int p0);
    }
}

namespace AndroidSwipeLayout.Implements
{
    using AndroidSwipeLayout.Adapters;

    // Remembers which row is open (one at a time) across rebinding, as the library's single-open mode does.
    public class SwipeItemRecyclerMangerImpl : Java.Lang.Object
    {
        readonly RecyclerSwipeAdapter _adapter;
        readonly Dictionary<SwipeLayout, int> _positions = new Dictionary<SwipeLayout, int>();
        readonly HashSet<SwipeLayout> _shown = new HashSet<SwipeLayout>();
        int _openPosition = -1;

        public SwipeItemRecyclerMangerImpl(RecyclerSwipeAdapter adapter)
        {
            _adapter = adapter;
        }

        public void BindView(View target, int position)
        {
            var layout = target.FindViewById<SwipeLayout>(_adapter.GetSwipeLayoutResourceId(position))
                ?? throw new InvalidOperationException("can not find SwipeLayout in target view");
            if (!_positions.ContainsKey(layout))
            {
                layout.Opened += (sender, e) => OnOpened(e.Layout);
                layout.Closed += OnClosed;
            }
            _positions[layout] = position;
            _shown.Add(layout);
            if (position == _openPosition)
            {
                layout.Open();
            }
            else
            {
                layout.Close(false);
            }
        }

        public bool IsOpen(int position) => position == _openPosition;

        public void CloseAllItems()
        {
            _openPosition = -1;
            foreach (var layout in _shown.ToArray())
            {
                layout.Close(false);
            }
        }

        public void RemoveShownLayouts(SwipeLayout layout) => _shown.Remove(layout);

        void OnOpened(SwipeLayout layout)
        {
            _openPosition = _positions[layout];
            foreach (var other in _shown.Where(l => l != layout).ToArray())
            {
                other.Close(false);
            }
        }

        void OnClosed(SwipeLayout layout)
        {
            if (_positions.TryGetValue(layout, out var position) && position == _openPosition)
            {
                _openPosition = -1;
            }
        }
    }
}

namespace AndroidViewAnimations
{
    public enum Techniques
    {
        Tada
    }

    public class YoYo : Java.Lang.Object
    {
        public static AnimationComposer With(Techniques technique) => new AnimationComposer();

        // A text screen has no frames to animate: the composer takes its settings and plays on the view at once.
        public sealed class AnimationComposer : Java.Lang.Object
        {
            internal AnimationComposer() { }
            public AnimationComposer Duration(long duration) => this;
            public AnimationComposer Delay(long delay) => this;

            /// <summary>
            /// This stub ignores Duration, Delay and the technique, and PlayOn leaves the view as
            /// it is beyond the null check; the library runs the technique's animation on the
            /// target.
            /// </summary>
            public void PlayOn(View target)
            {
                if (target == null)
                {
                    throw new ArgumentNullException(nameof(target));
                }
            }
        }
    }
}

namespace com.refractored.fab
{
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
