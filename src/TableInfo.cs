/*
 * Holds one table's name, comment and columns; AddColumn appends each column to the full list and
 * each primary-key column also to the key list, so the key list is a subset in the same order.
 */
using System.Collections.Generic;

namespace SchemaGen
{
    class TableInfo
    {
        #region TableFields
        public string TableName { get; set; }

        public string Comment { get; set; }
        #endregion

        internal void AddColumn(ColumnInfo column)
        {
            columnInfos.Add(column);
            if (column.IsPrimaryKey)
            {
                keyColumnInfos.Add(column);
            }
        }

        private List<ColumnInfo> columnInfos = new List<ColumnInfo>();
        private List<ColumnInfo> keyColumnInfos = new List<ColumnInfo>();

        internal IEnumerable<ColumnInfo> GetColumnInfos()
        {
            return columnInfos;
        }

        internal IEnumerable<ColumnInfo> GetKeyColumnInfos()
        {
            return keyColumnInfos;
        }
    }
}
