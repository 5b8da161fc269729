using System.Reflection;
namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// This is a method pointer interface for
    /// matching the class types for the various shapes to our RadarShape Enum.
    /// </summary>
    [Obfuscation(Feature = "renaming")]
    public interface IShapeEnumMatch
    {
        /// <summary>
        /// Each shape maps to one RadarShapeEnum value, whose number sets its rendering order.
        /// </summary>
        RadarShapeEnum Match(Navsuite.UICanvas.IShape shape);
    }
}
