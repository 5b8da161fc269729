// Stand-in for the host's Torrimex.Toolkit.Collections DoActionPerItems: runs an action on every
// item of a snapshot of a collection that matches a condition.
using System;
using System.Collections.Generic;

namespace Torrimex.Toolkit.Collections
{
  public static class DoActionPerItems<T>
  {
    public static void Execute<TKey>(IDictionary<TKey, T> items, Predicate<T> condition, Action<T> action)
    {
      Execute(items == null ? null : items.Values, condition, action);
    }

    public static void Execute(IEnumerable<T> items, Predicate<T> condition, Action<T> action)
    {
      if (items == null)
      {
        return;
      }
      foreach (T item in new List<T>(items))
      {
        if (condition == null || condition(item))
        {
          action(item);
        }
      }
    }
  }
}
