/*
 * Writes MasterTableBase.cpp, which defines the get_ and load_ functions declared by
 * MasterTableHeaderGenerator for each table. A getter fills its map through load_ when the map is
 * empty and then indexes it by the key parameters. load_ runs a select over every column inside a
 * master transaction and stores each fetched row in the map under its key columns.
 */
using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace SchemaGen
{
    class MasterTableSourceGenerator : Generator
    {
        IEnumerable<TableInfo> tableInfos;

        public MasterTableSourceGenerator(IEnumerable<TableInfo> tableInfos)
        {
            this.tableInfos = tableInfos;

            string path = ConfigurationManager.AppSettings["MasterTargetPath"];

            FilePath = Path.Combine(path, "MasterTableBase.cpp");
        }

        public override void Generate()
        {
            Line("#include \"stdafx.h\"");

            NewLine();

            Line("namespace db {");
            NewLine();

            foreach (TableInfo tableInfo in tableInfos)
            {
                TableHelper helper = new TableHelper(tableInfo);

                Indent();
                //개별 구조체 선언
                Line("const {0}& MasterTableBase::get_{1}({2})", helper.ClassName, helper.ClassName, helper.KeyParams);

                Line("{");
                Indent();


                // A single key column indexes the map directly, while several are wrapped in
                // std::make_tuple, the same shape Load_Function uses when it stores rows.
                if (helper.GetKeyColumnInfos().Count == 1)
                {
                    // std::map operator[] inserts a default row for a missing key. If the table
                    // loaded no rows, the first lookup makes the size 1, so later calls no longer
                    // reload.
                    Line("if(m_map_{0}.size() == 0) {{", helper.ClassName);
                    Indent();
                    Line("load_{0}();", helper.ClassName);
                    UnIndent();
                    Line("}");

                    // The empty prefix passed here names the key values as the getter's own
                    // parameters, while Load_Function passes "item".
                    Line("return m_map_{0}[{1}];", helper.ClassName, helper.MakeTuplePrimaryKeyParams(""));
                }
                else
                {
                    Line("if(m_map_{0}.size() == 0) {{", helper.ClassName);
                    Indent();
                    Line("load_{0}();", helper.ClassName);
                    UnIndent();
                    Line("}");

                    Line("return m_map_{0}[std::make_tuple({1})];", helper.ClassName, helper.MakeTuplePrimaryKeyParams(""));
                }

                UnIndent();
                Line("};");
                NewLine();

                UnIndent();

                NewLine();

                Indent();

                Load_Function(helper);

                UnIndent();
            }

            Line("}");
        }
        /// <summary>
        /// Like the per-table loader, this binds every column including datetime, so the vN
        /// numbering matches the select list.
        /// </summary>
        private void Load_Function(TableHelper h)
        {
            //리스트당 Load_** 생성
            Line("void MasterTableBase::load_{0}()", h.ClassName);
            Line("{");
            Indent();

            // This uses begin_master_transaction, while the per-table load in
            // CppTableInfoGenerator uses begin_game_transaction.
            Line("begin_master_transaction();");
            NewLine();

            Indent();
            Line("std::string sql = SQL(select ");
            Indent();

            for (int i = 0; i < h.ColumnCount; ++i)
            {
                if (i == 0)
                {
                    Line("  {0}", h.ColumnName(i));
                    continue;
                }

                Line(", {0}", h.ColumnName(i));
            }

            // The table is read as tp_ plus TableName, without the master. qualifier the per-table
            // loader adds.
            Line("from tp_{0}", h.TableName);

            UnIndent();
            Line(");");

            NewLine();

            Line("binder<");

            Indent();
            var line_flag = true;
            for (int i = 0; i < h.ColumnCount; ++i)
            {
                var t = "";

                if (line_flag)
                {
                    t += "  ";
                    line_flag = false;
                }
                else
                {
                    t += ", ";
                }

                t += h.DomainName(i);

                Line(t);
            }

            UnIndent();
            Line("> out;");

            NewLine();

            Line("begin_stmt(sql);");
            Indent();

            NewLine();
            Line("stmt_bind_result(out);");
            Line("stmt_exec();");

            NewLine();
            Line("{0} item;", h.ClassName);
            Line("while(stmt_fetch()) {");

            Indent();

            // V starts at zero and is incremented before use, so the first column is read from
            // out.v1, matching the first binder entry.
            var V = 0;
            for (int i = 0; i < h.ColumnCount; ++i)
            {
                Line("item.{0} = out.v{1};", h.ColumnName(i), ++V);
            }

            if (h.GetKeyColumnInfos().Count == 1)
            {
                Line("m_map_{0}[{1}] = item;", h.ClassName, h.MakeTuplePrimaryKeyParams("item"));
            }
            else
            {
                Line("m_map_{0}[std::make_tuple({1})] = item;", h.ClassName, h.MakeTuplePrimaryKeyParams("item"));
            }

            UnIndent();
            Line("}");

            UnIndent();
            Line("end_stmt();");
            NewLine();

            UnIndent();

            NewLine();
            Line("end_transaction();");

            UnIndent();
            Line("}");

            NewLine();
        }
    }
}
