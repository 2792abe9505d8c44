/*
 * Holds one table column: its name, comment, type and domain, its data type and length, and
 * whether it is a primary or foreign key.
 */
namespace SchemaGen
{
    class ColumnInfo
    {
        public string ColumnName { get; set; }
        public string Comment { get; set; }
        public string ColumnType { get; set; }
        public string Domain { get; set; }
        public string DataType { get; set; }
        public int DataTypeLength { get; set; }
        public bool IsPrimaryKey { get; set; }
        public bool IsForeignKey { get; set; }
    }
}
