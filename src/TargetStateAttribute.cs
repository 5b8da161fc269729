/*
 * Attribute pairing a target state with pen and brush colours and a flashing flag, all fixed at
 * construction and exposed read-only; AttributeUsage All lets it be placed on any element, such as
 * enum fields.
 */
using System;
using Torrimex.Navsuite.RadarServer;
using Torrimex.Navsuite.SharedUI;

namespace Torrimex.Navsuite.SharedLocalModules
{
  [Serializable]
  [AttributeUsage(AttributeTargets.All)]
  public class TargetStateAttribute : Attribute
  {
    private TargetEnum _State;
    private RadarColorEnum _PenColor;
    private RadarColorEnum _BrushColor;
    private bool _Flashing;

    public TargetStateAttribute(TargetEnum state, RadarColorEnum penColor,
      RadarColorEnum brushColor, bool flashing)
    {
      _State = state;
      _PenColor = penColor;
      _BrushColor = brushColor;
      _Flashing = flashing;
    }

    public TargetEnum State { get { return _State; } }
    public RadarColorEnum PenColor { get { return _PenColor; } }
    public RadarColorEnum BrushColor { get { return _BrushColor; } }
    public bool Flashing { get { return _Flashing; } }
  }
}
