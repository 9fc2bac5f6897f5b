using System;
using System.Collections;

namespace M1KPTProgrammer
{
    /// <summary>
    /// Orders strings so runs of digits compare by numeric value, e.g. "item2" before "item10";
    /// other runs compare as text.
    /// </summary>
    public class AlphanumComparatorFast : IComparer
    {
        public int Compare(object x, object y)
        {
            string s1 = x as string;
            if (s1 == null)
            {
                // Non-string arguments compare as equal, so they keep no defined order.
                return 0;
            }

            string s2 = y as string;
            if (s2 == null)
            {
                return 0;
            }

            int len1 = s1.Length;
            int len2 = s2.Length;
            int marker1 = 0;
            int marker2 = 0;

            // Walk through two the strings with two markers.
            while (marker1 < len1 && marker2 < len2)
            {
                char ch1 = s1[marker1];
                char ch2 = s2[marker2];

                // Some buffers we can build up characters in for each chunk.
                char[] space1 = new char[len1];
                int loc1 = 0;
                char[] space2 = new char[len2];
                int loc2 = 0;

                // Walk through all following characters that are digits or
                // characters in BOTH strings starting at the appropriate marker.
                // Collect char arrays.
                do
                {
                    // A chunk ends where a character's digit status differs from the chunk's first
                    // character, so "ab12c" splits into "ab", "12" and "c".
                    space1[loc1++] = ch1;
                    marker1++;

                    if (marker1 < len1)
                    {
                        ch1 = s1[marker1];
                    }
                    else
                    {
                        break;
                    }
                }
                while (Char.IsDigit(ch1) == Char.IsDigit(space1[0]));

                do
                {
                    space2[loc2++] = ch2;
                    marker2++;

                    if (marker2 < len2)
                    {
                        ch2 = s2[marker2];
                    }
                    else
                    {
                        break;
                    }
                }
                while (Char.IsDigit(ch2) == Char.IsDigit(space2[0]));

                // If we have collected numbers, compare them numerically.
                // Otherwise, if we have strings, compare them alphabetically.
                string str1 = new string(space1);
                string str2 = new string(space2);

                int result;

                if (Char.IsDigit(space1[0]) && Char.IsDigit(space2[0]))
                {
                    // compare by the count of digits, then digit by digit, so that a run of any length fits
                    string thisNumericChunk = str1.TrimEnd('\0').TrimStart('0');
                    // The buffers are the full string length, so their unused tail is '\0';
                    // trimming that and the leading zeros turns both "007" and "7" into "7".
                    string thatNumericChunk = str2.TrimEnd('\0').TrimStart('0');
                    result = thisNumericChunk.Length.CompareTo(thatNumericChunk.Length);
                    // E.g. "9" against "10": the lengths 1 and 2 decide it, with no parse that a
                    // long run could overflow.
                    if (result == 0)
                        result = string.CompareOrdinal(thisNumericChunk, thatNumericChunk);
                }
                else
                {
                    // Text chunks use the culture-aware CompareTo, not ordinal.
                    result = str1.CompareTo(str2);
                }

                if (result != 0)
                {
                    return result;
                }
            }

            // All chunks matched until one string ran out, so the shorter one sorts first; "a1"
            // against "a1b" gives 2 - 3 = -1.
            return len1 - len2;
        }
    }
}
