// The phone's part for running EasySet here: starts the app's [Application] class and launcher activity on the Android
// stand-in, prints the screen as text (views with their ids and texts, list rows, tabs, menu, dialogs, toasts, sent SMS)
// and carries out one command a line: tap, hold, type, set (a time or date picker, a number wheel, a slider), contact (adds
// one to the phone's address book), tab, menu, back, up.
using System.Reflection;
using System.Text;
using Android.App;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace EasySetPhone
{
    public class Phone : IDisposable
    {
        public static readonly Assembly App = typeof(EasySetDroid.EasySetApp).Assembly;
        static readonly Dictionary<int, string> IdNames = typeof(EasySetDroid.Resource.Id).GetFields()
            .Concat(typeof(Android.Resource.Id).GetFields())
            .GroupBy(f => (int)f.GetRawConstantValue()).ToDictionary(g => g.Key, g => g.First().Name);
        int _toastsSeen;
        int _smsSeen;

        public Phone(string dataDir)
        {
            AndroidHost.Start(App, dataDir);
            Settle();
        }

        public void Dispose()
        {
            AndroidHost.Stop();
        }

        // Waits until the app is idle and no progress dialog is shown (work the app starts on the thread pool is not
        // seen by the stand-in; it always shows a progress dialog meanwhile).
        public void Settle(int seconds = 20)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            do
            {
                AndroidHost.WaitIdle(TimeSpan.FromSeconds(seconds));
                if (!AndroidHost.Invoke(() => AndroidHost.ShownDialogs.OfType<ProgressDialog>().Any(d => d.IsShowing)))
                    return;
                Thread.Sleep(50);
            }
            while (DateTime.UtcNow < end);
        }

        public string Run(string line)
        {
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return null;
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            string error = AndroidHost.Invoke(() => Do(parts[0].ToLowerInvariant(), arg));
            Settle();
            return error;
        }

        string Do(string command, string arg)
        {
            switch (command)
            {
                case "tap":
                    var view = Find(arg, v => v is TextView || v.Clickable || v.Id != View.NoId);
                    return view == null ? "nothing to tap: " + arg : Tap(view);
                case "type":
                    var split = Words(arg);
                    var field = (split[0] == "*" ? Visible(Root()).OfType<EditText>().FirstOrDefault() : Find(split[0], v => v is EditText)) as EditText;
                    if (field == null)
                        return "no field: " + split[0];
                    field.Text = split.Length > 1 ? split[1] : "";
                    return null;
                case "set":
                    var pick = arg.Split(' ', 2);
                    var kind = pick[0].Split('@');
                    var nthPicker = kind.Length > 1 ? int.Parse(kind[1]) : 1;
                    var pickerType = kind[0] switch { "time" => typeof(TimePicker), "date" => typeof(DatePicker), "number" => typeof(NumberPicker), "slider" => typeof(SeekBar), _ => null };
                    var picker = pickerType == null ? null : Visible(Root()).Where(pickerType.IsInstanceOfType).Skip(nthPicker - 1).FirstOrDefault();
                    if (picker == null || pick.Length < 2)
                        return "no picker: " + pick[0];
                    switch (picker)
                    {
                        case TimePicker time:
                            var value = TimeSpan.Parse(pick[1]);
                            time.Hour = value.Hours;
                            time.Minute = value.Minutes;
                            return null;
                        case DatePicker date:
                            var day = DateTime.Parse(pick[1], System.Globalization.CultureInfo.InvariantCulture);
                            date.UpdateDate(day.Year, day.Month - 1, day.Day);
                            return null;
                        case NumberPicker wheel:
                            return AndroidHost.TurnWheel(wheel, pick[1]) ? null : "the wheel has no entry " + pick[1];
                        default:
                            var slider = (SeekBar)picker;
                            return int.TryParse(pick[1], out var progress) && AndroidHost.Drag(slider, progress) ? null : "the slider goes from 0 to " + slider.Max;
                    }
                case "contact":
                    var entry = Words(arg);
                    if (entry.Length < 2 || entry[1] == "")
                        return "contact <name|\"name\"> <number>";
                    AndroidHost.AddContact(entry[0], entry[1]);
                    return null;
                case "hold":
                    for (var v = Find(arg, x => x is TextView || x.Id != View.NoId); v != null; v = v.Parent as View)
                    {
                        if (v.PerformLongClick())
                            return null;
                    }
                    return "nothing to hold: " + arg;
                case "tab":
                    var tabs = Visible(Root()).OfType<TabLayout>().FirstOrDefault();
                    var tab = tabs == null ? null : Enumerable.Range(0, tabs.TabCount).Select(tabs.GetTabAt)
                        .FirstOrDefault(t => Matches(t.Text, arg));
                    if (tab == null)
                        return "no tab: " + arg;
                    tab.Select();
                    return null;
                case "menu":
                    var activity = AndroidHost.TopActivity;
                    var menu = AndroidHost.OptionsMenu(activity);
                    var item = menu == null ? null : Enumerable.Range(0, menu.Size()).Select(menu.GetItem)
                        .FirstOrDefault(i => Matches(i.TitleFormatted?.ToString(), arg) || Matches(IdName(i.ItemId), arg));
                    if (item == null)
                        return "no menu item: " + arg;
                    activity.OnOptionsItemSelected(item);
                    return null;
                case "back":
                    AndroidHost.Back();
                    return null;
                case "up":
                    return AndroidHost.Up() ? null : "no up";
                default:
                    return "commands: tap <id|text>, hold <id|text>, set <time|date|number|slider>[@n] <HH:mm|yyyy-MM-dd|entry|value>, contact <name|\"name\"> <number>, type <id|hint|\"hint\"|*> <text>, tab <title>, menu <title>, back, up, quit";
            }
        }

        // The first word (or words in quotes) and the rest.
        static string[] Words(string arg)
        {
            return arg.StartsWith("\"") && arg.IndexOf('"', 1) > 0
                ? new[] { arg.Substring(1, arg.IndexOf('"', 1) - 1), arg.Substring(arg.IndexOf('"', 1) + 1).TrimStart() }
                : arg.Split(' ', 2);
        }

        static bool Matches(string text, string wanted)
        {
            return !string.IsNullOrEmpty(text) && string.Equals(text.Trim(), wanted, StringComparison.OrdinalIgnoreCase);
        }

        static string IdName(int id)
        {
            return IdNames.TryGetValue(id, out var name) ? name : null;
        }

        static View Root()
        {
            var dialog = AndroidHost.ShownDialogs.LastOrDefault(d => d.IsShowing);
            return dialog != null ? dialog.Window.DecorView : AndroidHost.TopActivity?.Window.DecorView;
        }

        // The visible views of a tree, in screen order; a view pager shows its current page only.
        static IEnumerable<View> Visible(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
                yield break;
            yield return view;
            if (view is ViewPager pager)
            {
                foreach (var v in Visible(AndroidHost.CurrentPage(pager)))
                    yield return v;
            }
            else if (view is ViewGroup group)
            {
                for (int i = 0; i < group.ChildCount; i++)
                    foreach (var v in Visible(group.GetChildAt(i)))
                        yield return v;
            }
        }

        // A field's hint, or the hint of the text input layout around it.
        static string TextOf(View view)
        {
            return view is EditText edit ? edit.Hint ?? (edit.Parent as TextInputLayout)?.Hint : (view as TextView)?.Text;
        }

        static string NameOf(View view)
        {
            return IdName(view.Id) ?? (view is EditText && view.Parent is TextInputLayout layout ? IdName(layout.Id) : null);
        }

        // A view by its id name, or by its text (a field by its hint); "name@n" picks the n-th of several.
        public static View Find(string wanted, Func<View, bool> accept)
        {
            var at = wanted.LastIndexOf('@');
            var nth = at > 0 && int.TryParse(wanted.Substring(at + 1), out var n) ? n : 1;
            if (at > 0 && nth != 1 || wanted.EndsWith("@1"))
                wanted = wanted.Substring(0, at);
            return Visible(Root()).Where(accept).Where(v => Matches(NameOf(v), wanted) || Matches(TextOf(v), wanted)
                || v is EditText e && Matches(e.Text, wanted)).Skip(nth - 1).FirstOrDefault();
        }

        // A tap reaches the view or the nearest parent that handles it, or the list row it is in.
        static string Tap(View view)
        {
            for (var v = view; v != null; v = v.Parent as View)
            {
                // Here a view whose direct parent is a list gets the list's item click even when
                // that view has its own click listener. On Android, a clickable row takes the tap
                // itself, and the list's item click does not run.
                if (v.Parent is AdapterView list)
                {
                    var position = IndexIn(list, v);
                    list.PerformItemClick(v, position, position);
                    return null;
                }
                if (v.PerformClick())
                    return null;
            }
            return "nothing happens";
        }

        static int IndexIn(ViewGroup group, View child)
        {
            for (int i = 0; i < group.ChildCount; i++)
                if (group.GetChildAt(i) == child)
                    return i;
            return -1;
        }

        public string Screen()
        {
            return AndroidHost.Invoke(() =>
            {
                var sb = new StringBuilder();
                var activity = AndroidHost.TopActivity;
                if (activity == null)
                    return "(the app is closed)\n";
                var toolbar = Visible(activity.Window.DecorView).OfType<Toolbar>().FirstOrDefault();
                sb.AppendLine("== " + (toolbar?.Title ?? activity.Title) + " ==");
                var menu = AndroidHost.OptionsMenu(activity);
                if (menu != null && menu.Size() > 0)
                    sb.AppendLine("menu: " + string.Join(" | ", Enumerable.Range(0, menu.Size()).Select(i => menu.GetItem(i).TitleFormatted?.ToString())));
                Render(activity.Window.DecorView, sb, "");
                foreach (var dialog in AndroidHost.ShownDialogs.Where(d => d.IsShowing))
                {
                    sb.AppendLine("-- dialog --");
                    Render(dialog.Window.DecorView, sb, "  ");
                }
                foreach (var toast in AndroidHost.Toasts.Skip(_toastsSeen))
                    sb.AppendLine("toast: " + toast);
                _toastsSeen = AndroidHost.Toasts.Count;
                foreach (var sms in AndroidHost.SentSms.Skip(_smsSeen))
                    sb.AppendLine("sms to " + sms.Destination + ": " + sms.Text);
                _smsSeen = AndroidHost.SentSms.Count;
                foreach (var error in AndroidHost.Errors)
                    sb.AppendLine("error: " + error.GetType().Name + ": " + error.Message + " " + error.StackTrace?.Split('\n')[0].Trim());
                return sb.ToString();
            });
        }

        static void Render(View view, StringBuilder sb, string indent)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
                return;
            var id = IdName(view.Id);
            var tag = id == null ? "" : "#" + id + " ";
            switch (view)
            {
                case TabLayout tabs:
                    sb.AppendLine(indent + tag + "tabs: " + string.Join(" | ", Enumerable.Range(0, tabs.TabCount)
                        .Select(i => i == tabs.SelectedTabPosition ? "[" + tabs.GetTabAt(i).Text + "]" : tabs.GetTabAt(i).Text)));
                    return;
                case ViewPager pager:
                    Render(AndroidHost.CurrentPage(pager), sb, indent);
                    return;
                case AdapterView list:
                case RecyclerView _:
                    var rows = (ViewGroup)view;
                    sb.AppendLine(indent + tag + "list:");
                    for (int i = 0; i < rows.ChildCount; i++)
                        sb.AppendLine(indent + "  " + (i + 1) + ". " + Line(rows.GetChildAt(i)));
                    return;
                case EditText edit:
                    sb.AppendLine(indent + tag + "<" + TextOf(edit) + "> " + edit.Text);
                    return;
                case CompoundButton check:
                    sb.AppendLine(indent + tag + (check.Checked ? "[x] " : "[ ] ") + check.Text);
                    return;
                case Button button:
                    sb.AppendLine(indent + tag + "(" + button.Text + ")");
                    return;
                case TextView text:
                    if (!string.IsNullOrEmpty(text.Text))
                        sb.AppendLine(indent + tag + text.Text);
                    return;
                case TimePicker time:
                    sb.AppendLine(indent + tag + "(time " + time.Hour.ToString("00") + ":" + time.Minute.ToString("00") + ")");
                    return;
                case DatePicker date:
                    sb.AppendLine(indent + tag + "(date " + date.DateTime.ToString("yyyy-MM-dd") + ")");
                    return;
                case ImageView _:
                    if (id != null)
                        sb.AppendLine(indent + tag + "(" + id + ")");
                    return;
                case ViewGroup group:
                    if (group.Clickable && !(group.Parent is AdapterView))
                    {
                        sb.AppendLine(indent + tag + "> " + Line(group));
                        return;
                    }
                    for (int i = 0; i < group.ChildCount; i++)
                        Render(group.GetChildAt(i), sb, indent);
                    return;
            }
        }

        // A row's texts on one line.
        static string Line(View row)
        {
            return string.Join(" | ", Visible(row).Select(v => v is CompoundButton c ? (c.Checked ? "[x] " : "[ ] ") + c.Text : v is CheckedTextView t ? (t.Checked ? "[x] " : "[ ] ") + t.Text : TextOf(v) is string s && v is EditText e ? "<" + s + "> " + e.Text : TextOf(v))
                .Where(t => !string.IsNullOrWhiteSpace(t)));
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            var dataDir = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "easyset-phone");
            Directory.CreateDirectory(dataDir);
            using (var phone = new Phone(dataDir))
            {
                Console.Write(phone.Screen());
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    Console.WriteLine("> " + line);
                    var error = phone.Run(line);
                    if (error != null)
                        Console.WriteLine("! " + error);
                    Console.Write(phone.Screen());
                }
            }
        }
    }
}
