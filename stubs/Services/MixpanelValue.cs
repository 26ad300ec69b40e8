// Stands in for the Mixpanel analytics plug-in's mixpanel.Value (event properties).
using System.Collections.Generic;

namespace mixpanel
{
    // Holds the properties set on it (or a plain string value), so an analytics stand-in can print them.
    public class Value
    {
        public readonly Dictionary<string, Value> Properties = new Dictionary<string, Value>();
        public readonly string Text;

        public Value()
        {
        }

        public Value(string text)
        {
            Text = text;
        }

        public static implicit operator Value(string text)
        {
            return new Value(text);
        }

        public Value this[string key]
        {
            get { Value v; return Properties.TryGetValue(key, out v) ? v : null; }
            set { Properties[key] = value; }
        }

        public override string ToString()
        {
            if (Properties.Count == 0) return Text ?? "";
            var parts = new List<string>();
            foreach (var p in Properties) parts.Add(p.Key + "=" + p.Value);
            return "{" + string.Join(", ", parts) + "}";
        }
    }
}
