/*
 * Parses and formats numbers with the invariant culture, so results do not depend on the machine's
 * regional settings. ParseRealNumberWithComma reads a decimal comma by hand instead.
 */
using System;
using System.Globalization;

namespace MinervaLib.Utils
{
    public class Numbers
    {
        /// <summary>As it says. Supports decimal commas.</summary>
        public static double ParseUnknownFormatDouble(string text)
        {
            // Doesn't know for certain whether it's a point or a comma. Use heuristic: comma inside, no point inside.
            if (text.Contains(",") && !text.Contains("."))
                text = text.Replace(",", ".");
            // "1,5" becomes "1.5" and parses to 1.5; unparsable text makes double.Parse throw a
            // FormatException.
            return ParseDouble(text);
        }

        /// <summary>Calls invariant culture double type parse.</summary>
        public static bool TryParseDouble(string text, out double parsedNumber)
        {
            // NumberStyles.Any also accepts thousands separators, currency symbols and
            // parentheses, e.g. "1,234.5" gives 1234.5; failure returns false instead of throwing.
            return double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out parsedNumber);
        }

        /// <summary>Calls invariant culture float type parse.</summary>
        public static bool TryParseFloat(string text, out float parsedNumber)
        {
            return float.TryParse(text,  NumberStyles.Any, CultureInfo.InvariantCulture, out parsedNumber);
        }

        public static double ParseDouble(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);

        }

        public static double ParseFloat(string text)
        {
            // The value is parsed as a float and then widened, so "0.1" gives about
            // 0.100000001490116 rather than 0.1.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        public static string ToString(double number)
        {
            return number.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>As it says. Rounds up to maxNumDecimalDigits (if not zero). Adds a decimal separator only when necessary. (CultureInvariant)</summary>
        public static string ToString(double number, int numMaxDecimalDigits = 0)
        {
            double roundedNumber = number;
            if (numMaxDecimalDigits > 0)
                roundedNumber = Math.Round(roundedNumber, numMaxDecimalDigits);

            return roundedNumber.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>As it says. (CultureInvariant)</summary>
        public static string ToString(int number, int minNumDigits = 0)
        {
            if (minNumDigits <= 0)
                return number.ToString(CultureInfo.InvariantCulture);
            // "D" pads with leading zeros after any sign, e.g. 7 with 3 gives "007" and -7 gives
            // "-007".
            return number.ToString("D" + minNumDigits.ToString(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// "11,23"->11.23 or "3"->3
        /// </summary>
        public static double ParseRealNumberWithComma(string numberAsString)
        {
            if (numberAsString.Contains(","))
            {
                string[] wordPieces = numberAsString.Split(',');
                if (wordPieces.Length == 2)
                {
                    int integerPart;
                    double decimalPart;
                    // The fraction is the digits after the comma divided by 10 to the power of
                    // their count, so "11,23" gives 11 + 23/100 = 11.23 and "1,05" gives 1.05. The
                    // integer part is parsed with the current culture.
                    if (int.TryParse(wordPieces[0], out integerPart) && double.TryParse(wordPieces[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out decimalPart))
                    {
                        double fractionPart = 1.0 / Math.Pow(10, wordPieces[1].Length) * decimalPart;
                        // The sign is taken from the text because "-0,5" parses its integer part
                        // as 0, which loses the minus; "-3,5" gives -3 - 0.5 = -3.5.
                        return wordPieces[0].TrimStart().StartsWith("-") ? integerPart - fractionPart : integerPart + fractionPart;
                    }
                    // A missing integer part, as in ",5", gives 0.5.
                    if (wordPieces[0] == "" && double.TryParse(wordPieces[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out decimalPart))
                    {
                        return (1.0 / Math.Pow(10, wordPieces[1].Length) * decimalPart);
                    }
                }
            }
            else
            {
                int result;
                if (int.TryParse(numberAsString, out result))
                    return result;
            }

            // Any other input, such as "3.5" or "1,2,3", prints a warning and returns 0, so 0
            // cannot be told apart from a failure.
            Console.WriteLine("WARNING: Numbers.ParseRealNumberWithComma failed to convert real number: " + numberAsString);
            return 0;
        }
    }
}
