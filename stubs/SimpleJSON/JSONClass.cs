// Stands in for SimpleJSON's JSONClass: a JSON object keeping its keys in insertion order.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONClass : JSONNode
    {
        private readonly List<string> keys = new List<string>();
        private readonly Dictionary<string, JSONNode> values = new Dictionary<string, JSONNode>();

        public JSONClass()
        {
        }

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode n;
                return aKey != null && values.TryGetValue(aKey, out n) ? n : new JSONMissing(this, aKey);
            }
            set
            {
                string key = aKey ?? "";
                if (!values.ContainsKey(key)) keys.Add(key);
                values[key] = Adopt(value, key, 0);
            }
        }

        // By index: the i-th value; writing past the end adds a value under the next free number.
        public override JSONNode this[int aIndex]
        {
            get { return aIndex >= 0 && aIndex < keys.Count ? values[keys[aIndex]] : new JSONMissing(this, aIndex); }
            set
            {
                if (aIndex >= 0 && aIndex < keys.Count)
                {
                    this[keys[aIndex]] = value;
                    return;
                }
                // Unity's SimpleJSON ignores a write to an index that is out of range; this stub
                // adds the value instead, so with keys "a" and "b", writing index 5 stores it
                // under the new key "2".
                int n = keys.Count;
                while (values.ContainsKey(n.ToString())) n++;
                this[n.ToString()] = value;
            }
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < keys.Count; i++)
            {
                if (i > 0) sb.Append(',');
                Quote(sb, keys[i]);
                sb.Append(':');
                values[keys[i]].Write(sb);
            }
            sb.Append('}');
        }
    }
}
