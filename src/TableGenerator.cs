/*
 * Base class for generators that work on one table, giving them C++ naming and type helpers over
 * the protected tableInfo field. The name builders split the table name on underscores, drop parts
 * equal to TablePrefix and capitalise the rest. The list builders walk the table's columns in
 * order and join them with ", ". Every helper reads tableInfo, so a subclass has to set it before
 * calling any of them.
 */
using System;
using System.Linq;

namespace SchemaGen
{
    abstract class TableGenerator : Generator
    {
        public string TablePrefix { get; set; }
        protected string TableName()
        {
            return tableInfo.TableName;
        }

        /// <summary>
        /// With TablePrefix "mst" and table name "mst_ITEM_shop", the parts ITEM and shop become
        /// Item and Shop, giving ItemShopTable.
        /// </summary>
        protected string ClassTableName()
        {
            string className = "";
            string[] elements = tableInfo.TableName.Split('_');
            foreach (var s in elements)
            {
                // TablePrefix is null until it is set, and no split part is null, so then no part
                // is skipped; an empty part, as from a doubled underscore, then reaches
                // ToFirstUpperCaseName and throws.
                if (s == TablePrefix) continue;
                className += ToFirstUpperCaseName(s);
            }
            className += "Table";

            return className;
        }

        protected string ClassName()
        {
            string className = "";
            string[] elements = tableInfo.TableName.Split('_');
            foreach (var s in elements)
            {
                if (s == TablePrefix) continue;
                className += ToFirstUpperCaseName(s);
            }
            return className;
        }

        /// <summary>
        /// Maps the source type, case-insensitively, to a C++ type; char becomes a single char only
        /// when its length is 0, and a type not listed, such as bit, gives an empty string.
        /// </summary>
        protected string GetDataType(ColumnInfo info)
        {
            if(info.DataType.ToLower() == "integer")
            {
                return "int";
            }
            else if(info.DataType.ToLower() == "tinyint")
            {
                return "unsigned int";
            }
            else if (info.DataType.ToLower() == "varchar")
            {
                return "std::string";
            }
            else if (info.DataType.ToLower() == "nvarchar")
            {
                return "std::string";
            }
            else if (info.DataType.ToLower() == "bigint")
            {
                return "int64_t";
            }
            else if (info.DataType.ToLower() == "datetime")
            {
                return "std::string";
            }
            else if (info.DataType.ToLower() == "smallint")
            {
                return "short";
            }
            else if (info.DataType.ToLower() == "char")
            {
                if (info.DataTypeLength == 0) 
                {
                    return "char";
                }
                else
                {
                    return "std::string";
                }
            }
            else if (info.DataType.ToLower() == "float")
            {
                return "float";
            }
            return "";
        }

        protected string GetBindParamList()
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

                // This match is exact, so only lower-case "datetime" gets getdate() and "DateTime"
                // gets ?; for columns id integer and created datetime the result is "?,
                // getdate()".
                if (info.DataType == "datetime")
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

        protected bool IsPrimaryKey(int index)
        {
            // The index counts over all columns in table order; an index past the last column
            // makes ElementAt throw ArgumentOutOfRangeException.
            return tableInfo.GetColumnInfos().ElementAt(index).IsPrimaryKey;
        }

        protected string ColumnName(int index)
        {
            return tableInfo.GetColumnInfos().ElementAt(index).ColumnName;
        }

        protected string DataType(int index)
        {
            return tableInfo.GetColumnInfos().ElementAt(index).DataType;
        }
        protected string DomainName(int index)
        {
            // Only "_Exp" is special-cased, losing its underscore; any other domain is prefixed as
            // it is, so "Id" becomes domain_Id.
            if (tableInfo.GetColumnInfos().ElementAt(index).Domain == "_Exp")
            {
                return "domain_Exp";
            }
            return "domain_" + tableInfo.GetColumnInfos().ElementAt(index).Domain;
        }

        protected int ColumnCount()
        {
            return tableInfo.GetColumnInfos().Count();
        }

        protected string GetDomainNameList(bool includeDatetime)
        {
            string ret = "";
            bool first = true;
            foreach (var info in tableInfo.GetColumnInfos())
            {
                // With includeDatetime false, datetime columns are left out; domains are written
                // bare, without the domain_ prefix.
                if (info.DataType == "datetime" && includeDatetime == false)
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
                ret += string.Format("{0}", info.Domain);
            }
            return ret;
        }

        protected string GetColumnNameList()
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
                ret += string.Format("{0}", info.ColumnName);
            }
            return ret;
        }

        protected string GetPrimaryKeyParams()
        {
            string ret = "";
            bool first = true;
            foreach (var info in tableInfo.GetKeyColumnInfos())
            {
                string data_type = GetDataType(info);

                if (first == true)
                {
                    first = false;
                }
                else
                {
                    ret += ", ";
                }
                // Uses the C++ mapping, so keys id integer and code varchar give "int id,
                // std::string code".
                ret += string.Format("{0} {1}", data_type, info.ColumnName);
            }
            return ret;
        }

        protected TableInfo tableInfo;
        private string ToFirstUpperCaseName(string s)
        {
            // The whole part is lowered before its first letter is raised, so "ITEM" gives "Item";
            // an empty part has no chars[0] and throws IndexOutOfRangeException.
            char[] chars = s.ToLower().ToCharArray();
            chars[0] = Char.ToUpper(chars[0]);
            return new string(chars);
        }
    }
}
