// Stand-in for the host's Torrimex.Navsuite.EventMediator: in-process publish/subscribe. Publish
// calls every subscribed object's methods marked [EventHandler(typeof(X))] (private and inherited
// ones included) whose X is the event's type or a base of it, spreading the event's payload
// over the method's parameters.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Torrimex.Navsuite.EventMediatorInterface;

namespace Torrimex.Navsuite.EventMediator
{
  public static class EventMediatorFacade
  {
    private sealed class Subscription
    {
      public object Target;
      public MethodInfo Method;
      public ParameterInfo[] Parameters;
      public Type EventType;
    }

    private static readonly object _Sync = new object();
    private static List<Subscription> _Subscriptions = new List<Subscription>();

    public static void Subscribe(object subscriber)
    {
      Subscribe(subscriber, false);
    }

    public static void Subscribe(object subscriber, bool flag)
    {
      if (subscriber == null)
      {
        return;
      }
      var found = new List<Subscription>();
      var seen = new HashSet<MethodInfo>();
      const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
      for (Type t = subscriber.GetType(); t != null && t != typeof(object); t = t.BaseType)
      {
        foreach (MethodInfo m in t.GetMethods(all))
        {
          // An override is called once, through the most derived declaration.
          MethodInfo baseDef = m.GetBaseDefinition();
          if (!seen.Add(baseDef))
          {
            continue;
          }
          foreach (EventHandlerAttribute a in m.GetCustomAttributes(typeof(EventHandlerAttribute), true))
          {
            found.Add(new Subscription { Target = subscriber, Method = m, Parameters = m.GetParameters(), EventType = a.EventType });
          }
        }
      }
      lock (_Sync)
      {
        var list = new List<Subscription>(_Subscriptions);
        list.RemoveAll(s => ReferenceEquals(s.Target, subscriber));
        list.AddRange(found);
        _Subscriptions = list;
      }
    }

    public static void Unsubscribe(object subscriber)
    {
      lock (_Sync)
      {
        var list = new List<Subscription>(_Subscriptions);
        list.RemoveAll(s => ReferenceEquals(s.Target, subscriber));
        _Subscriptions = list;
      }
    }

    public static void Publish(PublishableEventArgs e)
    {
      if (e == null)
      {
        return;
      }
      List<Subscription> list;
      lock (_Sync)
      {
        list = _Subscriptions;
      }
      Type type = e.GetType();
      foreach (Subscription s in list)
      {
        if (s.EventType == null || !s.EventType.IsAssignableFrom(type))
        {
          continue;
        }
        try
        {
          s.Method.Invoke(s.Method.IsStatic ? null : s.Target, Unpack(s.Parameters, e.Payload));
        }
        catch (Exception ex)
        {
          Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
          Trace.WriteLine(string.Format("EventMediator: {0}.{1} failed on {2}: {3}",
            s.Method.DeclaringType.Name, s.Method.Name, type.Name, inner));
        }
      }
    }

    private static object[] Unpack(ParameterInfo[] ps, object[] payload)
    {
      payload = payload ?? new object[0];
      var args = new object[ps.Length];
      for (int i = 0; i < ps.Length; i++)
      {
        Type pt = ps[i].ParameterType;
        bool last = i == ps.Length - 1;
        if (last && pt == typeof(object[]) && (payload.Length != ps.Length || !(payload[i] is object[] || payload[i] == null)))
        {
          // The remaining payload goes into a trailing object[] (or params) parameter, unless it
          // is already that array.
          int n = Math.Max(0, payload.Length - i);
          var rest = new object[n];
          Array.Copy(payload, i, rest, 0, n);
          args[i] = rest;
        }
        else
        {
          args[i] = Convert(i < payload.Length ? payload[i] : null, pt);
        }
      }
      return args;
    }

    private static object Convert(object value, Type type)
    {
      if (type.IsByRef)
      {
        type = type.GetElementType();
      }
      if (value == null)
      {
        return type.IsValueType ? Activator.CreateInstance(type) : null;
      }
      if (type.IsInstanceOfType(value))
      {
        return value;
      }
      Type target = Nullable.GetUnderlyingType(type) ?? type;
      if (target.IsEnum)
      {
        return Enum.ToObject(target, value);
      }
      if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
      {
        return System.Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
      }
      return value;
    }
  }
}
