/*
 * Wraps one TableInfo and derives the names, type strings and joined column lists that the code
 * generators paste into C++ and C# output. The constructor splits the columns once into key and
 * non-key lists, keeping column order. The per-group counts and index accessors read those two
 * lists, while the All, Key and WithoutKey list builders filter the full column sequence on each
 * call. MapKey and DicKey turn the key types into a single type or a tuple type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SchemaGen
{
    class TableHelper
    {
        /// <summary>
        /// Selects columns for the list builders: All keeps every column, Key only primary-key
        /// columns and WithoutKey the rest; the values are 1, 2 and 3.
        /// </summary>
        public enum ListType
        {
            All = 1,
            Key,
            WithoutKey
        }

        /// <summary>
        /// Both lists keep the table's column order, which the generated binder slots rely on;
        /// columns added to the TableInfo after construction are not in them.
        /// </summary>
        public TableHelper(TableInfo info)
        {
            tableInfo = info;

            foreach (var columnInfo in tableInfo.GetColumnInfos())
            {
                if (columnInfo.IsPrimaryKey)
                {
                    keyColumnInfos.Add(columnInfo);
                }
                else
                {
                    columnNoKeyInfos.Add(columnInfo);
                }
            }
        }

        private TableInfo tableInfo;

        private string tablePrefix = "";
        private List<ColumnInfo> keyColumnInfos = new List<ColumnInfo>();
        private List<ColumnInfo> columnNoKeyInfos = new List<ColumnInfo>();

        public string TablePrefix
        {
            get { return tablePrefix; }
            set { tablePrefix = value; }
        }
        public string TableName
        {
            get
            {
                return tableInfo.TableName; ;
            }
        }

        /// <summary>
        /// Unlike ClassName, each part is fully lowered before its first letter is raised:
        /// "ITEM_shop" gives ItemShopTable, while ClassName gives ITEMShop.
        /// </summary>
        public string ClassTableName
        {
            get
            {
                string className = "";
                string[] elements = tableInfo.TableName.Split('_');
                foreach (var s in elements)
                {
                    // With the default empty TablePrefix, empty parts from doubled underscores are
                    // skipped here, so ToFirstUpperCaseName never gets an empty string;
                    // "item__shop" gives ItemShopTable.
                    if (s == TablePrefix) continue;
                    className += ToFirstUpperCaseName(s);
                }
                className += "Table";

                return className;
            }
        }

        /// <summary>
        /// Like ClassTableName without "Table", but the rest of each part keeps its case:
        /// "item_shop" gives "ItemShop".
        /// </summary>
        public string ClassName
        {
            get
            {
                string className = "";
                string[] elements = tableInfo.TableName.Split('_');
                foreach (var s in elements)
                {
                    if (s == TablePrefix) continue;
                    className += UpperFirstChar(s);
                }
                return className;
            }
        }

        public String UpperFirstChar(String input)
        {
            // A null or empty part returns null, which the concatenation in ClassName accepts.
            if (string.IsNullOrEmpty(input))
            {
                return null;
            }

            // Only the first character changes: "shopItem" gives "ShopItem".
            return input[0].ToString().ToUpper() + input.Substring(1);
        }


        /// <summary>
        /// Same mapping as DataType.
        /// </summary>
        public string SecureDataType(ColumnInfo info)
        {
            if (info.DataType.ToLower() == "integer")
            {
                return "int";
            }
            else if (info.DataType.ToLower() == "tinyint")
            {
                return "uint";
            }
            else if (info.DataType.ToLower() == "varchar")
            {
                return "string";
            }
            else if (info.DataType.ToLower() == "nvarchar")
            {
                return "string";
            }
            else if (info.DataType.ToLower() == "datetime")
            {
                return "string";
            }
            else if (info.DataType.ToLower() == "bigint")
            {
                return "ulong";
            }
            else if (info.DataType.ToLower() == "smallint")
            {
                return "short";
            }
            else if (info.DataType.ToLower() == "char")
            {
                return "string";
            }
            else if (info.DataType.ToLower() == "float")
            {
                return "float";
            }
            else if (info.DataType.ToLower() == "bit")
            {
                return "byte";
            }
            return "";
        }

        /// <summary>
        /// Maps the source type, case-insensitively, to a C# type name, for example tinyint to uint
        /// and bigint to ulong; datetime becomes string, and an unknown type gives an empty string,
        /// which then appears as is in KeyParams, MapKey and DicKey.
        /// </summary>
        public string DataType(ColumnInfo info)
        {
            if (info.DataType.ToLower() == "integer")
            {
                return "int";
            }
            else if (info.DataType.ToLower() == "tinyint")
            {
                return "uint";
            }
            else if (info.DataType.ToLower() == "varchar")
            {
                return "string";
            }
            else if (info.DataType.ToLower() == "nvarchar")
            {
                return "string";
            }
            else if (info.DataType.ToLower() == "datetime")
            {
                return "string";
            }
            else if (info.DataType.ToLower() == "bigint")
            {
                return "ulong";
            }
            else if (info.DataType.ToLower() == "smallint")
            {
                return "short";
            }
            else if (info.DataType.ToLower() == "char")
            {
                return "string";
            }
            else if (info.DataType.ToLower() == "float")
            {
                return "float";
            }
            else if (info.DataType.ToLower() == "bit")
            {
                return "byte";
            }
            return "";
        }

        /// <summary>
        /// Unlike DataType, each type carries "public "; a lengthless char gives "public
        /// char".
        /// </summary>
        public string CSharpDataType(ColumnInfo info)
        {
            if (info.DataType.ToLower() == "integer")
            {
                return "public int";
            }
            else if (info.DataType.ToLower() == "tinyint")
            {
                return "public uint";
            }
            else if (info.DataType.ToLower() == "varchar")
            {
                return "public string";
            }
            else if (info.DataType.ToLower() == "nvarchar")
            {
                return "public string";
            }
            else if (info.DataType.ToLower() == "datetime")
            {
                return "public string";
            }
            else if (info.DataType.ToLower() == "bigint")
            {
                // bigint maps to long here, where DataType gives ulong.
                return "public long";
            }
            else if (info.DataType.ToLower() == "smallint")
            {
                return "public short";
            }
            else if (info.DataType.ToLower() == "char")
            {
                if (info.DataTypeLength == 0)
                {
                    return "public char";
                }
                else
                {
                    return "public string";
                }
            }
            else if (info.DataType.ToLower() == "float")
            {
                return "public float";
            }
            else if (info.DataType.ToLower() == "bit")
            {
                return "public byte";
            }
            return "";
        }

        /// <summary>
        /// Gives one placeholder per column in column order; for columns id, name and updated of
        /// type datetime the result is "?, ?, getdate()".
        /// </summary>
        public string BindParamList
        {
            get
            {
                string ret = "";
                bool first = true;
                foreach (var info in tableInfo.GetColumnInfos())
                {
                    if (first == true)
                    {
                        first = false;
                    }
                    else
                    {
                        ret += ", ";
                    }

                    // Case-insensitive, like the type mappings above, so "DateTime" also gets
                    // getdate().
                    if (info.DataType.ToLower() == "datetime")
                    {
                        ret += "getdate()";
                    }
                    else
                    {
                        ret += "?";
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// ColumnName, DataType and DomainName index over all columns in table order, enumerating
        /// again on each call; an index past the end makes ElementAt throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public string ColumnName(int index)
        {
            return tableInfo.GetColumnInfos().ElementAt(index).ColumnName;
        }

        /// <summary>
        /// Returns the raw source type string, unlike the DataType(ColumnInfo) overload, which maps
        /// it.
        /// </summary>
        public string DataType(int index)
        {
            return tableInfo.GetColumnInfos().ElementAt(index).DataType;
        }

        public string DomainName(int index)
        {
            string DomainName = tableInfo.GetColumnInfos().ElementAt(index).Domain;
            // A leading underscore is dropped only for the listed names: "_Exp" gives domain_Exp,
            // while "_Other" would give domain__Other; "Datetime" and "_Datetime" both give
            // domain_Datetime.
            if (DomainName == "_Exp")
            {
                return "domain_Exp";
            }
            else if (DomainName == "_Float")
            {
                return "domain_Float";
            }
            else if (DomainName == "_Percent")
            {
                return "domain_Percent";
            }
            else if (DomainName == "_Ratio")
            {
                return "domain_Ratio";
            }
            else if (DomainName == "Datetime" || DomainName == "_Datetime")
            {
                return "domain_Datetime";
            }
            return "domain_" + DomainName;
        }

        /// <summary>
        /// Counts all columns, so for the columns present at construction it equals KeyColumnCount
        /// plus ColumnNoKeyCount.
        /// </summary>
        public int ColumnCount
        {
            get
            {
                return tableInfo.GetColumnInfos().Count();
            }
        }

        /// <summary>
        /// Keeps column order and joins with ", "; for Key, with keys id and code of domains Id and
        /// Code, it gives "domain_Id, domain_Code".
        /// </summary>
        public string DomainNameList(ListType listType)
        {
            string ret = "";
            bool first = true;
            foreach (var info in tableInfo.GetColumnInfos())
            {
                if (listType == ListType.Key && info.IsPrimaryKey == false)
                {
                    continue;
                }
                if (listType == ListType.WithoutKey && info.IsPrimaryKey == true)
                {
                    continue;
                    
                }

                if (first == true)
                {
                    first = false;
                }
                else
                {
                    ret += ", ";
                }
                // Unlike DomainName(int), the stored domain is prefixed as it is, so a "_Exp"
                // domain is written here as domain__Exp.
                ret += string.Format("domain_{0}", info.Domain);
            }
            return ret;
        }

        /// <summary>
        /// append follows each name; with use_name false only append is emitted per column, giving
        /// a list of placeholders. Items are joined with separator.
        /// </summary>
        public string ColumnNameList(string append, ListType type, bool use_name, string separator = ", ")
        {
            string ret = "";
            bool first = true;
            foreach (var info in tableInfo.GetColumnInfos())
            {
                if (type == ListType.Key && info.IsPrimaryKey == false)
                {
                    continue;
                }
                if (type == ListType.WithoutKey && info.IsPrimaryKey == true)
                {
                    continue;
                }

                if (first == true)
                {
                    first = false;
                }
                else
                {
                    ret += separator;
                }
                // For three columns, ColumnNameList("?", ListType.All, false) gives "?, ?, ?";
                // ColumnNameList(" = ?", ListType.WithoutKey, true) with non-key name and price
                // gives "name = ?, price = ?".
                var name = info.ColumnName;
                if (use_name == false)
                {
                    name = "";
                }
                ret += string.Format("{0}{1}", name, append);
            }
            return ret;
        }
        /// <summary>
        /// Walks the key list built in the constructor and always joins with ", "; keys id and code
        /// with append " = ?" give "id = ?, code = ?".
        /// </summary>
        public string KeyColumnNameList(string append)
        {
            string ret = "";
            bool first = true;
            foreach (var info in keyColumnInfos)
            {

                if (first == true)
                {
                    first = false;
                }
                else
                {
                    ret += ", ";
                }
                ret += string.Format("{0}{1}", info.ColumnName, append);
            }
            return ret;
        }

        /// <summary>
        /// Each key becomes "type name" through the C# mapping of DataType(ColumnInfo): keys id
        /// integer and code varchar give "int id, string code", and no keys give an empty string.
        /// </summary>
        public string KeyParams
        {
            get
            {
                string ret = "";
                bool first = true;
                foreach (var info in GetKeyColumnInfos())
                {
                    string data_type = DataType(info);

                    if (first == true)
                    {
                        first = false;
                    }
                    else
                    {
                        ret += ", ";
                    }
                    ret += string.Format("{0} {1}", data_type, info.ColumnName);
                }
                return ret;
            }
        }

        /// <summary>
        /// Lowers the whole part before raising its first letter; an empty string has no chars[0]
        /// and throws IndexOutOfRangeException.
        /// </summary>
        public string ToFirstUpperCaseName(string s)
        {
            char[] chars = s.ToLower().ToCharArray();
            chars[0] = Char.ToUpper(chars[0]);
            return new string(chars);
        }

        /// <summary>
        /// Returns the helper's own list, not a copy, so a caller that changes it changes what
        /// KeyParams, MapKey and the key counts see.
        /// </summary>
        public List<ColumnInfo> GetKeyColumnInfos()
        {
            return keyColumnInfos;
        }


        /// <summary>
        /// One key gives its type alone, such as int, and two keys of types int and string give
        /// std::tuple&lt;int,string&gt;; a table with no key column makes GetListWithComma throw.
        /// </summary>
        public string MapKey
        {
            get
            {
                List<string> main = new List<string>();
                foreach (var info in keyColumnInfos)
                {
                    main.Add(DataType(info));
                }
                string ret = GetListWithComma(main);
                if (keyColumnInfos.Count == 1)
                {
                    return ret;
                }
                ret = "std::tuple<";
                ret += GetListWithComma(main);
                ret += ">";
                return ret;
            }
        }

        /// <summary>
        /// Same as MapKey but with the C# Tuple, such as Tuple&lt;int,string&gt; for two keys.
        /// </summary>
        public string DicKey
        {
            get
            {
                List<string> main = new List<string>();
                foreach (var info in keyColumnInfos)
                {
                    main.Add(DataType(info));
                }
                string ret = GetListWithComma(main);
                if (keyColumnInfos.Count == 1)
                {
                    return ret;
                }
                ret = "Tuple<";
                ret += GetListWithComma(main);
                ret += ">";
                return ret;
            }
        }

        /// <summary>
        /// Joins with a bare comma and no space; an empty list makes ElementAt(0) throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private string GetListWithComma(List<string> list)
        {
            if (list.Count == 1)
            {
                return list.ElementAt(0);
            }

            string ret = list.ElementAt(0);
            for (int i = 1; i < list.Count; i++)
            {
                ret = ret + ",";
                ret = ret + list.ElementAt(i);
            }
            return ret;
        }

        /// <summary>
        /// Gives the key column names joined by commas, each prefixed with identifier and a dot
        /// when identifier is not empty: keys id and no with "row" give "row.id,row.no".
        /// </summary>
        public string MakeTuplePrimaryKeyParams(string identifier = "")
        {
            List<string> main = new List<string>();
            List<ColumnInfo> list = GetKeyColumnInfos();
            foreach (var info in list)
            {
                if (identifier != "")
                {
                    main.Add(identifier + "." + info.ColumnName);
                }
                else
                {
                    main.Add(info.ColumnName);
                }
            }

            string result = GetListWithComma(main);
            if (list.Count == 1)
            {
                return result;
            }
            return GetListWithComma(main);
        }

        public int KeyColumnCount
        {
            get { return keyColumnInfos.Count; }
        }

        /// <summary>
        /// i counts within the key columns only, from 0 in column order; KeyColumnCount bounds it.
        /// </summary>
        internal string KeyColumnName(int i)
        {
            return keyColumnInfos.ElementAt(i).ColumnName;
        }

        public int  ColumnNoKeyCount
        {
            get 
            {
                return columnNoKeyInfos.Count;
            }
        }

        /// <summary>
        /// i counts within the non-key columns only, so index 0 is the first non-key column even
        /// when a key column comes before it.
        /// </summary>
        internal string ColumnNoKeyName(int i)
        {
            return columnNoKeyInfos.ElementAt(i).ColumnName;
        }
    }
}
