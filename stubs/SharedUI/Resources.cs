// Stand-in for the host's Torrimex.Navsuite.SharedUI: the shared pens and brushes of the AIS and
// radar target symbols, one set per resource group (a pen and a brush of one colour per entry).
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Torrimex.Navsuite.SharedUI
{
  public enum AISColorEnum
  {
    Unknown,
    Cargo,
    Tanker,
    Passenger,
    Tug,
    High_Speed,
    Dangerous,
    GuardZone,
    Black,
    White,
    Navy,
    ViolateBlue,
    DarkOlive
  }

  public enum RadarTargetColorEnum
  {
    AcquiringPen,
    AcquiringBrush,
    PendingPen,
    PendingBrush,
    SafePen,
    SafeBrush,
    DangerousPen,
    WarningBrush,
    CriticalPen,
    CriticalBrush,
    CriticalFillBrush,
    LostPen,
    LostBrush,
    WhitePen,
    RedBrush,
    DarkBlueBrush,
    BoxFillBrush,
    CPALine,
    CPALineSelected,
    CPASolidPen,
    TargetHistory,
    TargetHistoryFill
  }

  /// <summary>Pens and brushes made from a colour table indexed by an enum.</summary>
  public abstract class SharedResources<TEnum, TSelf> where TSelf : SharedResources<TEnum, TSelf>, new()
  {
    private static readonly Dictionary<int, TSelf> _Groups = new Dictionary<int, TSelf>();
    private readonly Dictionary<TEnum, Pen> _Pens = new Dictionary<TEnum, Pen>();
    private readonly Dictionary<TEnum, Brush> _Brushes = new Dictionary<TEnum, Brush>();

    public static TSelf Instance(int group)
    {
      lock (_Groups)
      {
        TSelf res;
        if (!_Groups.TryGetValue(group, out res))
          _Groups[group] = res = new TSelf();
        return res;
      }
    }

    protected abstract Color GetColor(TEnum entry);

    public Pen GetSharedPen(TEnum entry)
    {
      lock (_Pens)
      {
        Pen pen;
        if (!_Pens.TryGetValue(entry, out pen))
          _Pens[entry] = pen = new Pen(GetColor(entry));
        return pen;
      }
    }

    public Brush GetSharedBrush(TEnum entry)
    {
      lock (_Brushes)
      {
        Brush brush;
        if (!_Brushes.TryGetValue(entry, out brush))
          _Brushes[entry] = brush = new SolidBrush(GetColor(entry));
        return brush;
      }
    }
  }

  public class AISResources : SharedResources<AISColorEnum, AISResources>
  {
    protected override Color GetColor(AISColorEnum entry)
    {
      switch (entry)
      {
        case AISColorEnum.Cargo: return Color.Green;
        case AISColorEnum.Tanker: return Color.Red;
        case AISColorEnum.Passenger: return Color.Blue;
        case AISColorEnum.Tug: return Color.DarkCyan;
        case AISColorEnum.High_Speed: return Color.Orange;
        case AISColorEnum.Dangerous: return Color.Red;
        case AISColorEnum.GuardZone: return Color.FromArgb(128, Color.Orange);
        case AISColorEnum.Black: return Color.Black;
        case AISColorEnum.White: return Color.White;
        case AISColorEnum.Navy: return Color.Navy;
        case AISColorEnum.ViolateBlue: return Color.BlueViolet;
        case AISColorEnum.DarkOlive: return Color.DarkOliveGreen;
        default: return Color.Gray;
      }
    }
  }

  public class RadarTargetResources : SharedResources<RadarTargetColorEnum, RadarTargetResources>
  {
    protected override Color GetColor(RadarTargetColorEnum entry)
    {
      switch (entry)
      {
        case RadarTargetColorEnum.AcquiringPen: return Color.Lime;
        case RadarTargetColorEnum.AcquiringBrush: return Color.FromArgb(64, Color.Lime);
        case RadarTargetColorEnum.PendingPen: return Color.Yellow;
        case RadarTargetColorEnum.PendingBrush: return Color.FromArgb(64, Color.Yellow);
        case RadarTargetColorEnum.SafePen: return Color.DodgerBlue;
        case RadarTargetColorEnum.SafeBrush: return Color.FromArgb(64, Color.DodgerBlue);
        case RadarTargetColorEnum.DangerousPen: return Color.Orange;
        case RadarTargetColorEnum.WarningBrush: return Color.FromArgb(96, Color.Yellow);
        case RadarTargetColorEnum.CriticalPen: return Color.Red;
        case RadarTargetColorEnum.CriticalBrush: return Color.Red;
        case RadarTargetColorEnum.CriticalFillBrush: return Color.FromArgb(96, Color.Red);
        case RadarTargetColorEnum.LostPen: return Color.Gray;
        case RadarTargetColorEnum.LostBrush: return Color.FromArgb(64, Color.Gray);
        case RadarTargetColorEnum.WhitePen: return Color.White;
        case RadarTargetColorEnum.RedBrush: return Color.Red;
        case RadarTargetColorEnum.DarkBlueBrush: return Color.DarkBlue;
        case RadarTargetColorEnum.BoxFillBrush: return Color.FromArgb(160, Color.Black);
        case RadarTargetColorEnum.CPALine: return Color.Cyan;
        case RadarTargetColorEnum.CPALineSelected: return Color.White;
        case RadarTargetColorEnum.CPASolidPen: return Color.Cyan;
        case RadarTargetColorEnum.TargetHistory: return Color.LightGray;
        default: return Color.FromArgb(64, Color.LightGray);
      }
    }
  }
}
