/*
 * These tests run the SchemaGen program end to end against a small schema and check the C#, C++
 * header and source files it writes. Each test calls Run, which fills a fresh temp folder with the
 * program's assemblies, a config that points every path at that folder and an XML-serialized list
 * of schema rows. Run then starts the program, checks its exit code and whether its output
 * mentions an exception, and returns the folder so the test can read the generated files. The
 * shared Schema rows are built by Column in the eight-cell layout it documents, and a two-cell row
 * starts a new table.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Xunit;

namespace SchemaGen.Tests
{
    /// <summary>
    /// Each test copies the built program into a fresh temp folder, writes its config and schema
    /// file there, and runs it as `dotnet SchemaGen.dll`.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// Three tables: item and shop_goods are named as master tables in Run's config, while
        /// user_item is not. user_item puts a datetime column before its key and marks memo with
        /// "true" rather than "1", and the tests expect memo to be treated as a non-key column.
        /// </summary>
        static readonly List<List<string>> Schema = new List<List<string>>
        {
            new List<string> { "tp_item", "아이템" },
            Column("item_id", "ItemId", "integer", key: "1"),
            Column("name", "Name", "nvarchar", "50"),
            Column("grade", "Grade", "tinyint"),
            Column("kind", "Kind", "char"),
            new List<string> { "tp_shop_goods", "상점 상품" },
            Column("shop_id", "ShopId", "integer", key: "1"),
            Column("item_id", "ItemId", "integer", key: "1"),
            Column("price", "Price", "integer"),
            new List<string> { "tp_user_item", "유저 아이템" },
            Column("reg_date", "Datetime", "datetime"),
            Column("user_id", "UserId", "bigint", key: "1"),
            Column("item_id", "ItemId", "bigint", "8"),
            Column("memo", "Memo", "nvarchar", key: "true"),
        };

        [Fact]
        public void PrintsEachTableAndWritesClassesForMasterTablesOnly()
        {
            // Output is one line per table, with the "tp_" prefix dropped.
            string output = Run(Schema, out string dir);

            Assert.Equal(new[] { "item", "shop_goods", "user_item" }, output.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()));
            string define = File.ReadAllText(Path.Combine(dir, "MasterDataDefine.cs"));
            // Item's fields follow schema order, and each trailing comment comes from the second
            // cell; integer maps to int, nvarchar to string, tinyint to uint and char to char.
            Assert.Matches(@"public class Item\s+\{\s+public int\s+item_id; // item_id comment\s+public string\s+name; // name comment\s+"
                + @"public uint\s+grade; // grade comment\s+public char\s+kind; // kind comment\s+\};", define);
            // [^}]+ skips the item_id field, so only the first and last fields of ShopGoods are
            // pinned.
            Assert.Matches(@"public class ShopGoods\s+\{\s+public int\s+shop_id;[^}]+public int\s+price; // price comment\s+\};", define);
            // user_item is not in MasterTableList, so none of its columns may appear in the class
            // file.
            Assert.DoesNotContain("user_id", define);
            Assert.DoesNotContain("reg_date", define);
        }

        [Fact]
        public void MissingSchemaFileGivesNoTables()
        {
            // With rows null, no schema.xml is written, yet the run must still succeed and write
            // an empty define file.
            string output = Run(null, out string dir);

            Assert.Equal("", output.Trim());
            Assert.DoesNotContain("class", File.ReadAllText(Path.Combine(dir, "MasterDataDefine.cs")));
        }

        [Fact]
        public void SchemaThatCannotBeReadFailsTheRun()
        {
            // The only unusual cell here is the length "max", and the run is expected to exit with
            // code 1 and print an exception.
            Run(new List<List<string>> { new List<string> { "tp_log", "로그" }, Column("text", "Text", "nvarchar", "max") }, out _, fails: true);
        }

        [Fact]
        public void EachTableGetsItsHeaderAndSourceWithoutThePrefix()
        {
            // The prefix "shop" turns tp_shop_goods into Goods, while item and user_item keep
            // their names, as the expected pairs below show.
            Run(Schema, out string dir, prefix: "shop");

            foreach (var (cls, table) in new[] { ("Item", "ItemTable"), ("Goods", "GoodsTable"), ("UserItem", "UserItemTable") })
            {
                string header = File.ReadAllText(Path.Combine(dir, table + ".h"));
                Assert.Contains("struct " + cls, header);
                Assert.Contains($"class {table} : public Table", header);
                string source = File.ReadAllText(Path.Combine(dir, table + ".cpp"));
                foreach (var method in new[] { "ins", "upd", "sel", "del" })
                {
                    Assert.Contains($"void {table}::{method}(", source);
                }
            }

            // Load stores each row by its key.
            Assert.Contains("m_map_Goods[std::make_tuple(item.shop_id,item.item_id)] = item;", File.ReadAllText(Path.Combine(dir, "GoodsTable.cpp")));

            // A datetime column before the key: load reads every column into its out binder and
            // stores by the key, sel binds only the key as input, the where clauses start with the
            // key, upd sets only the non-key columns, and ins binds the non-datetime columns.
            string user = File.ReadAllText(Path.Combine(dir, "UserItemTable.cpp"));
            // The out binder lists every domain in schema order, including the datetime column
            // that comes before the key.
            Assert.Matches(@"binder<\s+domain_Datetime\s+, domain_UserId\s+, domain_ItemId\s+, domain_Memo\s+> out;\s+begin_stmt", user);
            Assert.Contains("m_map_UserItem[item.user_id] = item;", user);
            Assert.Matches(@"binder<\s+domain_UserId\s+> in;\s+in.v1 = user_id;\s+binder<", user);
            // Exactly three statements end their where clause at the single key column.
            Assert.Equal(3, System.Text.RegularExpressions.Regex.Matches(user, @"where user_id = \?\s+\);").Count);
            Assert.Matches(@"update user_item set\s+item_id = \?\s+, memo = \?\s+where", user);
            Assert.Matches(@"binder<\s+domain_UserId\s+, domain_ItemId\s+, domain_Memo\s+> in;\s+in.v1 = input.user_id;\s+in.v2 = input.item_id;\s+in.v3 = input.memo;\s+SQL_Insert", user);
        }

        [Fact]
        public void DomainHeaderDefinesEachDomainOnceWithItsFirstType()
        {
            Run(Schema, out string dir);

            // Only #define lines are kept; the second space-separated token is the domain name.
            string[] defines = File.ReadAllLines(Path.Combine(dir, "Domain.h")).Where(l => l.StartsWith("#define")).ToArray();
            // Each domain appears once, in order of first appearance, so ItemId from shop_goods
            // and user_item adds no new define.
            Assert.Equal(new[] { "ItemId", "Name", "Grade", "Kind", "ShopId", "Price", "Datetime", "UserId", "Memo" }, defines.Select(l => l.Split(' ')[1]));
            // ItemId is first declared as integer in tp_item, so its define uses int even though
            // tp_user_item declares it bigint.
            Assert.EndsWith(" teca::db::Domain<int,0>", defines[0]);
            // Memo is an nvarchar with an empty length, which gives wchar_t with 0.
            Assert.EndsWith(" teca::db::Domain<wchar_t,0>", defines.Last());
        }

        [Fact]
        public void MasterHeaderHoldsMasterTablesKeyedByTheirKeys()
        {
            Run(Schema, out string dir);

            string header = File.ReadAllText(Path.Combine(dir, "MasterTableBase.h"));
            Assert.Matches(@"uint\s+grade;", header);
            Assert.Contains("const ShopGoods& get_ShopGoods(int shop_id, int item_id);", header);
            Assert.Contains("std::map<int, Item> m_map_Item;", header);
            // A two-column key becomes a std::tuple of the key types in column order; a single key
            // stays a plain type, as with m_map_Item.
            Assert.Contains("std::map<std::tuple<int,int>, ShopGoods> m_map_ShopGoods;", header);
            Assert.DoesNotContain("UserItem", header);
        }

        [Fact]
        public void MasterSourceLoadsMasterTablesByTheirKeys()
        {
            Run(Schema, out string dir);

            string source = File.ReadAllText(Path.Combine(dir, "MasterTableBase.cpp"));
            Assert.Contains("m_map_Item[item.item_id] = item;", source);
            Assert.Contains("return m_map_ShopGoods[std::make_tuple(shop_id,item_id)];", source);
            Assert.Contains("m_map_ShopGoods[std::make_tuple(item.shop_id,item.item_id)] = item;", source);
            Assert.DoesNotContain("user_item", source);
        }

        [Fact]
        public void MasterCSharpLoaderReadsMasterTablesByTheirKeys()
        {
            Run(Schema, out string dir);

            string loader = File.ReadAllText(Path.Combine(dir, "MasterTableBase.cs"));
            // The loader looks up JSON by the table name without "tp_".
            Assert.Contains("var jsonStr = jo[\"shop_goods\"];", loader);
            Assert.Contains("return m_dic_Item[item_id];", loader);
            Assert.Contains("m_dic_ShopGoods[Tuple.Create(item.shop_id,item.item_id)] = item;", loader);
            Assert.DoesNotContain("user_item", loader);
        }

        [Fact]
        public void QueryHeaderDeclaresInsertByKeyColumnsOnly()
        {
            Run(Schema, out string dir);

            // Lines are trimmed and blanks dropped, so only the declarations matter, not
            // indentation. Only key columns become parameters, and bigint maps to ulong.
            Assert.Equal(new[] { "#pragma once", "namespace db {", "bool ins_Item(int item_id,const Item& input);",
                "bool ins_ShopGoods(int shop_id, int item_id,const ShopGoods& input);",
                "bool ins_UserItem(ulong user_id,const UserItem& input);", "}" },
                File.ReadAllLines(Path.Combine(dir, "QueryTable.h")).Select(l => l.Trim()).Where(l => l != ""));
        }

        [Fact]
        public void QuerySourceSelectsAndUpdatesNonKeyColumnsByTheKey()
        {
            Run(Schema, out string dir);

            string source = File.ReadAllText(Path.Combine(dir, "QueryTable.cpp"));
            // The select lists only the non-key column, and its input binder holds only the key
            // domains.
            Assert.Matches(@"select\s+price\s+from tp_shop_goods\s+where shop_id = \? and item_id = \?\s+\);\s+binder<domain_ShopId, domain_ItemId> in;", source);
            // ins_ binds the row, then updates it by the key parameters through its own sql and binder.
            Assert.Matches(@"binder<domain_ShopId, domain_ItemId, domain_Price> in;\s+in.v1 = input.shop_id;\s+in.v2 = input.item_id;\s+in.v3 = input.price;", source);
            Assert.Matches(@"end_stmt\(\);\s+sql = SQL\(update tp_shop_goods set price = \?\s+where shop_id = \? and item_id = \?", source);
            Assert.Contains("SQL(update tp_item set name = ?, grade = ?, kind = ?", source);
            // The update binder lists the non-key domains first and then the key domain, filling
            // the key from the parameter rather than from input.
            Assert.Matches(@"binder<domain_Name, domain_Grade, domain_Kind,domain_ItemId> upd_in;\s+upd_in.v1 = input.name;[^}]+upd_in.v4 = item_id;\s+begin_stmt\(sql\);\s+stmt_bind\(upd_in\);", source);
            // Every end_stmt() must be followed directly by its semicolon, since any occurrence
            // followed by whitespace makes this match.
            Assert.DoesNotMatch(@"end_stmt\(\)\s", source);
        }

        /// <summary>
        /// Cells: name, comment, column type, domain, data type, length, primary key, foreign key.
        /// </summary>
        static List<string> Column(string name, string domain, string type, string length = "", string key = "")
        {
            // The third cell is always "NOT NULL" and the foreign key cell is always empty, so
            // tests vary only name, domain, type, length and key.
            return new List<string> { name, name + " comment", "NOT NULL", domain, type, length, key, "" };
        }

        static string Run(List<List<string>> rows, out string dir, string prefix = "", bool fails = false)
        {
            // Each run gets its own folder, so files from other tests cannot leak into the checks.
            dir = Directory.CreateTempSubdirectory("schemagen").FullName;
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "S*"))
            {
                string name = Path.GetFileName(file);
                // && binds tighter than ||, so this copies SchemaGen.* files other than the test
                // assembly, plus any System.* files.
                if (name.StartsWith("SchemaGen.") && !name.StartsWith("SchemaGen.Tests") || name.StartsWith("System."))
                {
                    File.Copy(file, Path.Combine(dir, name));
                }
            }
            // Every path is ".", which resolves to the temp folder because the process starts
            // there; MasterTableList separates table names with "|".
            File.WriteAllText(Path.Combine(dir, "SchemaGen.dll.config"), $@"<configuration><appSettings>
  <add key=""SourcePath"" value=""."" /><add key=""SourceFile"" value=""schema.xml"" />
  <add key=""TargetPath"" value=""."" /><add key=""TablePrefix"" value=""{prefix}"" />
  <add key=""MasterTargetPath"" value=""."" /><add key=""MasterTableList"" value=""item|shop_goods"" />
</appSettings></configuration>");
            if (rows != null)
            {
                using (var stream = File.Create(Path.Combine(dir, "schema.xml")))
                {
                    // The rows are written as a serialized List<List<string>>, the same shape as
                    // Schema.
                    new XmlSerializer(typeof(List<List<string>>)).Serialize(stream, rows);
                }
            }

            var process = Process.Start(new ProcessStartInfo("dotnet", "SchemaGen.dll") { WorkingDirectory = dir, RedirectStandardOutput = true });
            // Standard output is read to the end before WaitForExit, so a full pipe buffer cannot
            // block the child while the parent waits.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(fails ? 1 : 0, process.ExitCode);
            // An exception in the output is expected exactly when the run is expected to fail, so
            // an unexpected exception in a passing run also fails the test.
            Assert.Equal(fails, output.Contains("Exception"));
            return output;
        }
    }
}
