/*
 * Writes MasterDataDefine.cs with one C# class per table inside namespace db. Each column becomes
 * one field line, with its type taken from TableHelper.CSharpDataType and the column comment after
 * "//".
 */
using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace SchemaGen
{
    class MasterDataTypeCSharpGenerator : Generator
    {
        IEnumerable<TableInfo> tableInfos;

        public MasterDataTypeCSharpGenerator(IEnumerable<TableInfo> tableInfos)
        {
            this.tableInfos = tableInfos;

            string path = ConfigurationManager.AppSettings["MasterTargetPath"];

            FilePath = Path.Combine(path, "MasterDataDefine.cs");
        }

        public override void Generate()
        {
            Line("namespace db {");
            NewLine();

            foreach (TableInfo tableInfo in tableInfos)
            {
                TableHelper helper = new TableHelper(tableInfo);

                // Each class body is indented by one tab and the UnIndent at the end of the loop
                // restores it, so every table starts at the same depth.
                Indent();
                //개별 구조체 선언
                Line("public class {0} ", helper.ClassName);

                Line("{");
                Indent();

                foreach (ColumnInfo columnInfo in tableInfo.GetColumnInfos())
                {
                    var cType = helper.CSharpDataType(columnInfo);

                    // The {0,-11} format left-aligns the type in 11 characters before the field
                    // name.
                    Line(string.Format("{0,-11} {1}; // {2}", cType, columnInfo.ColumnName, columnInfo.Comment));
                }
                UnIndent();
                Line("};");

                NewLine();

                UnIndent();
            }

            Line("}");
        }
    }
}
