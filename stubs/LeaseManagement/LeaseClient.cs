// Stand-in for the host's Torrimex.Navsuite.LeaseManagement: named leases (e.g. the route edit
// lease) that one client at a time holds until they expire or are revoked. Plain in-process table.
using System;
using System.Collections.Generic;

namespace Torrimex.Navsuite.LeaseManagement
{
  public class Lease
  {
    internal Lease(string name, string holder, DateTime expires)
    {
      Name = name;
      Holder = holder;
      Expires = expires;
    }

    public string Name { get; }
    public string Holder { get; }
    public DateTime Expires { get; }

    internal bool IsValid
    {
      get { return DateTime.UtcNow < Expires; }
    }
  }

  public class LeaseClient
  {
    private static readonly Dictionary<string, Lease> _Leases = new Dictionary<string, Lease>();
    private readonly string _Name;

    public LeaseClient(string name)
    {
      _Name = name;
    }

    // The lease, if any client holds it now.
    private static Lease Current(string lease)
    {
      Lease l;
      return _Leases.TryGetValue(lease, out l) && l.IsValid ? l : null;
    }

    public bool IsLeaseHeld(string lease)
    {
      lock (_Leases)
      {
        Lease l = Current(lease);
        return l != null && l.Holder == _Name;
      }
    }

    public bool IsLeaseHeldByOther(string lease)
    {
      lock (_Leases)
      {
        Lease l = Current(lease);
        return l != null && l.Holder != _Name;
      }
    }

    // Takes or renews the lease for the given time; null while another client holds it.
    public Lease HoldLease(string lease, TimeSpan duration)
    {
      lock (_Leases)
      {
        Lease l = Current(lease);
        if (l != null && l.Holder != _Name)
        {
          return null;
        }
        l = new Lease(lease, _Name, DateTime.UtcNow + duration);
        _Leases[lease] = l;
        return l;
      }
    }

    public void RevokeHeldLease(string lease)
    {
      lock (_Leases)
      {
        Lease l;
        if (_Leases.TryGetValue(lease, out l) && l.Holder == _Name)
        {
          _Leases.Remove(lease);
        }
      }
    }
  }
}
