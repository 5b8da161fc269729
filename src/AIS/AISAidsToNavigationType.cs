/*
 * Enumerates aid-to-navigation kinds as byte values numbered implicitly from zero, so declaration
 * order fixes every value and a raw byte casts straight onto a member.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules.AIS
{
    [Obfuscation(Feature = "renaming")]
    public enum AISAidsToNavigationType : byte
    {
        /// <summary>
        /// Zero, which is also the value of any unassigned field of this type.
        /// </summary>
        NotAvailable,
        /// <summary>
        /// Fixed kinds take values 1 to 15, e.g. FixedAidsToNavigation3 is 3.
        /// </summary>
        FixedAidsToNavigation1,
        FixedAidsToNavigation2,
        FixedAidsToNavigation3,
        FixedAidsToNavigation4,
        FixedAidsToNavigation5,
        FixedAidsToNavigation6,
        FixedAidsToNavigation7,
        FixedAidsToNavigation8,
        FixedAidsToNavigation9,
        FixedAidsToNavigation10,
        FixedAidsToNavigation11,
        FixedAidsToNavigation12,
        FixedAidsToNavigation13,
        FixedAidsToNavigation14,
        FixedAidsToNavigation15,
        /// <summary>
        /// Floating kinds follow at 16 to 31, so FloatingAidsToNavigationN equals N + 15; inserting
        /// a member above shifts all later values.
        /// </summary>
        FloatingAidsToNavigation1,
        FloatingAidsToNavigation2,
        FloatingAidsToNavigation3,
        FloatingAidsToNavigation4,
        FloatingAidsToNavigation5,
        FloatingAidsToNavigation6,
        FloatingAidsToNavigation7,
        FloatingAidsToNavigation8,
        FloatingAidsToNavigation9,
        FloatingAidsToNavigation10,
        FloatingAidsToNavigation11,
        FloatingAidsToNavigation12,
        FloatingAidsToNavigation13,
        FloatingAidsToNavigation14,
        FloatingAidsToNavigation15,
        FloatingAidsToNavigation16,
    };
}
