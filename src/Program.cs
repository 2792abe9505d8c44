/*
 * Reads a list of string rows from the XML file named by the SourcePath and SourceFile settings
 * and turns them into table and domain descriptions held by the TableInfoContainer singleton. It
 * then runs a fixed series of generators over them: a header and a source generator for each
 * table, then the domain and query-table generators for all tables. Last, the tables whose names
 * are keys of AppConfig.masterTables go to the master-table generators. The container must be
 * filled through Items and Initialize before its Get methods are used, because those return the
 * lists built there.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace SchemaGen
{
    class Program
    {
        static void Main(string[] args)
        {
            string path = ConfigurationManager.AppSettings["SourcePath"];
            string fname = ConfigurationManager.AppSettings["SourceFile"];
            // Path.Combine throws ArgumentNullException when either setting is missing, and this
            // runs before the try, so the handler below does not catch that case.
            string source_file = Path.Combine(path, fname);
            DataReader reader = new XmlDataReader();

            AppConfig.Initialize();

            try
            {
                var container = TableInfoContainer.Instance;
                container.Items = reader.Read(source_file);
                container.Initialize();

                // Tables
                foreach (var info in container.GetTableInfos())
                {
                    var helper = new TableHelper(info);
                    Console.WriteLine(helper.TableName);
                    new HdrTableInfoGenerator(info).Generate();
                    new CppTableInfoGenerator(info).Generate();
                }

                new HdrDomainInfoGenerator(container.GetDomainInfos()).Generate();
                new QueryTableHeaderGenerator(container.GetTableInfos()).Generate();
                new QueryTableSourceGenerator(container.GetTableInfos()).Generate();

                // MasterTable
                List<TableInfo> table_infos = new List<TableInfo>();
                foreach (var info in container.GetTableInfos())
                {
                    var helper = new TableHelper(info);
                    string table_name = helper.TableName;
                    // The lookup uses the name after TableInfoContainer removed "tp_", so a source
                    // table tp_item is matched by the key item.
                    if(AppConfig.masterTables.ContainsKey(table_name))
                    {
                        table_infos.Add(info);
                    }
                }

                new MasterDataTypeCSharpGenerator(table_infos).Generate();
                new MasterTableCSharpGenerator(table_infos).Generate();
                new MasterTableHeaderGenerator(table_infos).Generate();
                new MasterTableSourceGenerator(table_infos).Generate();
            }
            catch (System.Exception e)
            {
                // Any failure while reading or generating is printed, and the tool exits with 1.
                Console.WriteLine(e.ToString());
                Environment.ExitCode = 1;
            }
        }
    }

    class XmlDataReader : DataReader
    {
        public override List<List<string>> Read(string path)
        {
            if (!File.Exists(path))
            {
                // A missing file yields no rows, so the container holds no tables and every
                // generator gets an empty sequence.
                return new List<List<string>>();
            }

            XmlSerializer serializer = new XmlSerializer(typeof(List<List<string>>));
            XmlReaderSettings settings = new XmlReaderSettings();
            // Prohibit makes a DOCTYPE in the file raise XmlException, and a null resolver keeps
            // external resources from being fetched.
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            // The reader takes the raw bytes, so the byte order mark or the XML declaration decides
            // the encoding.
            using (FileStream fs = File.OpenRead(path))
            using (XmlReader xr = XmlReader.Create(fs, settings))
            {
                // Malformed XML makes Deserialize throw InvalidOperationException, which Main
                // catches.
                return serializer.Deserialize(xr) as List<List<string>>;
            }
        }
    }
}
