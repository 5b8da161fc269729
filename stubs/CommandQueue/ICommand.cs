// Stand-in for the host's Torrimex.Navsuite.CommandQueue: the command a client hands to a server
// facade (model server, data cache, radar server) to be executed there.
using System.Linq;

namespace Torrimex.Navsuite.CommandQueue
{
  public interface ICommand
  {
  }

  public static class CommandExtensions
  {
    // Appends a further step (action and its arguments) to a multi-step command.
    public static void Next(this ICommand cmd, params object[] args)
    {
      MultiCommand multi = cmd as MultiCommand;
      if (multi == null)
      {
        throw new System.NotSupportedException(cmd.GetType().Name + " takes no further steps");
      }
      multi.AddStep(args);
    }
  }

  // A command made of steps, each an action and its arguments, executed in order.
  public abstract class MultiCommand : ICommand
  {
    private readonly System.Collections.Generic.List<object[]> _Steps = new System.Collections.Generic.List<object[]>();

    // The first step: the action, then its arguments (a null array standing for one null argument).
    protected MultiCommand(object action, object[] args)
    {
      _Steps.Add(new[] { action }.Concat(args ?? new object[] { null }).ToArray());
    }

    internal void AddStep(object[] args)
    {
      _Steps.Add(args);
    }

    public System.Collections.Generic.IList<object[]> Steps
    {
      get { return _Steps; }
    }
  }
}
