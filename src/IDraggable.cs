/*
 * Lets an object report or change whether it can be dragged.
 */
namespace Torrimex.Navsuite.SharedLocalModules
{
    public interface IDraggable
    {
        bool IsDraggable { get; set; }
    }

}
