/*
 * Provides two ISearch filters for finding shapes on the canvas, one by symbol ID together with
 * symbol type and one by the shape's own runtime type.
 */
using System;
using Torrimex.Navsuite.UICanvas;
using static Torrimex.Navsuite.UICanvas.Layer;

namespace Torrimex.Navsuite.SharedLocalModules
{
    public class SearchBySymbolIdentity : ISearch
    {
        private readonly string _ID;
        private readonly Type _Type;

        public SearchBySymbolIdentity(string id, Type type)
        {
            _ID = id;
            _Type = type;
        }

        public bool Match(IShape shape)
        {            
            var symbolIdentity = shape as ISymbolIdentity;
            if (symbolIdentity == null)
                return false;

            // Shapes that do not implement ISymbolIdentity never match. The ID comparison is
            // case-sensitive.
            return _ID.Equals(symbolIdentity.SymbolID) && symbolIdentity.SymbolType.Equals(_Type);
        }
    }

    public class SearchBySymbolType : ISearch
    {
        private readonly Type _Type;

        public SearchBySymbolType(Type type)
        {
            _Type = type;
        }

        public bool Match(IShape shape)
        {
            // Requires an exact type match, so subclasses of _Type do not match.
            return shape.GetType().Equals(_Type);
        }
    }
}
