using System;
using System.Collections.Generic;
using System.Linq;

namespace Dazzle.PNAgent.Parsing
{
    /// <summary>
    /// An app's description as its store gives it, taken apart: the text for the user, the
    /// keywords, and the properties ("Name=Value" keywords).
    /// </summary>
    public class ParsedDescription
    {
        public string Description;

        /// <summary>
        /// The plain keywords, each followed by ';', e.g. "Office;IsGotoAssist;"; null when none.
        /// </summary>
        public string Keywords;

        public readonly Dictionary<string, List<string>> Properties = new Dictionary<string, List<string>>();
    }

    /// <summary>
    /// Reads descriptions of the form "text KEYWORDS:word word Name=Value": what follows KEYWORDS:
    /// is a space-separated list of keywords, where "Name=Value" sets a property.
    /// </summary>
    public class DescriptionParser : IDescriptionParser
    {
        const string KeywordsMarker = "KEYWORDS:";

        public ParsedDescription ParseDescription(string rawDescription)
        {
            var parsed = new ParsedDescription { Description = rawDescription ?? "" };
            int at = parsed.Description.IndexOf(KeywordsMarker, StringComparison.OrdinalIgnoreCase);
            if (at < 0)
                return parsed;

            var words = parsed.Description.Substring(at + KeywordsMarker.Length).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            parsed.Description = parsed.Description.Substring(0, at).Trim();
            foreach (var word in words)
            {
                int eq = word.IndexOf('=');
                if (eq > 0)
                {
                    var name = word.Substring(0, eq);
                    if (!parsed.Properties.ContainsKey(name))
                        parsed.Properties[name] = new List<string>();
                    parsed.Properties[name].Add(word.Substring(eq + 1));
                }
                else
                {
                    parsed.Keywords += word + ";";
                }
            }
            return parsed;
        }
    }
}
