/*
 * Base of every generator: it owns the output writer and a tab-based indent level shared by all
 * writing helpers. A subclass must set FilePath before it writes anything.
 */
using System.IO;
using System.Text;

namespace SchemaGen
{
    public abstract class Generator
    {
        protected System.IO.StreamWriter _out;
        /// <summary>
        /// Each assignment opens a new UTF-8 writer that overwrites the file, and AutoFlush pushes
        /// every write to disk at once.
        /// </summary>
        public string FilePath { set { _out = new System.IO.StreamWriter(value, false, Encoding.UTF8); _out.AutoFlush = true; } }
        public System.IO.StreamWriter Stream
        {
            get
            {
                return _out;
            }
        }
        /// <summary>
        /// Counts leading tabs. UnIndent can take it below zero, and a negative value writes no
        /// tabs.
        /// </summary>
        private int _indent = 0;
        public int CurrentIndent { get{ return _indent; } }

        public void InitIndent(int indent)
        {
            _indent = indent;
        }
        public int Indent(int count = 1) { _indent += count; return _indent; }
        public int UnIndent(int count = 1) { _indent -= count; return _indent; }
        public void NewLine(int count = 1) { for (int i = 0; i < count; i++) { _out.WriteLine(""); } }
        public void Append(string str) { _out.Write(str); }
        /// <summary>
        /// Writes no newline, so Append can finish the same line.
        /// </summary>
        public void LineS(string line) { for (int i = 0; i < _indent; i++) { _out.Write("\t"); } _out.Write(line); }
        public void Line(string line) { for (int i = 0; i < _indent; i++) { _out.Write("\t"); } _out.WriteLine(line); }
        /// <summary>
        /// With one argument, Line(string) is chosen over this overload, so lone braces pass
        /// through unchanged. Here a literal brace must be doubled, as in "{{".
        /// </summary>
        public void Line(string format, params object[] args) { for (int i = 0; i < _indent; i++) { _out.Write("\t"); } _out.WriteLine(string.Format(format, args)); }
        public string Quote(string line) { return ("\"") + line + ("\""); }
        public void LineQ(string line) { for (int i = 0; i < _indent; i++) { _out.Write("\t"); } _out.WriteLine("\"" + line + "\""); }

        public abstract void Generate();
    }

}
