/*
 * Converts a one- or two-letter uppercase spreadsheet column name into a zero-based index.
 */
using System.Linq;

namespace TelveVik
{
    class StringUtil
    {
        public static int toIndex(string column)
        {
            if (column.Length == 1)
            {
                return column.ElementAt(0) - 'A';
            }
            else if (column.Length == 2)
            {
                // "AA" gives 1 * 26 + 0 = 26, "BA" gives 52, and "ZZ" gives 701. Names longer than
                // two letters, and the empty name, return -1.
                return ((column.ElementAt(0) - 'A' + 1) * 26) + (column.ElementAt(1) - 'A');
            }

            return -1;
        }
    }
}
