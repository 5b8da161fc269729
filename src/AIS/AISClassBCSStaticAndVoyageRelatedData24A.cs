/*
 * Holds a user ID, name and repeat indicator, and sets no message ID or bit count.
 */
using System;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    public class AISClassBCSStaticAndVoyageRelatedData24A : AISData
    {
        public byte AISMessageId;
        public AISRepeatIndicator AISRepeatIndicator;
        public UInt32 UserID;
        public string Name;
    }
}
