/*
 * Writes one C++ source file for a single table, named ClassTableName() plus ".cpp". Inside
 * namespace db the file holds a row struct, a MasterTable load function, and the ins, upd, sel and
 * del members of the ClassTableName() class. Generate calls the Line_ methods in a fixed order,
 * and each one returns the shared indent level to where it started, so the next one begins at
 * namespace depth. Each method emits SQL text with ? placeholders, a binder<...> list of domain
 * types, and vN assignments numbered from 1. The placeholders, binder entries and assignments must
 * stay equal in count and order.
 */
using System.Linq;
using System.Configuration;
using System.IO;

namespace SchemaGen
{
    /// <summary>
    /// 생성 파일 명 : Table_[Table_Name].cpp
    /// </summary>
    class CppTableInfoGenerator : TableGenerator
    {
        /// <summary>
        /// FilePath is assigned last, so ClassTableName() runs after tableInfo and TablePrefix are
        /// set. The assignment opens a new UTF-8 file at once and replaces any existing file of
        /// that name.
        /// </summary>
        public CppTableInfoGenerator(TableInfo tableInfo)
        {
            string path = ConfigurationManager.AppSettings["TargetPath"];
            var prefix = ConfigurationManager.AppSettings["TablePrefix"];

            this.tableInfo = tableInfo;
            this.TablePrefix = prefix;
            FilePath = Path.Combine(path, ClassTableName() + ".cpp");
        }

        public override void Generate()
        {
            NewLine();
            NewLine();

            // The include uses the same ClassTableName() that HdrTableInfoGenerator uses for its
            // .h file name, so the two files refer to each other.
            Line("#include \"" + ClassTableName() + ".h\"");

            Line("#include \"Domain.h\"");

            NewLine();

            Line("namespace db");
            Line("{");

            Indent();

            Line_Load();
            Line_Insert();
            Line_Update();
            Line_Select();
            Line_Delete();

            NewLine();

            UnIndent();

            Line("} // namespace db");
        }

        /// <summary>
        /// Writes one field per column. The {0,-11} format left-aligns the type in 11 characters,
        /// so a type "int" is followed by eight spaces and then the name, with the column comment
        /// after "//".
        /// </summary>
        private void LineClassMembers()
        {
            foreach (var columnInfo in tableInfo.GetColumnInfos())
            {
                var cType = GetDataType(columnInfo);

                Line(string.Format("{0,-11} {1}; // {2}", cType, columnInfo.ColumnName, columnInfo.Comment));
            }
        }

