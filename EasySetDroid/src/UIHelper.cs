/*
 * Converts dp to whole pixels; adding 0.5 before truncation rounds to the nearest pixel.
 */
using Android.Content;

namespace EasySetDroid
{
    public static class UIHelper
    {
        public static int GetDpUnit(this Context ctx, int dp)
        {
            return (int)(dp * ctx.Resources.DisplayMetrics.Density + 0.5f);
        }
    }
}
