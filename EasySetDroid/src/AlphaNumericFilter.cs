/*
 * Android input filter that drops every character except letters and digits from each edit,
 * upper-casing what is left when asked.
 */
using System.Linq;
using Android.Text;

namespace EasySetDroid
{
    /// <summary>
    /// Input filter that keeps only letters and digits, upper-cased when allCaps is set.
    /// </summary>
    public class AlphaNumericFilter : Java.Lang.Object, IInputFilter
    {
        readonly bool _allCaps;

        public AlphaNumericFilter(bool allCaps)
        {
            _allCaps = allCaps;
        }

        public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            var text = source.ToString().Substring(start, end - start);
            var kept = new string(text.Where(char.IsLetterOrDigit).ToArray());
            if (_allCaps)
            {
                kept = kept.ToUpperInvariant();
            }
            // Null tells Android to take the typed text as is; any change, whether a removal or
            // upper-casing, returns the replacement.
            return kept == text ? null : new Java.Lang.String(kept);
        }
    }
}
