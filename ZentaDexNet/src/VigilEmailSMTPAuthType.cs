/*
 * Lists SMTP authentication modes; the later names are aliases sharing the values of Basic,
 * GoogleOAuth2 and OutlookOAuth2.
 */
namespace ZentaDex.Net;

public enum VigilEmailSMTPAuthType
{
    None,
    Basic,
    GoogleOAuth2,
    OutlookOAuth2,

    Plain = Basic,
    LoginPassword = Basic,
    Google = GoogleOAuth2,
    OAuth2_Google = GoogleOAuth2,
    Outlook = OutlookOAuth2,
    OAuth2_Outlook = OutlookOAuth2
}
