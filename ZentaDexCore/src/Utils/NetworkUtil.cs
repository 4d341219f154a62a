/*
 * Exchanges framed text messages over TCP. A request is prefixed with "[[", a 10-digit byte count
 * and "]]", then written to a socket or stream. The reply is read back the same way and handed to
 * an ATLPARSERLib Parser: ReadHeader scans up to the closing brackets, the count is parsed, and
 * ReadStreamBytes fills chunks until that many bytes arrive. Also holds Win32 TCP-table interop
 * declarations, a /proc lookup of a process's local TCP ports and the host's IPv4 address.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using ATLPARSERLib;
using ATLREQUESTLib;
using Serilog;

namespace ZentaDex.Core.Utils;

internal static class NetworkUtil
{
    /// <summary>
    /// Mirrors the native owner-PID TCP row, with each port held as four bytes in network byte
    /// order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct MIB_TCPROW_OWNER_PID
    {
        public uint state;
        public uint localAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] localPort;
        public uint remoteAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] remotePort;
        public uint owningPid;

        public ushort LocalPort
        {
            // Swaps the first two bytes for BitConverter on a little-endian host, e.g. bytes
            // 0x1F,0x90 give 0x1F90, port 8080.
            get { return BitConverter.ToUInt16(new byte[2] { localPort[1], localPort[0] }, 0); }
        }
    }
    [StructLayout(LayoutKind.Sequential)]
    private struct MIB_TCPTABLE_OWNER_PID
    {
        public uint dwNumEntries;
        /// <summary>
        /// Marshaling fills only one row here; dwNumEntries tells how many rows the native buffer
        /// holds.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1, ArraySubType = UnmanagedType.Struct)]
        public MIB_TCPROW_OWNER_PID[] table;
    }

    private const int AF_INET = 2;
    private const uint ERROR_SUCCESS = 0;
    private const uint ERROR_INSUFFICIENT_BUFFER = 122;

    [DllImport("iphlpapi.dll", SetLastError = true)]
    private static extern uint GetExtendedTcpTable(
        IntPtr pTcpTable,
        ref int dwOutBufLen,
        bool sort,
        int ipVersion,
        int tblClass,
        uint reserved = 0);

    private const int TCP_TABLE_OWNER_PID_ALL = 5;

    public static Parser SendRequest(Request request, string ip, int port, int receiveTimeout = 30000)
    {
        // Frame is "[[" plus a 10-digit zero-padded byte count plus "]]" plus the data, e.g. "abc"
        // becomes "[[0000000003]]abc".
        var message = $"[[{Encoding.Default.GetByteCount(request.Data()):0000000000}]]{request.Data()}";
        // The count and the message share Encoding.Default, so the announced length matches the
        // bytes that follow the header.
        byte[] sendData = Encoding.Default.GetBytes(message);

        using TcpClient client = new TcpClient();
        // The timeout bounds each read of the reply, and the socket is disposed with the client
        // only after the reply is parsed.
        client.ReceiveTimeout = receiveTimeout;
        client.Connect(ip, port);
        client.Client.Send(sendData);
        return ReceiveParser(client.Client);
    }

    public static Parser SendRequest(Request request, Stream stream, bool getResponse = true)
    {
        var message = $"[[{Encoding.Default.GetByteCount(request.Data()):0000000000}]]{request.Data()}";
        var sendData = Encoding.Default.GetBytes(message);

        // The stream is not disposed here; with getResponse false nothing is read and null is
        // returned.
        stream.Write(sendData, 0, sendData.Length);
        return getResponse ? ReceiveParser(stream) : null;
    }

    public static Parser ReceiveParser(Socket socket)
    {
        // A NetworkStream built this way does not own the socket, so disposing it leaves the
        // socket open.
        using var networkStream = new NetworkStream(socket);
        return ReceiveParser(networkStream);
    }

    private static string ReadHeader(Stream stream)
    {
        try {
            var data = -1;
            string fullHeader = "";
            // Reading one byte at a time consumes nothing past the header. Bytes before "[[" are
            // dropped, e.g. "xx[[0000000003]]" yields "[[0000000003]]". End of stream or a read
            // error gives an empty string.
            do {
                data = stream.ReadByte();
                if (data >= 0) {
                    fullHeader += Convert.ToChar(data);
                    if (fullHeader.Length > 4 && fullHeader.EndsWith("]]") && fullHeader.Contains("[[")) {
                        return fullHeader.Substring(fullHeader.IndexOf("[["));
                    }
                }
            }
            while (data >= 0);
        }
        catch (Exception e) {
            Log.Debug(e.ToString());
        }

        return "";
    }

    public static Parser ReceiveParser(Stream stream)
    {
        var fullHeader = ReadHeader(stream);
        if (string.IsNullOrEmpty(fullHeader)) {
            throw new Exception("Invalid or empty header received.");
        }

        // Strips two brackets from each end, e.g. "[[0000000003]]" gives "0000000003", parsed as
        // 3. A non-number, zero or negative count is rejected.
        if (!int.TryParse(fullHeader.Substring(2, fullHeader.Length - 4), out var payloadLength) || payloadLength <= 0) {
            throw new Exception("Invalid header received.");
        }

        // The payload grows with the bytes actually received rather than with the announced length.
        using var payload = new MemoryStream();
        // Chunks are at most 81920 bytes, e.g. 200000 announced bytes are read as 81920, 81920 and
        // 36160.
        var chunk = new byte[Math.Min(payloadLength, 81920)];
        var remaining = payloadLength;
        while (remaining > 0) {
            var chunkLength = Math.Min(remaining, chunk.Length);
            var readLength = ReadStreamBytes(stream, chunk, chunkLength);
            payload.Write(chunk, 0, readLength);
            remaining -= readLength;
            // A short chunk means the stream ended or a read failed, so the loop stops and the
            // check below throws.
            if (readLength != chunkLength) {
                break;
            }
        }

        if (remaining != 0) {
            throw new Exception("Incomplete payload received.");
        }

        Parser atlParser = new ATLPARSERLib.Parser();
        // GetBuffer can be longer than the data written, so only Length bytes are decoded.
        atlParser.Data = Encoding.Default.GetString(payload.GetBuffer(), 0, (int)payload.Length);
        atlParser.DataEnd();
        return atlParser;
    }

    private static int ReadStreamBytes(Stream stream, byte[] buffer, int readLength)
    {
        var lengthToRead = readLength;
        try {
            while (lengthToRead > 0) {
                // The offset advances by what is already read, so partial reads fill the buffer in
                // place. A read of 0 means end of stream.
                var bytesRead = stream.Read(buffer, readLength - lengthToRead, lengthToRead);
                if (bytesRead == 0) {
                    break;
                }
                lengthToRead -= bytesRead;
            }
        }
        catch (Exception e) {
            // Errors such as a receive timeout are logged, and the bytes read so far are still
            // returned.
            Log.Debug(e.ToString());
        }
        return readLength - lengthToRead;
    }

    /// <summary>
    /// Local TCP ports of the sockets the process holds, from /proc (its fds' socket inodes matched
    /// against /proc/net/tcp and tcp6). Empty when the process can't be read.
    /// </summary>
    public static List<ushort> GetLocalTCPPortsByPid(int pid)
    {
        var ports = new List<ushort>();
        try {
            var inodes = new HashSet<string>();
            foreach (var fd in Directory.GetFiles($"/proc/{pid}/fd")) {
                var target = new FileInfo(fd).LinkTarget;
                if (target != null && target.StartsWith("socket:[")) {
                    // A link target like "socket:[12345]" yields the inode "12345".
                    inodes.Add(target.Substring(8).TrimEnd(']'));
                }
            }
            foreach (var table in new[] { "/proc/net/tcp", "/proc/net/tcp6" }) {
                if (!File.Exists(table)) continue;
                foreach (var line in File.ReadLines(table).Skip(1)) {
                    // sl local_address rem_address st tx:rx tr:when retrnsmt uid timeout inode
                    var fields = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (fields.Length > 9 && inodes.Contains(fields[9])) {
                        // The tenth field is the inode, and the local address ends in a hex port,
                        // e.g. "0100007F:1F90" gives 8080. A port is added once per matching
                        // socket, so it can repeat.
                        ports.Add(Convert.ToUInt16(fields[1].Substring(fields[1].LastIndexOf(':') + 1), 16));
                    }
                }
            }
        }
        catch (Exception e) {
            Log.Debug(e.ToString());
        }
        return ports;
    }

    public static string GetLocalIPAddress()
    {
        // Returns the first IPv4 address of the host's DNS entry, or an empty string if there is
        // none.
        var host = Dns.GetHostEntry(Dns.GetHostName());
        foreach (var address in host.AddressList) {
            if (address.AddressFamily == AddressFamily.InterNetwork) {
                return address.ToString();
            }
        }
        return "";
    }
}
