/*
 * Writes MasterTableBase.h: first a struct per table whose field types come from
 * TableHelper.SecureDataType, then class MasterTableBase. The class has public get_ declarations,
 * protected load_ declarations and protected std::map members keyed by helper.MapKey. tableInfos
 * is enumerated four times, so it must yield the same tables in the same order each time for the
 * structs, functions and maps to line up. The names get_, load_ and m_map_ plus the class name
 * must match those MasterTableSourceGenerator defines.
 */
using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace SchemaGen
{
    class MasterTableHeaderGenerator : Generator
    {
        IEnumerable<TableInfo> tableInfos;

        public MasterTableHeaderGenerator(IEnumerable<TableInfo> tableInfos)
        {
            this.tableInfos = tableInfos;

            string path = ConfigurationManager.AppSettings["MasterTargetPath"];

            FilePath = Path.Combine(path, "MasterTableBase.h");
        }

        public override void Generate()
        {
            
            Line("#include <map>");
            Line("#include <tuple>");

            NewLine();

            Line("namespace db {");
            NewLine();

            foreach (TableInfo tableInfo in tableInfos)
            {
                TableHelper helper = new TableHelper(tableInfo);

                Indent();
                //개별 구조체 선언
                Line("struct {0} ", helper.ClassName);

                Line("{");
                Indent();

                foreach (ColumnInfo columnInfo in tableInfo.GetColumnInfos())
                {
                    // SecureDataType is used here, while the C# generator uses CSharpDataType for
                    // the same columns.
                    var cType = helper.SecureDataType(columnInfo);

                    Line(string.Format("{0,-11} {1}; // {2}", cType, columnInfo.ColumnName, columnInfo.Comment));
                }
                UnIndent();
                Line("};");

                NewLine();

                UnIndent();
            }

            Indent();
            //class 선언
            Line("class MasterTableBase");
            Line("{");
            Line("public:");
            Indent();

            foreach (TableInfo tableInfo in tableInfos)
            {
                TableHelper helper = new TableHelper(tableInfo);

                Line("const {0}& get_{1}({2});", helper.ClassName, helper.ClassName, helper.KeyParams);
            }

            UnIndent();

            Line("protected:");
            Indent();

            foreach (TableInfo tableInfo in tableInfos)
            {
                TableHelper helper = new TableHelper(tableInfo);

                Line("void load_{0}();", helper.ClassName);
            }

            UnIndent();

            NewLine();

            Line("protected:");
            Indent();

            foreach (TableInfo tableInfo in tableInfos)
            {
                TableHelper helper = new TableHelper(tableInfo);

                // The map key type comes from MapKey, and the same ClassName fills both the value
                // type and the member suffix.
                Line("std::map<{0}, {1}> m_map_{1};", helper.MapKey, helper.ClassName);
            }

            UnIndent();

            Line("};");

            UnIndent();
            Line("}");
        }
    }
}
