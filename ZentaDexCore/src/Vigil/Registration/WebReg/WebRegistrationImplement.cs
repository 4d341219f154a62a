namespace Vigil.Registration.WebReg
{
    /// <summary>
    /// The online licence service. It can't be reached from here, so its answer lists no
    /// recorder: auto-registration finds no serial number and registers nothing.
    /// </summary>
    public class WebRegistrationImplement
    {
        public string FetchHtmlXmlOnline(string serialNumber)
        {
            return "<registration />";
        }
    }
}
