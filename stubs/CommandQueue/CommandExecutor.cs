// Stand-in for the host's Torrimex.Navsuite.CommandQueue: runs the commands that the stand-in
// servers (model server, data cache) execute in memory, one at a time; the events a command raises
// are published once it has finished, so that handlers may call the servers again.
using System;
using System.Collections.Generic;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;

namespace Torrimex.Navsuite.CommandQueue
{
  // A command the stand-in servers know how to execute.
  internal interface IServerCommand
  {
    object Execute();
  }

  internal static class CommandExecutor
  {
    private static readonly object _Sync = new object();
    private static List<PublishableEventArgs> _Pending;

    public static object Execute(ICommand cmd)
    {
      IServerCommand sc = cmd as IServerCommand;
      if (sc == null)
      {
        throw new NotSupportedException("Unknown command " + (cmd == null ? "null" : cmd.GetType().Name));
      }
      object result;
      List<PublishableEventArgs> raised;
      lock (_Sync)
      {
        List<PublishableEventArgs> outer = _Pending;
        _Pending = new List<PublishableEventArgs>();
        try
        {
          result = sc.Execute();
        }
        finally
        {
          raised = _Pending;
          _Pending = outer;
        }
      }
      foreach (PublishableEventArgs e in raised)
      {
        EventMediatorFacade.Publish(e);
      }
      return result;
    }

    public static object TryExecute(ICommand cmd, out Exception exception)
    {
      exception = null;
      try
      {
        return Execute(cmd);
      }
      catch (Exception ex)
      {
        exception = ex;
        return null;
      }
    }

    // Publishes an event once the running command has finished (at once outside a command).
    public static void Raise(PublishableEventArgs e)
    {
      lock (_Sync)
      {
        if (_Pending != null)
        {
          _Pending.Add(e);
          return;
        }
      }
      EventMediatorFacade.Publish(e);
    }
  }
}
