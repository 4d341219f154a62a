namespace ZentaDex.Settings.UI.Utils;

public static class URLUtil
{
    public const int DEFAULT_RTSP_PORT = 554;

    /// <summary>
    /// Splits the port out of a stream URL: "rtsp://host:8554/path" gives "rtsp://host/path" and
    /// 8554. A URL without a port is returned as it is, with the RTSP default port.
    /// </summary>
    public static string GetRTSPUrlWithoutPort(string url, out int port)
    {
        port = DEFAULT_RTSP_PORT;
        int hostStart = url.IndexOf("://");
        if (hostStart < 0)
            return url;
        hostStart += 3;
        int pathStart = url.IndexOf('/', hostStart);
        if (pathStart < 0)
            pathStart = url.Length;
        string authority = url[hostStart..pathStart];
        // The port follows the last ':' of the host, after any "user:password@" and "[IPv6]".
        int colon = authority.LastIndexOf(':');
        if (colon < 0 || colon < authority.LastIndexOf('@') || colon < authority.LastIndexOf(']') ||
            !int.TryParse(authority[(colon + 1)..], out port))
        {
            port = DEFAULT_RTSP_PORT;
            return url;
        }
        return url[..(hostStart + colon)] + url[pathStart..];
    }
}
