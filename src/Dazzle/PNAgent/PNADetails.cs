/*
 * Bit flags naming each resource detail: icons at four sizes, a legacy icon, raw icon encodings,
 * basic details, file types and offline mode. They track what is already known and what must still
 * be fetched from the network.
 */
using System;

namespace Dazzle.PNAgent
{
    /// <summary>
    /// Bitwise enum of details we know about a resource, and the set of details we might need to get from
    /// the network.
    /// </summary>
    [Flags]
    internal enum PNADetails : uint
    {
        None = 0,
        Icon16 = 2,
        Icon32 = 4,
        Icon48 = 8,
        Icon256 = 16,
        LegacyIcon = 1,
        BasicDetails = 32,
        FileTypes = 64,

        RawIcon16 = 128,
        RawIcon32 = 256,
        RawIcon48 = 512,

        RadeOfflineMode = 1024,


        AllIcons = Icon16 | Icon32 | Icon48 | Icon256,
        AllRawIcons = RawIcon16 | RawIcon32 | RawIcon48,

        /// <summary>
        /// All sets every bit from 0 through 10, giving the value 2047.
        /// </summary>
        All = Icon16 | Icon32 | Icon48 | Icon256 | BasicDetails | FileTypes | LegacyIcon | RawIcon16 | RawIcon32 | RawIcon48 | RadeOfflineMode
    }
}
