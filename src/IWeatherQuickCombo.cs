/*
 * Quick-combo entry exposing a read-write enabled flag and string value.
 */
using System.Reflection;

namespace Torrimex.Navsuite.SharedLocalModules
{
    [Obfuscation(Feature = "renaming")]
    public interface IWeatherQuickCombo
    {
        bool Enabled { get; set; }

        string Value { get; set; }
    }
}
