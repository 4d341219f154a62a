/*
 * Describes one email notification rule: a recipient address with its To, CC or BCC role, the kind
 * of event that triggers it, and the camera, digital input, VPOS exception, VPOS alarm flag or
 * analytics rule it is tied to, where -1 means not tied to one.
 */
namespace ZentaDex.Core.Email
{
  internal class EmailNotification
  {
    public string Address { get; set; }
    public EmailRecipientType RecipientType { get; set; }
    public EmailNotificationType NotificationType { get; set; }
    public bool Enabled { get; set; }
    public int Camera { get; set; }
    public int DIOInput { get; set; } = -1;
    public int VPOSException { get; set; } = -1;
    public int VPOSAlarmFlag { get; set; } = -1;
    public int VARule { get; set; } = -1;

    /// <summary>
    /// Joins every field except Enabled with semicolons, VARule before VPOSAlarmFlag; for example
    /// address X, eTo, eDIO and DIOInput 3 with the rest defaulted gives X;eTo;eDIO;-1;3;-1;-1;-1.
    /// </summary>
    public string Key
    {
      get
      {
        return $"{Address};{RecipientType};{NotificationType};{Camera};{DIOInput};{VPOSException};{VARule};{VPOSAlarmFlag}";
      }
    }

    public EmailNotification()
    {
      Enabled = true;
      Camera = -1;
      DIOInput = -1;
      VPOSException = -1;
      VARule = -1;
      VPOSAlarmFlag = -1;
    }

    public enum EmailNotificationType
    {
      eUnknown = 0,
      eVideoLoss = 1,
      eMotionAlarm = 2,
      ePOS = 3,
      eDIO = 4,
      eVPOS = 5,
      eVideoAnalytics = 6,
      eEmployeeExceptions = 7,
      eVPOSAlarmFlag = 8,
      eScheduledStillShots = 9
    }

    public enum EmailRecipientType
    {
      eTo = 0,
      eCC = 1,
      eBCC = 2
    }
  }
}
