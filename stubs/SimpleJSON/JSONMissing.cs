// Stands in for SimpleJSON's lazy "missing" node: what a read of an absent key or index gives.
using System.Text;

namespace SimpleJSON
{
    // Reads through it give more missing nodes and change nothing. The first write through it makes the
    // containers up to the nearest real ancestor (objects for string keys, arrays for int indexes) and attaches them.
    public class JSONMissing : JSONNode
    {
        private readonly JSONNode parent;
        private readonly string key;
        private readonly int index;

        internal JSONNode Made { get; private set; }

        internal JSONMissing()
        {
        }

        internal JSONMissing(JSONNode aParent, string aKey)
        {
            parent = aParent;
            key = aKey ?? "";
        }

        internal JSONMissing(JSONNode aParent, int aIndex)
        {
            parent = aParent;
            index = aIndex;
        }

        internal override bool IsMissing { get { return Made is null; } }

        public override JSONNode this[string aKey]
        {
            get { return Made is not null ? Made[aKey] : new JSONMissing(this, aKey); }
            set { Make(true)[aKey] = value; }
        }

        public override JSONNode this[int aIndex]
        {
            get { return Made is not null ? Made[aIndex] : new JSONMissing(this, aIndex); }
            set { Make(false)[aIndex] = value; }
        }

        public override string Value { get { return Made is not null ? Made.Value : ""; } }

        public override string ToString()
        {
            return Made is not null ? Made.ToString() : "";
        }

        // Inside a container a missing node is written as JSON null (Parse reads that back as missing).
        internal override void Write(StringBuilder sb)
        {
            if (Made is not null) Made.Write(sb);
            else sb.Append("null");
        }

        public override int GetHashCode()
        {
            return 0;
        }

        private JSONNode Make(bool asObject)
        {
            if (Made is not null) return Made;
            JSONNode p = parent is JSONMissing pm ? pm.Make(key != null) : parent;
            if (p is not null)
            {
                JSONNode found = key != null ? p[key] : p[index];
                if (found is JSONClass || found is JSONArray) return Made = found;
            }
            JSONNode made = asObject ? new JSONClass() : new JSONArray();
            if (p is not null)
            {
                if (key != null) p[key] = made;
                else p[index] = made;
            }
            return Made = made;
        }
    }
}
