/*
 * Contract for turning a raw description string into a ParsedDescription.
 */
using System;

namespace Dazzle.PNAgent.Parsing
{
    public interface IDescriptionParser
    {
        ParsedDescription ParseDescription(String rawDescription);
    }
}