        /// <summary>
        /// Writes the row struct and then MasterTable::load_ for it. Unlike the other emitters, it
        /// keeps datetime columns: the select list, the out binder and the item assignments all
        /// walk every column in order, so out.vN is the Nth selected column.
        /// </summary>
        private void Line_Load()
        {
            Line("struct " + ClassName());
            Line("{");
            Indent();

            LineClassMembers();

            UnIndent();
            Line("};");

            NewLine();

            Line("void MasterTable::load_{0}()", ClassName());
            Line("{");
            Indent();

            Line("begin_game_transaction();");

            NewLine();

            Indent();
            Line("std::string sql = SQL(select ");
            Indent();

            for (int i = 0; i < ColumnCount(); ++i)
            {
                // The first column is led by two spaces so the later names, each led by ", ", line
                // up: columns id, name and level give "  id", ", name" and ", level".
                if (i == 0)
                {
                    Line("  {0}", ColumnName(i));
                    continue;
                }

                Line(", {0}", ColumnName(i));
            }

            Line("from master.tp_{0}", TableName());

            UnIndent();
            Line(");");

            NewLine();

            Line("binder<");

            Indent();
            // line_flag marks the first binder entry, which gets the same two-space lead as the
            // select list.
            var line_flag = true;
            for (int i = 0; i < ColumnCount(); ++i)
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

                t += DomainName(i);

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
            Line("{0} item;", ClassName());
            Line("while(stmt_fetch()) {");

            Indent();

            // V is incremented before it is used, so numbering starts at 1 and the third column is
            // read from out.v3.
            var V = 0;
            for (int i = 0; i < ColumnCount(); ++i)
            {
                Line("item.{0} = out.v{1};", ColumnName(i), ++V);
            }

            // A single key indexes the map directly; several keys are wrapped in std::make_tuple.
            var keys = string.Join(",", tableInfo.GetKeyColumnInfos().Select(c => "item." + c.ColumnName));
            // With no key columns the count is zero, so the else branch runs with an empty keys
            // string and writes std::make_tuple() as the map index.
            if (tableInfo.GetKeyColumnInfos().Count() == 1)
                Line("m_map_{0}[{1}] = item;", ClassName(), keys);
            else
                Line("m_map_{0}[std::make_tuple({1})] = item;", ClassName(), keys);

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

        /// <summary>
        /// Writes del with the row reference first, then the GetPrimaryKeyParams text on the next
        /// line after a comma. The where clause, the in binder and the in.vN assignments all take
        /// the same columns: keys that are not datetime. The values come from identifiers named
        /// after those columns, not from the output argument.
        /// </summary>
        private void Line_Delete()
        {
            Line("void " + ClassTableName() + "::del(const " + ClassName() + "& output");
            Indent();
            Line("," + GetPrimaryKeyParams() + ")");
            UnIndent();
            Line("{");

            Indent();
            Line("std::string sql = SQL(delete from {0}", TableName());
            Indent();
            // LineS leaves the line open, so the first condition is appended right after "where ":
            // keys id and slot give "where id = ?" followed by "and slot = ?".
            LineS("where ");
            var line_flag = true;
            for (int i = 0; i < ColumnCount(); ++i)
            {
                // The same filter is repeated in the binder loop and the assignment loop below.
                // Changing it in only one place puts the placeholders and the bound values out of
                // step.
                if (IsPrimaryKey(i) == false || (DataType(i) == "datetime")) continue;

                // The first key column that passes the filter closes the "where " line; the rest
                // are written with "and".
                if (line_flag)
                {
                    Append(string.Format("{0} = ?", ColumnName(i)));
                    NewLine();
                    line_flag = false;
                }
                else
                    Line(string.Format("and {0} = ?", ColumnName(i)));
            }
            Line(");");
            UnIndent();

            NewLine();

            Line("binder<");

            Indent();
            line_flag = true;
            for (int i = 0; i < ColumnCount(); ++i)
            {
                if (IsPrimaryKey(i) == false || (DataType(i) == "datetime")) continue;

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

                t += DomainName(i);

                Line(t);
            }

            UnIndent();
            Line("> in;");

            NewLine();
            var V = 0;
            for (int i = 0; i < ColumnCount(); ++i)
            {
                if (IsPrimaryKey(i) == false || (DataType(i) == "datetime")) continue;

                // V counts only the columns that pass the filter, so with keys id, created
                // (datetime) and slot, slot is bound as in.v2.
                Line(string.Format("in.v{0} = {1};", ++V, ColumnName(i)));
            }

            NewLine();

            Line("SQL_Delete(m_con, sql, in);");

            UnIndent();
            Line("}");
        }

        /// <summary>
        /// Emits a select by primary key. The out binder includes every column, datetime included,
        /// while the in binder holds only the key columns that are not datetime.
        /// </summary>
        private void Line_Select()
        {
            Line("void " + ClassTableName() + "::sel(" + ClassName() + "& output");
            Indent();
            Line("," + GetPrimaryKeyParams() + ")");
            UnIndent();
            Line("{");

            Indent();
            // The select list takes every column, datetime included, in the same order as the out
            // binder built below.
            Line("std::string sql = SQL(select ");
            Indent();
            for (int i = 0; i < ColumnCount(); ++i)
            {
                if (i == 0)
                {
                    Line("  {0}", ColumnName(i));
                    continue;
                }

                Line(", {0}", ColumnName(i));
            }

            // Only TableName() is used here, while the load function puts master.tp_ in front of
            // the name.
            Line(string.Format("from {0}", TableName()));

            LineS("where ");
            var line_flag = true;
            for (int i = 0; i < ColumnCount(); ++i)
            {
                if (IsPrimaryKey(i) == false || (DataType(i) == "datetime")) continue;

                if (line_flag)
                {
                    Append(string.Format("{0} = ?", ColumnName(i)));
                    NewLine();
                    line_flag = false;
                }
                else
                    Line(string.Format("and {0} = ?", ColumnName(i)));
            }
            UnIndent();

            Line(");");

            NewLine();

            Line("binder<");

            Indent();
            line_flag = true;
            for (int i = 0; i < ColumnCount(); ++i)
            {
                if (IsPrimaryKey(i) == false || (DataType(i) == "datetime")) continue;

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

                t += DomainName(i);

                Line(t);
            }

            UnIndent();
            Line("> in;");

            NewLine();
            var V = 0;
            for (int i = 0; i < ColumnCount(); ++i)
            {
                if (IsPrimaryKey(i) == false || (DataType(i) == "datetime")) continue;

                Line(string.Format("in.v{0} = {1};", ++V, ColumnName(i)));
            }

            NewLine();

            // The out binder covers every column in order, so each o.vN in the lambda matches the
            // Nth selected column.
            Line("binder<");

            Indent();
            line_flag = true;
            for (int i = 0; i < ColumnCount(); ++i)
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

                t += DomainName(i);

                Line(t);
            }

            UnIndent();
            Line("> out;");

            NewLine();

            Line("SQL_Select_If(m_con, sql, in, out, [&](decltype(out)& o) {");

            Indent();
            V = 0;
            for (int i = 0; i < ColumnCount(); ++i)
            {
                Line(string.Format("output.{0} = o.v{1};", ColumnName(i), ++V));
            }

            UnIndent();
            Line("});");

            UnIndent();
            Line("}");

            NewLine();
        }

