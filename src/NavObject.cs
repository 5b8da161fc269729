using System;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.NSData;
using Torrimex.Navsuite.NSRadarServer;
using Torrimex.Navsuite.RoutesTracks;
using Torrimex.Toolkit.ExceptionManagement;
using Quasaren.Navsuite.Common.Geo;
using Quasaren.Navsuite.Common.NSData;
using Quasaren.Data;

namespace Torrimex.Navsuite.SharedLocalModules
{
  /// <summary>
  /// Base for navigation objects. It is serializable so an instance can be copied as data along
  /// with its name, times, position and id. Each subclass decides how Position and TimeModified are
  /// stored and exposed.
  /// </summary>
  [Serializable]
  public abstract class NavObject
  {
    #region Field members
    #region Name
    protected String _Name;
    #endregion Name

    #region Creation Time
    /// <summary>
    /// The time this object was created in this comp
    /// </summary>
    protected DateTime _TimeCreated;
    #endregion Creation Time

    #region Modification Time
    /// <summary>
    /// Time Modified is used by OLE drop data objects to check if this object has been modified.
    /// </summary>
    protected DateTime _TimeModified;
    #endregion Modification Time

    #region Position
    /// <summary>
    /// The position
    /// </summary>
    protected GlobePoint _Position;
    #endregion Position

    #region Id
    /// <summary>
    /// The unique id
    /// </summary>
    protected Guid _ID;
    #endregion Id
    #endregion Field members

    #region Properties
    #region TimeModified
    /// <summary>
    /// The Time this object was last modified
    /// </summary>
    public abstract DateTime TimeModified { get; }
    #endregion TimeModified

    #region Position
    /// <summary>
    /// The position
    /// </summary>
    public abstract GlobePoint Position { get; set; }
    #endregion Position
    #endregion Properties
  }
}
