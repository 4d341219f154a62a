namespace ZentaDex.Settings.UI;

/// <summary>An ONVIF device's event properties (GetEventProperties): its topic set as XML.</summary>
public class OnvifEventProperties
{
    public string TopicSet { get; set; } = "";
}
