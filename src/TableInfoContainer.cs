/*
 * Turns the flat string rows read from the source file into TableInfo objects and a map of
 * domains, kept in one lazily created shared instance. Items has to be set before Initialize, and
 * Initialize has to run before the Get methods, which return the lists Initialize filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SchemaGen
{
    class TableInfoContainer : DataList
    {
        private static TableInfoContainer _instance;

        public static TableInfoContainer Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TableInfoContainer();
                }
                return _instance;
            }
        }
        public List<List<string>> Items { get; set; }
        public override void Initialize()
        {
            TableInfo info = null;
            foreach (var strings in Items)
            {
                // A row of exactly two strings starts a new table, and every other row is a column
                // of the most recent table; a column row before any table row finds info null, and
                // AddColumn then throws.
                if (strings.Count() == 2)
                {
                    info = new TableInfo();
                    string tableName = Get(strings, 0);
                    // Replace removes every "tp_" in the name, not just a leading one: "tp_item"
                    // becomes "item".
                    info.TableName = tableName.Replace("tp_", "");
                    info.Comment = Get(strings, 1);
                    tableInfos.Add(info);
                }
                else
                {
                    ColumnInfo column = new ColumnInfo();
                    column.ColumnName = Get(strings, 0);
                    column.Comment = Get(strings, 1);
                    column.ColumnType = Get(strings, 2);
                    column.Domain = Get(strings, 3);
                    column.DataType = Get(strings, 4);
                    column.DataTypeLength = GetInt(strings, 5);
                    column.IsPrimaryKey = GetBool(strings, 6);
                    column.IsForeignKey = GetBool(strings, 7);
                    info.AddColumn(column);

                    // The first column seen with a domain fixes that domain's type and length;
                    // later columns of the same domain, even with another type, leave the entry as
                    // it is.
                    if (dicDomainInfo.ContainsKey(column.Domain) == false)
                    {
                        DomainInfo domainInfo = new DomainInfo();
                        domainInfo.Domain = column.Domain;
                        domainInfo.DataType = column.DataType;
                        domainInfo.DataTypeLength = column.DataTypeLength;
                        dicDomainInfo[column.Domain] = domainInfo;
                    }
                }
            }
        }

        internal IEnumerable<TableInfo> GetTableInfos()
        {
            return tableInfos;
        }

        internal IEnumerable<DomainInfo> GetDomainInfos()
        {
            return dicDomainInfo.Values;
        }

        private List<TableInfo> tableInfos = new List<TableInfo>();
        private Dictionary<string, DomainInfo> dicDomainInfo = new Dictionary<string, DomainInfo>();

    }
}
