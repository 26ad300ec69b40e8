// Stands in for SimpleJSON's JSONNode, the base of every node (written from the game's callers, see notes/simplejson.md).
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
        // Reading a key or index that is not there gives a missing node; writing to a plain node does nothing.
        public virtual JSONNode this[string aKey] { get { return new JSONMissing(this, aKey); } set { } }
        public virtual JSONNode this[int aIndex] { get { return new JSONMissing(this, aIndex); } set { } }

        // The text of a leaf; "" for objects, arrays and missing nodes.
        public virtual string Value { get { return ""; } }

        public int AsInt
        {
            get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; }
        }

        public bool AsBool
        {
            get { bool b; string s = Value; return bool.TryParse(s, out b) ? b : !string.IsNullOrEmpty(s); }
        }

        internal virtual bool IsMissing { get { return false; } }

        // Writes this node as compact JSON.
        internal abstract void Write(StringBuilder sb);

        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        public static implicit operator JSONNode(string s)
        {
            return s == null ? (JSONNode)new JSONMissing() : new JSONData(s);
        }

        public static implicit operator string(JSONNode d)
        {
            return d is null || d.IsMissing ? null : d.Value;
        }

        // A missing node equals null (and any other missing node); real nodes compare by reference.
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aNone = a is null || a.IsMissing;
            bool bNone = b is null || (b is JSONNode n && n.IsMissing);
            return aNone && bNone;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        // A node about to be stored in a container: null and missing nodes become a missing placeholder
        // of that container (written as JSON null); a missing node that was written to stores what it made.
        internal JSONNode Adopt(JSONNode value, string key, int index)
        {
            if (value is JSONMissing m)
            {
                if (m.Made is not null) return m.Made;
                value = null;
            }
            if (value is null) return key != null ? new JSONMissing(this, key) : new JSONMissing(this, index);
            return value;
        }

        internal static void Quote(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
