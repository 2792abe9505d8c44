/*
 * Writes the C++ header for one table, named ClassTableName() plus ".h". It declares a struct with
 * one field per column and a class derived from Table whose constructor passes a connection to
 * Table. The protected ins, upd, sel and del declarations use the same parameter types as the
 * definitions CppTableInfoGenerator writes, so both generators must change together.
 */
using System.Configuration;
using System.IO;

namespace SchemaGen
{
    /// <summary>
    /// 생성 파일 명 : Table_[Table_Name].h
    /// </summary>
    class HdrTableInfoGenerator : TableGenerator
    {
        public HdrTableInfoGenerator(TableInfo tableInfo)
        {
            string path = ConfigurationManager.AppSettings["TargetPath"];
            var prefix = ConfigurationManager.AppSettings["TablePrefix"];

            this.tableInfo = tableInfo;
            this.TablePrefix = prefix;

            // FilePath is set after tableInfo and TablePrefix so that ClassTableName() sees both,
            // and setting it opens the output file.
            FilePath = Path.Combine(path, ClassTableName() + ".h");
        }

        public override void Generate()
        {
            Line("#pragma once");
            Line("#include <string>");
            Line("#include <cstdint>");

            NewLine();

            Line("#include \"Table.h\"");

            NewLine();
            NewLine();

            Line("namespace db");
            Line("{");

            Indent();

            Line("struct " + ClassName());
            Line("{");
            Indent();

            LineClassMembers();

            UnIndent();
            Line("};");

            NewLine();

            Line("class " + ClassTableName() + " : public Table");
            Line("{");

            NewLine();

            Line("public:");
            Indent();
            Line(ClassTableName() + "(teca::db::Connection& con)");
            Indent();
            Line(": Table(con)");
            UnIndent();
            Line("{}"); // constructor

            NewLine();

            // The indent is lowered before each access label so "public:" and "protected:" sit at
            // class depth while the members below them sit one tab deeper.
            UnIndent();

            Line("protected:");
            Indent();

            NewLine();
            Line("void ins(const " + ClassName() + "& input);");

            NewLine();
            Line("void upd(const " + ClassName() + "& output");
            Indent();
            Line("," + GetPrimaryKeyParams() + ");");
            UnIndent();

            NewLine();
            Line("void sel(" + ClassName() + "& output");
            Indent();
            Line("," + GetPrimaryKeyParams() + ");");
            UnIndent();

            NewLine();
            Line("void del(const " + ClassName() + "& output");
            Indent();
            Line("," + GetPrimaryKeyParams() + ");");
            UnIndent();

            // This closes the member indent opened after "protected:"; the UnIndent before the
            // namespace brace then returns to zero.
            UnIndent();
            Line("};");

            NewLine();

            UnIndent();
            Line("} // namespace db");
        }

        /// <summary>
        /// Uses the same field format as the .cpp generator, so the struct here matches the one
        /// written into the source file.
        /// </summary>
        private void LineClassMembers()
        {
            foreach(var columnInfo in tableInfo.GetColumnInfos())
            {
                var cType = GetDataType(columnInfo);

                Line(string.Format("{0,-11} {1}; // {2}", cType, columnInfo.ColumnName, columnInfo.Comment));
            }
        }
    }
}
