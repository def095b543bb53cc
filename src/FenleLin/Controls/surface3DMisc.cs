/*
 * Formats a value with invariant culture, choosing the number of decimals from a power-of-ten
 * scale: 1 gives none, 0.1 gives one, and each smaller step adds one more, up to four.
 */
using System.Globalization;

namespace FenleLin.Controls
{
    public static class surface3DMisc
    {
        public static string scalingHelper(double scale, double value)
        {
            // The comparisons are exact, so any scale whose product with 10 is not exactly one of
            // these values gets the two-decimal default.
            if (scale * 10 == 10)
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0}", value);
            else if (scale * 10 == 1)
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.0}", value);
            else if (scale * 10 == 0.1)
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.00}", value);
            else if (scale * 10 == 0.01)
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.000}", value);
            else if (scale * 10 == 0.001)
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.0000}", value);
            else
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.00}", value);
        }
    }
}
