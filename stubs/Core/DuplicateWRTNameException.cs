// Stand-in for the host's Torrimex.Navsuite.Core: thrown by the model server when a waypoint,
// route or track is given a name another one already has.
using System;

namespace Torrimex.Navsuite.Core
{
  [Serializable]
  public class DuplicateWRTNameException : Exception
  {
    public DuplicateWRTNameException(string name)
      : base("Name already in use: " + name)
    {
    }
  }
}
