// Stand-in for the SimpleJSON library (JSON, JSONNode, JSONArray), written from the calls in
// src/; not SimpleJSON's code. The parsing itself is done by System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>
        /// Parses a JSON text; throws a JsonException when it is not valid JSON.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            using (JsonDocument document = JsonDocument.Parse(aJSON))
            {
                return JSONNode.From(document.RootElement.Clone());
            }
        }
    }

    /// <summary>
    /// One JSON value. Reading a key that is not there gives an empty node, whose AsInt is 0 and
    /// AsArray null.
    /// </summary>
    public class JSONNode
    {
        private readonly JsonElement element;
        private readonly bool exists;

        internal JSONNode(JsonElement element, bool exists)
        {
            this.element = element;
            this.exists = exists;
        }

        internal static JSONNode From(JsonElement element)
        {
            if (element.ValueKind == JsonValueKind.Array)
            {
                return new JSONArray(element);
            }
            return new JSONNode(element, true);
        }

        public JSONNode this[string aKey]
        {
            get
            {
                JsonElement child;
                if (exists && element.ValueKind == JsonValueKind.Object && element.TryGetProperty(aKey, out child))
                {
                    return From(child);
                }
                return new JSONNode(default(JsonElement), false);
            }
        }

        public JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        /// <summary>
        /// The value as a whole number: numbers are cut towards zero, number strings are parsed,
        /// anything else is 0.
        /// </summary>
        public int AsInt
        {
            get
            {
                if (!exists)
                {
                    return 0;
                }
                double number;
                if (element.ValueKind == JsonValueKind.Number)
                {
                    return (int)element.GetDouble();
                }
                if (element.ValueKind == JsonValueKind.String &&
                    double.TryParse(element.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    return (int)number;
                }
                return 0;
            }
        }
    }

    /// <summary>
    /// A JSON array; foreach gives its items in order.
    /// </summary>
    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        private readonly List<JSONNode> items = new List<JSONNode>();

        internal JSONArray(JsonElement element) : base(element, true)
        {
            foreach (JsonElement item in element.EnumerateArray())
            {
                items.Add(From(item));
            }
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