        /// <summary>
        /// Writes upd. The set list holds non-key, non-datetime columns and the where clause holds
        /// key, non-datetime columns, so datetime columns appear in neither. The binder and
        /// assignments follow placeholder order, non-keys first and then keys. For id (key), name,
        /// level and slot (key), the SQL is "set name = ?, level = ? where id = ? and slot = ?",
        /// and in.v1 to in.v4 take input.name, input.level, input.id and input.slot.
        /// </summary>
        private void Line_Update()
        {
            Line("void " + ClassTableName() + "::upd(const " + ClassName() + "& input");
            Indent();
            Line("," + GetPrimaryKeyParams() + ")");
            UnIndent();
            Line("{");

            Indent();
            Line(string.Format("std::string sql = SQL(update {0} set", TableName()));

            Indent();
            var line_flag = true;
            for (int i = 0; i < ColumnCount(); ++i)
            {
                if (IsPrimaryKey(i) || DataType(i) == "datetime")
                    continue;

                // Key columns stand only in the where clause, so the set list holds the non-key
                // columns in the binder's order, the first one led by "  ".
                if (line_flag)
                {
                    Line("  {0} = ?", ColumnName(i));
                    line_flag = false;
                }
                else
                    Line(", {0} = ?", ColumnName(i));
            }

            LineS("where ");
            line_flag = true;
            for (int i = 0; i < ColumnCount(); ++i)
            {
                if (IsPrimaryKey(i) == false || (DataType(i) == "datetime")) continue;

                if (line_flag)
                {
                    Append(string.Format("{0} = ?", ColumnName(i)));
                    NewLine();
                    line_flag = false;
                }
                else
                    Line(string.Format("and {0} = ?", ColumnName(i)));
            }
            Line(");");
            UnIndent();

            NewLine();

            Line("binder<");

            Indent();

            // key가 아닌것부터
            line_flag = true;
            for (int i = 0; i < ColumnCount(); ++i)
            {
                if (IsPrimaryKey(i) || (DataType(i) == "datetime")) continue;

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

                t += DomainName(i);

                Line(t);
            }

            // 그 다음 key
            for (int i = 0; i < ColumnCount(); ++i)
            {
                if (IsPrimaryKey(i) == false || (DataType(i) == "datetime")) continue;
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

                t += DomainName(i);

                Line(t);
            }

            UnIndent();
            Line("> in;");

            NewLine();

            // V is not reset between the two loops, so the key values continue the numbering after
            // the last non-key value.
            var V = 0;
            // key가 아닌것부터
            for (int i = 0; i < ColumnCount(); ++i)
            {
                if (IsPrimaryKey(i) || (DataType(i) == "datetime")) continue;

                Line(string.Format("in.v{0} = input.{1};", ++V, ColumnName(i)));
            }

            for (int i = 0; i < ColumnCount(); ++i)
            {
                if (IsPrimaryKey(i) == false || (DataType(i) == "datetime")) continue;

                // Key values are read from input, the same struct that supplies the set values,
                // not from the key parameters in the signature.
                Line(string.Format("in.v{0} = input.{1};", ++V, ColumnName(i)));
            }

            NewLine();

            Line("SQL_Update(m_con, sql, in);");

            UnIndent();
            Line("}");

            NewLine();
        }

        /// <summary>
        /// Writes ins. The column and placeholder lists come from GetColumnNameList and
        /// GetBindParamList. The binder and the in.vN assignments take every non-datetime column in
        /// order, and both sides must agree in count and order for the values to land on the right
        /// columns.
        /// </summary>
        private void Line_Insert()
        {
            Line("void " + ClassTableName() + "::ins(const " + ClassName() + "& input)");
            Line("{");

            Indent();
            Line(string.Format("std::string sql = SQL(insert into {0}({1})", TableName(), GetColumnNameList()));

            Indent();
            Line(string.Format("values({0})", GetBindParamList()));
            Line(");");
            UnIndent();

            NewLine();

            Line("binder<");

            Indent();
            var line_flag = true;
            for (int i = 0; i < ColumnCount(); ++i)
            {
                if (DataType(i) == "datetime")
                    continue;

                var t = "";

                if (line_flag)
                {
                    t += "  ";
                    line_flag = false;
                }
                else
                    t += ", ";

                t += DomainName(i);

                Line(t);
            }

            UnIndent();
            Line("> in;");

            NewLine();
            var V = 0;
            for (int i = 0; i < ColumnCount(); ++i)
            {
                if (DataType(i) == "datetime")
                    continue;

                // Skipped datetime columns leave no gap in the numbering: id, created (datetime)
                // and name give in.v1 = input.id and in.v2 = input.name.
                Line(string.Format("in.v{0} = input.{1};", ++V, ColumnName(i)));
            }

            NewLine();

            Line("SQL_Insert(m_con, sql, in);");

            UnIndent();
            Line("}");

            NewLine();
        }
    }
}
