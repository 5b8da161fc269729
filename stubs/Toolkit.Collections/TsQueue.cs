// Stand-in for the host's Torrimex.Toolkit.Collections TsQueue: a thread-safe queue with its own
// worker thread that dequeues items while Enabled and raises ItemDequeued for each, on that thread.
// When more than maxItems are waiting, the oldest `skip` items are dropped.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Torrimex.Toolkit.Collections
{
  public class ItemDequeuedEventArgs : EventArgs
  {
    public ItemDequeuedEventArgs(object item)
    {
      Item = item;
    }

    public object Item { get; }

    public bool HasItem
    {
      get { return Item != null; }
    }
  }

  public class TsQueue : IDisposable
  {
    public delegate void ItemDequeuedEventHandler(object sender, ItemDequeuedEventArgs e);

    public event ItemDequeuedEventHandler ItemDequeued;

    private readonly Queue<object> _Items;
    private readonly int _MaxItems;
    private readonly int _Skip;
    private readonly Thread _Thread;
    private bool _Enabled;
    private bool _Closed;

    public TsQueue(string name, int size, int maxItems, ApartmentState apartment, int skip, ThreadPriority priority)
    {
      _Items = new Queue<object>(Math.Max(1, size));
      _MaxItems = maxItems > 0 ? maxItems : int.MaxValue;
      _Skip = Math.Max(1, skip);
      _Thread = new Thread(Run) { Name = "TsQueue " + name, IsBackground = true, Priority = priority };
      try
      {
        _Thread.SetApartmentState(apartment);
      }
      catch (PlatformNotSupportedException)
      {
      }
      _Thread.Start();
    }

    public bool Enabled
    {
      get { lock (_Items) { return _Enabled; } }
      set
      {
        lock (_Items)
        {
          _Enabled = value;
          Monitor.PulseAll(_Items);
        }
      }
    }

    public int Count
    {
      get { lock (_Items) { return _Items.Count; } }
    }

    public void Enqueue(object item)
    {
      lock (_Items)
      {
        if (_Closed)
        {
          return;
        }
        _Items.Enqueue(item);
        if (_Items.Count > _MaxItems)
        {
          for (int i = 0; i < _Skip && _Items.Count > 0; i++)
          {
            _Items.Dequeue();
          }
        }
        Monitor.PulseAll(_Items);
      }
    }

    public void Clear()
    {
      lock (_Items)
      {
        _Items.Clear();
      }
    }

    public void Dispose()
    {
      lock (_Items)
      {
        _Closed = true;
        _Items.Clear();
        Monitor.PulseAll(_Items);
      }
      if (Thread.CurrentThread != _Thread)
      {
        _Thread.Join(1000);
      }
    }

    private void Run()
    {
      while (true)
      {
        object item;
        lock (_Items)
        {
          while (!_Closed && (!_Enabled || _Items.Count == 0))
          {
            Monitor.Wait(_Items);
          }
          if (_Closed)
          {
            return;
          }
          item = _Items.Dequeue();
        }
        try
        {
          ItemDequeued?.Invoke(this, new ItemDequeuedEventArgs(item));
        }
        catch (Exception ex)
        {
          System.Diagnostics.Trace.WriteLine("TsQueue: ItemDequeued handler failed: " + ex.Message);
        }
      }
    }
  }
}
