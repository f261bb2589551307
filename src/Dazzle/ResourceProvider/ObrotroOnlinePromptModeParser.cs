using System.Collections.Generic;
using System.Linq;
using Dazzle.Model;
using Dazzle.DB;

namespace Dazzle.ResourceProvider
{
    public static class ObrotroOnlinePromptModeParser
    {
        public const string OBROTRO_ONLINE_PROMPT_MODE_PROPERTY_KEY = "ObrotroOnlinePromptMode";
        
        /// <summary>
        /// Parses the specified values in the contents of the description field into a ObrotroOnlinePromptMode value
        /// </summary>
        /// <param name="values">The value to parse. This should be the value coming from a Description field's property bag</param>
        /// <returns>The ObrotroOnlinePromptMode configuration setting if specified; null if not specified (or an unknown value is specified)</returns>
        public static ObrotroOnlinePromptMode? ParseFromDescriptionFieldProperty(IEnumerable<string> values, TraceModule trace)
        {
            ObrotroOnlinePromptMode? toReturn = null;
            if (values != null && values.Any ( ))
            {
                string val = values.First ( );
                switch (val)
                {
                    case "None":
                        return ObrotroOnlinePromptMode.NoPrompt;
                    case "FreeTrial":
                        return ObrotroOnlinePromptMode.FreeTrial;
                    case "Corporate":
                        return ObrotroOnlinePromptMode.Corporate;
                    default:
                        // trace is only dereferenced here, so a null trace throws only when the
                        // value is unrecognised.
                        trace.Error("GoToMeetingPrompt property has an undefined value ({0}). It will be treated as not specified.",
                            val);
                        return toReturn;
                }
            }
            else
            {
                return toReturn;
            }
        }        
    }
}
