/*
 * Safety message extending IAISData, so it also carries Update(object) and a string ID; Guid is
 * read-only while the rest, including the enum-typed repeat, retransmit and transceiver fields,
 * can be set.
 */
using System;
using Torrimex.Navsuite.Geo;
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    // Summary description for IAISSafetyMessage.
    [Obfuscation(Feature = "renaming")]
    public interface IAISSafetyMessage : IAISData
    {
        Guid Guid { get; }
        DateTime UpdateTime { get; set; }

        string MessageID { get; set; }
        string DestinationID { get; set; }
        AISRepeatIndicator AISRepeatIndicator { get; set; }
        AISRetransmitFlag AISRetransmitFlag { get; set; }
        AISTransceiverInformation AISTransceiverInformation { get; set; }
        string SafetyRelatedText { get; set; }
    }
}
