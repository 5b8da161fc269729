// Stand-in for the host's Torrimex.Navsuite.EventMediatorPublishableEvents: enums carried by the
// published events and the radar display settings. Members are those SharedLocalModules names;
// settings parsed into the empty enums may hold "0".
namespace Torrimex.Navsuite.EventMediatorPublishableEvents
{
  public enum MotionEnum
  {
    Relative,
    True,
    Stabilised
  }

  public enum VectorRefEnum
  {
    Ground,
    Water,
    TrueVectRef,
    RelVectRef,
    RadVectRef
  }

  public enum OrientationEnum
  {
  }

  public enum PositionEnum
  {
  }

  public enum RadarPaletteEnum
  {
  }

  public enum EBLReferenceEnum
  {
  }

  public enum TargetTypeEnum
  {
  }

  public enum RadarStatusEnum
  {
    Off,
    Standby,
    Warming,
    Transmit,
    Operate,
    TimedStandby,
    TimedTransmit,
    SpokeServerOffLine
  }

  public enum AnchorEventEnum
  {
    CreateAnchor,
    DeleteAnchor,
    AnchorDropped,
    AnchorDragging
  }

  public enum AppManagementEvent
  {
    CheckIfMobConfigured
  }
}
