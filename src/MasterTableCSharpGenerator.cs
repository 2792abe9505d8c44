/*
 * Writes MasterTableBase.cs, a Unity class that reads an encrypted master JSON file, decrypts it
 * once, and caches the text. For each table it declares a Dictionary, a getter that loads the
 * table on first use, and a load function that deserializes that table's JSON array into the
 * dictionary. The tables are walked twice, once for the dictionary fields and once for the getters
 * and loaders, and the class name ties the names together: m_dic_, get_ and load_ all end in
 * helper.ClassName.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace SchemaGen
{
    class MasterTableCSharpGenerator : Generator
    {
        IEnumerable<TableInfo> tableInfos;

        public MasterTableCSharpGenerator(IEnumerable<TableInfo> tableInfos)
        {
            this.tableInfos = tableInfos;

            string path = ConfigurationManager.AppSettings["MasterTargetPath"];

            FilePath = Path.Combine(path, "MasterTableBase.cs");
        }

        public override void Generate()
        {

            Line("using UnityEngine;");
            Line("using System;");
            Line("using System.Collections.Generic;");
            Line("using System.IO;");
            Line("using Newtonsoft.Json;");
            Line("using Newtonsoft.Json.Linq; ");
            NewLine();

            Line("namespace db {");
            NewLine();

            Indent();
            //class 선언
            Indent();
            Line("public class MasterTableBase  : SingtonMonohehaviour<MasterTable>");
            Line("{");

            Indent();

            // The emitted LoadJson reads and decrypts the file only while this field is empty, so
            // every load_ call after the first reuses the decrypted text.
            Line("string _decryptedString = string.Empty;");
            NewLine();
            Line("private void LoadJson()");
            Line("{");
            Indent();

            Line("if (_decryptedString == string.Empty)");
            Line("{");
            Indent();
            Line("string masterJson = File.ReadAllText(Application.dataPath + GameDefine.MASTER_JSON_PATH);");
            Line("_decryptedString = AESCrypto.AESDecrypt128(masterJson);");

            UnIndent();
            Line("}");
            UnIndent();

            Line("}");

            NewLine();

            foreach (TableInfo tableInfo in tableInfos)
            {
                TableHelper helper = new TableHelper(tableInfo);

                // The ClassName argument is used twice, as the value type and as the field suffix.
                Line("Dictionary<{0}, {1}> m_dic_{1} = new Dictionary<{0}, {1}>();", helper.DicKey, helper.ClassName);
            }

            UnIndent();
            NewLine();

            foreach (TableInfo tableInfo in tableInfos)
            {
                TableHelper helper = new TableHelper(tableInfo);

                Indent();

                Line("public {0} get_{1}({2})", helper.ClassName, helper.ClassName, helper.KeyParams);
                Line("{");

                Indent();

                // A single key column indexes the dictionary directly, while several are wrapped
                // in Tuple.Create. The same choice is made in Load_Function, so lookups use the
                // key shape the loader stored.
                if (helper.GetKeyColumnInfos().Count == 1)
                {
                    // The emitted getter loads only while the dictionary is empty. After that, a
                    // missing key makes the Dictionary indexer throw KeyNotFoundException.
                    Line("if(m_dic_{0}.Count == 0) {{", helper.ClassName);
                    Indent();
                    Line("load_{0}();", helper.ClassName);
                    UnIndent();
                    Line("}");

                    Line("return m_dic_{0}[{1}];", helper.ClassName, helper.MakeTuplePrimaryKeyParams(""));
                }
                else
                {
                    Line("if(m_dic_{0}.Count == 0) {{", helper.ClassName);
                    Indent();
                    Line("load_{0}();", helper.ClassName);
                    UnIndent();
                    Line("}");

                    Line("return m_dic_{0}[Tuple.Create({1})];", helper.ClassName, helper.MakeTuplePrimaryKeyParams(""));
                }

                UnIndent();
                Line("}");
                NewLine();

                UnIndent();

                Indent();

                Load_Function(helper);

                UnIndent();
                NewLine();
            }

            Line("};");
            NewLine();
            Line("}");
        }
        /// <summary>
        /// Writes load_ for one table. The emitted code parses the decrypted JSON, takes the array
        /// stored under the lowercased table name, deserializes each element into the row class,
        /// and stores it under its key, overwriting any earlier row with the same key.
        /// </summary>
        private void Load_Function(TableHelper h)
        {
            //리스트당 Load_** 생성
            Line("void load_{0}()", h.ClassName);
            Line("{");
            Indent();

            Line("LoadJson();");
            NewLine();
            Line("JObject jo = JObject.Parse(_decryptedString.ToString());");
            // The property is looked up by the lowercased table name, so a table named "Item" is
            // read from jo["item"].
            Line("var jsonStr = jo[\"{0}\"];", h.TableName.ToLower()); //파일 구분자 추가 시 별도 처리 필요

            NewLine();

            Line("JArray loaddata = JArray.Parse(jsonStr.ToString());");
            Line("foreach (JObject jobj in loaddata)");
            Line("{");

            Indent();

            Line("{0} item = JsonConvert.DeserializeObject<{1}>(jobj.ToString());", h.ClassName, h.ClassName);

            if (h.GetKeyColumnInfos().Count == 1)
            {
                Line("m_dic_{0}[{1}] = item;", h.ClassName, h.MakeTuplePrimaryKeyParams("item"));
            }
            else
            {
                Line("m_dic_{0}[Tuple.Create({1})] = item;", h.ClassName, h.MakeTuplePrimaryKeyParams("item"));
            }

            UnIndent();
            Line("}");

            UnIndent();
            Line("}");
        }
    }
}
