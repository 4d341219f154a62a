namespace ZentaDex.Net;

public enum VigilEmailSMTPAuthType
{
    None,
    Basic,
    GoogleOAuth2,
    OutlookOAuth2
}
