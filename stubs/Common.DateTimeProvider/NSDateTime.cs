// Stand-in for the host's Torrimex.Navsuite.Common.DateTimeProvider: the suite's clock (system time).
using System;

namespace Torrimex.Navsuite.Common.DateTimeProvider
{
  public class NSDateTime
  {
    public static NSDateTime Instance { get; } = new NSDateTime();

    public DateTime Now => DateTime.Now;

    public DateTime UtcNow => DateTime.UtcNow;
  }
}
