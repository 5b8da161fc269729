// Stand-in for the host's Torrimex.Toolkit.Collections DoActionPerItems: runs an action on every
// item of a snapshot of a collection that matches a condition. The snapshot is taken under the
// collection's own lock, the one src's lists take when they change.
using System;
using System.Collections.Generic;

namespace Torrimex.Toolkit.Collections
{
  public static class DoActionPerItems<T>
  {
    public static void Execute<TKey>(IDictionary<TKey, T> items, Predicate<T> condition, Action<T> action)
    {
      Execute(items, items == null ? null : items.Values, condition, action);
    }

    public static void Execute(IEnumerable<T> items, Predicate<T> condition, Action<T> action)
    {
      Execute(items, items, condition, action);
    }

    private static void Execute(object owner, IEnumerable<T> items, Predicate<T> condition, Action<T> action)
    {
      if (items == null)
      {
        return;
      }
      List<T> snapshot;
      lock (owner)
      {
        snapshot = new List<T>(items);
      }
      foreach (T item in snapshot)
      {
        if (condition == null || condition(item))
        {
          action(item);
        }
      }
    }
  }
}
