// Stand-in for the platform's price text functions: a price is turned into whole pieces of its
// basecode's unit, then the pieces into text. Basecodes 107-115 show 0-8 decimals (109 'm' shows
// two); basecodes 2-64 show a fraction of that denominator as whole'numerator.
using System;

namespace QuadaRo.Domain.OX.Managed
{
    unsafe internal partial class MixModeModelAll
    {
        private static int PiecesPerUnit(char basecode, out int decimals)
        {
            decimals = basecode >= 107 && basecode <= 115 ? basecode - 107 : 2;
            if (basecode >= 2 && basecode <= 64)
                return basecode;
            return (int)Math.Pow(10, decimals);
        }

        internal static int Decimal2Pieces(double dVal, char basecode)
        {
            int decimals;
            return (int)Math.Round(dVal * PiecesPerUnit(basecode, out decimals), MidpointRounding.AwayFromZero);
        }

        internal static void Pieces2String(char basecode, int pieces, char* buffer, int flags, int width)
        {
            int decimals;
            int unit = PiecesPerUnit(basecode, out decimals);
            string text;
            if (basecode >= 2 && basecode <= 64)
                text = (pieces < 0 ? "-" : "") + Math.Abs(pieces / unit) + "'" + Math.Abs(pieces % unit);
            else
                text = ((decimal)pieces / unit).ToString("F" + decimals, System.Globalization.CultureInfo.InvariantCulture);
            for (int i = 0; i < text.Length; i++)
                buffer[i] = text[i];
        }
    }
}
