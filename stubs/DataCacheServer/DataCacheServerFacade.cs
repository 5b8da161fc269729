// Stand-in for the host's Torrimex.Navsuite.DataCacheServer: executes track commands on the
// in-memory track store and publishes what they change.
using System;
using Torrimex.Navsuite.CommandQueue;

namespace Torrimex.Navsuite.DataCacheServer
{
  public static class DataCacheServerFacade
  {
    public static object ExecuteCommand(ICommand cmd)
    {
      return CommandExecutor.Execute(cmd);
    }

    public static object TryExecuteCommand(ICommand cmd, out Exception exception)
    {
      return CommandExecutor.TryExecute(cmd, out exception);
    }
  }
}
