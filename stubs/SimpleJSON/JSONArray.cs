// Stands in for SimpleJSON's JSONArray: a JSON array.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> items = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get { return aIndex >= 0 && aIndex < items.Count ? items[aIndex] : new JSONMissing(this, aIndex); }
            set
            {
                if (aIndex >= 0 && aIndex < items.Count) items[aIndex] = Adopt(value, null, aIndex);
                else items.Add(Adopt(value, null, items.Count));
            }
        }

        // A key on an array reads as missing; writing by key appends.
        public override JSONNode this[string aKey]
        {
            get { return new JSONMissing(this, aKey); }
            set { items.Add(Adopt(value, null, items.Count)); }
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0) sb.Append(',');
                items[i].Write(sb);
            }
            sb.Append(']');
        }
    }
}
