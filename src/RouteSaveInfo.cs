using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.Data.GlobalData;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.RoutesTracks;
using Torrimex.Toolkit.LanguageTranslation;

namespace Torrimex.Navsuite.SharedLocalModules
{
    /// <summary>
    /// On save, specifies the type and guid of the route
    /// where both the guid of the route is optional.
    /// That is, either or both of the type and guid must be included.
    /// </summary>
    public class RouteSaveInfo
    {
        /// <summary>   Type of the route. </summary>
        public RouteType RouteType;
        /// <summary>   Identifier for the guid. </summary>
        public System.Guid ID;

        /// <summary>
        /// Constructs a <see cref="RouteSaveInfo"/>.
        /// </summary>
        /// 
        /// <param name="type">     Type of the. </param>
        /// <param name="id">       The identifier. </param>
        ///-------------------------------------------------------------------------------------------------

        public RouteSaveInfo(RouteType type, System.Guid id)
        {
            // The id is stored as given, with no check.
            RouteType = type;
            ID = id;
        }

        /// <summary>
        /// Constructs a <see cref="RouteSaveInfo"/>.
        /// </summary>
        /// 
        /// <param name="type">     Type of the. </param>
        ///-------------------------------------------------------------------------------------------------

        public RouteSaveInfo(RouteType type)
        {
            // ID is not assigned and keeps the field's default.
            RouteType = type;
        }
    } // End class RouteSaveInfo
} // End namespace Torrimex.Navsuite.SharedLocalModules
