/*
 * Reads the file at a path into rows of string cells.
 */
using System.Collections.Generic;

namespace SchemaGen
{
    abstract class DataReader
    {
        public abstract List<List<string>> Read(string path);
    }
}
