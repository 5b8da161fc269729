// Stand-in for the host's Torrimex.Navsuite.ModelServer: executes commands on the in-memory model
// (routes, user objects, voyage, anchor, chart settings, alarms) and publishes what they change.
using System;
using Torrimex.Navsuite.CommandQueue;

namespace Torrimex.Navsuite.ModelServer
{
  public static class ModelServerFacade
  {
    // Throws what the command throws.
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
