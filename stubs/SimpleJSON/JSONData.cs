// Stands in for SimpleJSON's JSONData: a leaf holding its value as text.
using System.Text;

namespace SimpleJSON
{
    public class JSONData : JSONNode
    {
        private readonly string value;

        public JSONData(string aValue)
        {
            // A null value becomes empty text here, whereas SimpleJSON's JSONData keeps null.
            value = aValue ?? "";
        }

        public override string Value { get { return value; } }

        internal override void Write(StringBuilder sb)
        {
            Quote(sb, value);
        }
    }
}
