/*
 * Declares small contracts for nudging a view's centre in four directions and for attaching,
 * detaching or querying a PPI.
 */
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules
{
    public interface IMoveCenter
    {
        void CenterMoveRight();
        void CenterMoveLeft();
        void CenterMoveUp();
        void CenterMoveDown();
    }

    public interface IPPIAttachDetach
    {
        void AttachPPI();
        void DetachPPI();
        bool IsPPIActive();
    }

   
}
