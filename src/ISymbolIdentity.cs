using System;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// This is an objet identity interface which tell us:
    /// 1. The symbol identity of the radar symbols that are drawn.
    ///    You can use SymbolID to retrieve the respective user object from backend.
    /// 2. The type of the instance. You can use this to identify between different
    ///    types of shapes.
    /// </summary>
    public interface ISymbolIdentity
    {
        /// <summary>
        /// This is the guid of the shape sent from backend.
        /// </summary>
        string SymbolID { get; }

        /// <summary>
        /// This is the type of the instance in which the shape is in.
        /// </summary>
        Type SymbolType { get; }    
    }
}
