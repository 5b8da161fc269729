// Stand-in for the host's Torrimex.Toolkit.DisposableBase: base class whose Dispose disposes every
// field marked [Disposable] (private and inherited ones included).
using System;
using System.Reflection;

namespace Torrimex.Toolkit.DisposableBase
{
  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
  public sealed class DisposableAttribute : Attribute
  {
  }

  public abstract class DisposableBase : IDisposable
  {
    protected volatile bool _Disposed;

    private readonly object _DisposeSync = new object();

    public void Dispose()
    {
      lock (_DisposeSync)
      {
        if (_Disposed)
        {
          return;
        }
        _Disposed = true;
      }
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    // Closing a disposable object disposes it, unless the derived class closes otherwise.
    public virtual void Close()
    {
      Dispose();
    }

    protected virtual void Dispose(bool disposing)
    {
      if (!disposing)
      {
        return;
      }
      const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
      for (Type t = GetType(); t != null && t != typeof(DisposableBase); t = t.BaseType)
      {
        foreach (FieldInfo f in t.GetFields(all))
        {
          if (!f.IsDefined(typeof(DisposableAttribute), false))
          {
            continue;
          }
          var d = f.GetValue(this) as IDisposable;
          if (d == null || ReferenceEquals(d, this))
          {
            continue;
          }
          try
          {
            d.Dispose();
          }
          catch (Exception ex)
          {
            System.Diagnostics.Trace.WriteLine("DisposableBase: disposing " + t.Name + "." + f.Name + " failed: " + ex.Message);
          }
        }
      }
    }
  }
}
