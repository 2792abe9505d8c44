/*
 * Sets its FilePath to QueryTable.cpp under the TargetPath setting and emits two functions for
 * every table: a sel_ function that reads one row by its key, and an ins_ function that inserts a
 * row and then updates it by key. The SQL text and the binder types both come from TableHelper
 * lists. Those lists keep the table's column order, so the Nth placeholder lines up with binder
 * slot vN.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Configuration;

namespace SchemaGen
{
    class QueryTableSourceGenerator : Generator
    {
        public QueryTableSourceGenerator(IEnumerable<TableInfo> tableInfos)
        {
            this.tableInfos = tableInfos;

            string path = ConfigurationManager.AppSettings["TargetPath"];
            FilePath = Path.Combine(path, "QueryTable.cpp");
        }

        IEnumerable<TableInfo> tableInfos;

        public override void Generate()
        {
            Line("#include \"stdafx.h\"");
            NewLine(1);
            Line("namespace db {");
            NewLine(1);
            Indent(1);

            foreach (var info in tableInfos)
            {
                var helper = new TableHelper(info);

                NewLine(1);
                Sel_Function(helper);

                NewLine(1);
                Ins_Function(helper);

                NewLine(1);
                
            }

            UnIndent(1);
            Line("}");
        }

        /// <summary>
        /// For table item with key id and non-key columns name and price, this emits select name,
        /// price from tp_item where id = ?, binds in.v1 = id, and on a fetched row copies out.v1 to
        /// output.name and out.v2 to output.price.
        /// </summary>
        private void Sel_Function(TableHelper h)
        {
            Line("bool sel_{0}(dbConnection& con, {1}, {2}& output)"
                , h.ClassName
                , h.KeyParams, h.ClassName);
            Line("{");
            Indent(1);

            Line("string sql = SQL(select ");
            Indent(1);
            Line("{0}", h.ColumnNameList("", TableHelper.ListType.WithoutKey, true));
            Line("from tp_{0}", h.TableName);
            // Key columns are joined with " and ", so a table with two keys yields
            // "a = ? and b = ?".
            Line("where {0}", h.ColumnNameList(" = ?", TableHelper.ListType.Key, true, " and "));
            UnIndent(1);
            Line(");");

            NewLine(1);
            // The in binder holds the key domains in key order, so slot v1 belongs to the first
            // key column.
            Line("binder<{0}> in;", h.DomainNameList(TableHelper.ListType.Key));
            for (int i = 0; i < h.KeyColumnCount; i++)
            {
                Line("in.v{0} = {1};", i + 1 , h.KeyColumnName(i));
            }

            NewLine(1);
            Line("binder<{0}> out;", h.DomainNameList(TableHelper.ListType.WithoutKey));

            NewLine(1);

            Line("begin_stmt(sql);");
            Indent(1);
            Line("stmt_bind(in);");
            Line("stmt_bind_result(out);");
            Line("stmt_exec();");

            NewLine(1);
            Line("if(stmt_fetch()) {");
            Indent(1);
            // Out slots follow the non-key columns in column order, the same order as the select
            // list.
            for (int i = 0; i < h.ColumnNoKeyCount; i++)
            {
                Line("output.{0} = out.v{1};", h.ColumnNoKeyName(i), i + 1);
            }
            UnIndent(1);
            Line("}");

            UnIndent(1);
            Line("end_stmt();"); 
            UnIndent(1);

            Line("}");
        }

        /// <summary>
        /// The insert lists every column with one ? each, for example insert into tp_item(id, name,
        /// price) values(?, ?, ?), and its binder fills the slots from input in that order.
        /// </summary>
        private void Ins_Function(TableHelper h)
        {
            Line("bool ins_{0}({1},const {2}& input)"
                , h.ClassName
                , h.KeyParams, h.ClassName);
            Line("{");
            Indent(1);

            Line("std::string sql = SQL(insert into tp_{0}({1})", h.TableName
                    , h.ColumnNameList("", TableHelper.ListType.All, true));
            Line("    values({0})", h.ColumnNameList("?", TableHelper.ListType.All, false));
            Line(");");

            NewLine(1);
            Line("binder<{0}> in;", h.DomainNameList(TableHelper.ListType.All));
            for (int i = 0; i < h.ColumnCount; i++)
            {
                // in.vN takes input's Nth column, key columns included, so the insert uses input's
                // key values while the update below uses the key parameters.
                Line("in.v{0} = input.{1};", i + 1, h.ColumnName(i));
            }

            NewLine(1);
            Line("begin_stmt(sql);");
            Indent(1);
            Line("stmt_bind(in);");
            Line("stmt_exec();");
            UnIndent(1);
            Line("end_stmt();");

            NewLine(1);
            // The update reuses sql and binds into its own upd_in, since both statements share one
            // scope.
            Line("sql = SQL(update tp_{0} set {1}", h.TableName, h.ColumnNameList(" = ?", TableHelper.ListType.WithoutKey, true));
            Line("    where {0}", h.ColumnNameList(" = ?", TableHelper.ListType.Key, true, " and "));
            Line(");");

            NewLine(1);
            // The update binder lists non-key domains before key domains, matching set-then-where
            // placeholder order; the set values come from input and the where values from the keys.
            Line("binder<{0},{1}> upd_in;", h.DomainNameList(TableHelper.ListType.WithoutKey), h.DomainNameList(TableHelper.ListType.Key));
            for (int i = 0; i < h.ColumnNoKeyCount; i++)
            {
                Line("upd_in.v{0} = input.{1};", i + 1, h.ColumnNoKeyName(i));
            }
            for (int i = 0; i < h.KeyColumnCount; i++)
            {
                // Key slots start after the non-key ones: with non-key name and price and key id,
                // name and price fill v1 and v2, and id fills v3.
                Line("upd_in.v{0} = {1};", h.ColumnNoKeyCount + i + 1, h.KeyColumnName(i));
            }

            NewLine(1);
            Line("begin_stmt(sql);");
            Indent(1);
            Line("stmt_bind(upd_in);");
            Line("stmt_exec();");
            UnIndent(1);
            Line("end_stmt();");

            UnIndent(1);
            Line("}");
        }
    }
}
