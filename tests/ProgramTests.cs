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
        static readonly List<List<string>> Schema = new List<List<string>>
        {
            new List<string> { "tp_item", "아이템" },
            Column("item_id", "ItemId", "integer", key: "1"),
            Column("name", "Name", "nvarchar", "50"),
            new List<string> { "tp_user_item", "유저 아이템" },
            Column("user_id", "UserId", "bigint", key: "1"),
            Column("reg_date", "Datetime", "datetime"),
            Column("item_id", "ItemId", "integer"),
        };

        [Fact]
        public void PrintsEachTableAndWritesClassesForMasterTablesOnly()
        {
            string output = Run(Schema, out string dir);

            Assert.Equal(new[] { "item", "user_item" }, output.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()));
            string define = File.ReadAllText(Path.Combine(dir, "MasterDataDefine.cs"));
            Assert.Matches(@"public class Item\s+\{\s+public int\s+item_id; // item_id comment\s+public string\s+name; // name comment\s+\};", define);
            Assert.DoesNotContain("user_id", define);
            Assert.DoesNotContain("reg_date", define);
        }

        [Fact]
        public void MissingSchemaFileGivesNoTables()
        {
            string output = Run(null, out string dir);

            Assert.Equal("", output.Trim());
            Assert.DoesNotContain("class", File.ReadAllText(Path.Combine(dir, "MasterDataDefine.cs")));
        }

        /// <summary>
        /// Cells: name, comment, column type, domain, data type, length, primary key, foreign key.
        /// </summary>
        static List<string> Column(string name, string domain, string type, string length = "", string key = "")
        {
            return new List<string> { name, name + " comment", "NOT NULL", domain, type, length, key, "" };
        }

        static string Run(List<List<string>> rows, out string dir, string masterTables = "item", string prefix = "")
        {
            dir = Directory.CreateTempSubdirectory("schemagen").FullName;
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "S*"))
            {
                string name = Path.GetFileName(file);
                if (name.StartsWith("SchemaGen.") && !name.StartsWith("SchemaGen.Tests") || name.StartsWith("System."))
                {
                    File.Copy(file, Path.Combine(dir, name));
                }
            }
            File.WriteAllText(Path.Combine(dir, "SchemaGen.dll.config"), $@"<configuration><appSettings>
  <add key=""SourcePath"" value=""."" /><add key=""SourceFile"" value=""schema.xml"" />
  <add key=""TargetPath"" value=""."" /><add key=""TablePrefix"" value=""{prefix}"" />
  <add key=""MasterTargetPath"" value=""."" /><add key=""MasterTableList"" value=""{masterTables}"" />
</appSettings></configuration>");
            if (rows != null)
            {
                using (var stream = File.Create(Path.Combine(dir, "schema.xml")))
                {
                    new XmlSerializer(typeof(List<List<string>>)).Serialize(stream, rows);
                }
            }

            var process = Process.Start(new ProcessStartInfo("dotnet", "SchemaGen.dll") { WorkingDirectory = dir, RedirectStandardOutput = true });
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
            Assert.DoesNotContain("Exception", output);
            return output;
        }
    }
}
