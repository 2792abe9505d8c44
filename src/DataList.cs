/*
 * Base class for tabular source data: Items holds rows as lists of cell strings, and subclasses
 * fill them in Initialize. The helpers read one cell of a row, either by zero-based index or by a
 * spreadsheet column letter that StringUtil.toIndex converts.
 */
using System.Collections.Generic;
using System.Linq;

namespace SchemaGen
{
    abstract class DataList
    {
        public abstract void Initialize();

        public List<List<string>> Items { get; set; }
        /// <summary>
        /// An empty cell reads as 0, and any other text goes through int.Parse, which throws on
        /// non-numeric text. A column "C" reads the cell at index 2.
        /// </summary>
        protected int GetInt(List<string> lines, string p)
        {
            string ret = lines.ElementAt(TelveVik.StringUtil.toIndex(p));
            if (ret == "")
            {
                return 0;
            }

            return int.Parse(ret);
        }

        protected string Get(List<string> lines, string p)
        {
            return lines.ElementAt(TelveVik.StringUtil.toIndex(p));
        }

        protected int GetInt(List<string> lines, int index)
        {
            string ret = lines.ElementAt(index);
            if (ret == "")
            {
                return 0;
            }

            return int.Parse(ret);
        }

        protected string Get(List<string> lines, int index)
        {
            return lines.ElementAt(index);
        }

        /// <summary>
        /// Only the exact text "1" gives true; an empty cell and any other value give false.
        /// </summary>
        protected bool GetBool(List<string> lines, int index)
        {
            string value = Get(lines, index);
            if (value == "")
            {
                return false;
            }

            if(value == "1")
            {
                return true;
            }

            return false;
        }
    }
}
