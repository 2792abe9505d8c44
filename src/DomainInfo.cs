/*
 * Pairs one domain name with its SQL data type and length.
 */
namespace SchemaGen
{
    class DomainInfo
    {
        public string Domain { get; set; }
        public string DataType { get; set; }
        public int DataTypeLength { get; set; }
    }
}
