/*
 * Sets its FilePath to QueryTable.h under the TargetPath setting and emits one ins_ declaration
 * per table, in the given order, built from TableHelper's ClassName and KeyParams.
 */
using System.Collections.Generic;
using System.IO;
using System.Configuration;

namespace SchemaGen
{
    class QueryTableHeaderGenerator : Generator
    {
        public QueryTableHeaderGenerator(IEnumerable<TableInfo> tableInfos)
        {
            string path = ConfigurationManager.AppSettings["TargetPath"];
            FilePath = Path.Combine(path, "QueryTable.h");
            this.tableInfos = tableInfos;
        }

        IEnumerable<TableInfo> tableInfos;

        public override void Generate()
        {
            Line("#pragma once");
            NewLine(1);
            // The declarations sit in namespace db, where QueryTable.cpp defines them.
            Line("namespace db {");
            Indent(1);
            foreach (var info in tableInfos)
            {
                var helper = new TableHelper(info);
                
                // For a table item with key id of type integer this gives "bool ins_Item(int
                // id,const Item& input);".
                Line("bool ins_{0}({1},const {2}& input);"
                     , helper.ClassName
                     , helper.KeyParams, helper.ClassName);

            }
            UnIndent(1);
            Line("}");
        }
    }
}
