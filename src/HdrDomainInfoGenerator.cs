using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace SchemaGen
{
    class HdrDomainInfoGenerator : Generator
    {
        IEnumerable<DomainInfo> domainInfos;

        public HdrDomainInfoGenerator(IEnumerable<DomainInfo> domainInfos)
        {
            this.domainInfos = domainInfos;

            string path = ConfigurationManager.AppSettings["TargetPath"];

            FilePath = Path.Combine(path, "Domain.h");
        }

        public override void Generate()
        {
            Line("#pragma once");

            NewLine();

            Line("#include <cstdint>");

            NewLine();

            foreach (var info in domainInfos)
            {
                // The {0,-30} format left-aligns the domain name in 30 characters so the types
                // form a column.
                Line(string.Format("#define {0,-30} {1}", info.Domain, GetCppType(info)));
            }
        }

        /// <summary>
        /// Compares the lowercased type name. char, varchar and nvarchar all become wchar_t with
        /// the declared length, so varchar of length 20 gives Domain&lt;wchar_t,20&gt;. datetime
        /// becomes a fixed char buffer of 32. Any type not listed returns an empty string, which
        /// leaves the define with no value.
        /// </summary>
        private string GetCppType(DomainInfo info)
        {
            if(info.DataType.ToLower() == "integer")
                return "teca::db::Domain<int,0>";
            else if(info.DataType.ToLower() == "varchar" || info.DataType.ToLower() == "char")
                return string.Format("teca::db::Domain<wchar_t,{0}>", info.DataTypeLength);
            else if (info.DataType.ToLower() == "nvarchar")
                return string.Format("teca::db::Domain<wchar_t,{0}>", info.DataTypeLength);
            else if (info.DataType.ToLower() == "datetime")
                return "teca::db::Domain<char, 32>";
            else if (info.DataType.ToLower() == "smallint")
                return "teca::db::Domain<short, 0>";
            else if (info.DataType.ToLower() == "tinyint")
                return "teca::db::Domain<unsigned char,0>";
            else if (info.DataType.ToLower() == "bigint")
                return "teca::db::Domain<int64_t,0>";
            else if (info.DataType.ToLower() == "float")
                return "teca::db::Domain<float,0>";

            return "";
        }
    }
}
