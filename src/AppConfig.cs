/*
 * Reads the MasterTableList app setting, splits it on '|', and records each name in the static
 * masterTables dictionary with the value true.
 */
using System;
using System.Configuration;
using System.Collections.Generic;

namespace SchemaGen
{
    class AppConfig
    {
        public static Dictionary<string, bool> masterTables = new Dictionary<string, bool>();

        public static void Initialize()
        {
            var masterTableList = ConfigurationManager.AppSettings["MasterTableList"];
            foreach(var masterTable in masterTableList.Split('|'))
            {
                // Assigning through the indexer instead of calling Add means a name that appears
                // twice is simply set again and raises no exception.
                masterTables[masterTable] = true;
            }
        }
    }
}
