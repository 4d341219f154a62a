namespace ZentaDex.Settings.UI.Utils;

/// <summary>
/// The kinds of Axis analytics scenario (AxisUtil.GetScenarioType). The add menu lists every
/// value from ObjectInArea up to Unknown, so Unknown stays last.
/// </summary>
public enum AxisScenarioType
{
    ObjectInArea,
    LineCrossing,
    TimeInArea,
    CrosslineCounting,
    OccupancyInArea,
    TailgatingDetection,
    PPEMonitoring,
    MotionInArea,
    MotionLineCrossing,
    Unknown,
}
