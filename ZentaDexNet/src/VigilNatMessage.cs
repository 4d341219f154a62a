/*
 * Holds one fixed-size 72-byte UDP NAT control message and converts it to and from bytes. ToBytes
 * and FromBytes walk the same field order, so changing one requires the same change in the other.
 */
namespace ZentaDex.Net;

using System;

public class VigilNatMessage {
    /// <summary>
    /// Written as a 32-bit integer in the command slot. FromBytes casts whatever arrives, so values
    /// not listed here come back as unnamed enum values.
    /// </summary>
    public enum EnumNATCommand : int {
        Unknown = 1313098581,
        Login = 1229410124,
        Logout = 1330073420,
        ConnectACK = 1095651139,
        ConnectNG = 1313754947,
        ConnectTo = 1414418243,
        SocketSend = 1145980243,
        SocketReceive = 1447249234,
        SocketConnect = 1380863811,
        ReportToServer = 1414546770,
        HandShake = 1146309448,
        ContinueReceive = 1129465155,
        TestConnection = 1414743380,
    }

    public EnumNATCommand CommandType { get; set; }

    /// <summary>
    /// ToBytes always writes these four bytes; FromBytes overwrites them with the received bytes
    /// without checking them.
    /// </summary>
    public byte[] Header { get; } = new byte[] { (byte)'H', (byte)'H', (byte)'H', (byte)'H' };

    public int IP { get; set; }
    public int Port { get; set; }
    public int ID { get; set; }
    public int Flag { get; set; }
    /// <summary>
    /// Must be at most 16 bytes here (32 for Alias) or CopyTo throws; shorter arrays leave the rest
    /// of the slot zero.
    /// </summary>
    public byte[] Serial { get; set; } = new byte[UDP_MAX_SERIAL_LEN];
    public byte[] Alias { get; set; } = new byte[UDP_MAX_ALIAS_LEN];

    /// <summary>
    /// 4 header bytes + five 4-byte integers (20) + 16 serial + 32 alias = 72.
    /// </summary>
    public const int VIGIL_NAT_MESSAGE_SIZE = 72;
    const int UDP_HEADER_LEN = 4;
    const int UDP_MAX_SERIAL_LEN = 16;
    const int UDP_MAX_ALIAS_LEN = 32;

    /// <summary>
    /// Offsets are header 0, command 4, IP 8, port 12, ID 16, flag 20, serial 24 and alias 40.
    /// BitConverter uses the machine's byte order.
    /// </summary>
    public byte[] ToBytes() {
        var buf = new byte[VIGIL_NAT_MESSAGE_SIZE];
        int idx = 0;

        Header.CopyTo(buf, idx); idx += UDP_HEADER_LEN;
        BitConverter.GetBytes((uint)CommandType).CopyTo(buf, idx); idx += 4;
        BitConverter.GetBytes(IP).CopyTo(buf, idx); idx += 4;
        BitConverter.GetBytes(Port).CopyTo(buf, idx); idx += 4;
        BitConverter.GetBytes(ID).CopyTo(buf, idx); idx += 4;
        BitConverter.GetBytes(Flag).CopyTo(buf, idx); idx += 4;
        Serial.CopyTo(buf, idx); idx += UDP_MAX_SERIAL_LEN;
        Alias.CopyTo(buf, idx);

        return buf;
    }

    public static VigilNatMessage FromBytes(byte[] buf) {
        var msg = new VigilNatMessage();
        // A short buffer yields a message with default fields rather than an exception, and bytes
        // past 72 are ignored.
        if (buf.Length < VIGIL_NAT_MESSAGE_SIZE) return msg;

        int idx = 0;
        Array.Copy(buf, msg.Header, UDP_HEADER_LEN); idx += UDP_HEADER_LEN;
        msg.CommandType = (EnumNATCommand)BitConverter.ToInt32(buf, idx); idx += 4;
        msg.IP = BitConverter.ToInt32(buf, idx); idx += 4;
        msg.Port = BitConverter.ToInt32(buf, idx); idx += 4;
        msg.ID = BitConverter.ToInt32(buf, idx); idx += 4;
        msg.Flag = BitConverter.ToInt32(buf, idx); idx += 4;
        Array.Copy(buf, idx, msg.Serial, 0, UDP_MAX_SERIAL_LEN); idx += UDP_MAX_SERIAL_LEN;
        Array.Copy(buf, idx, msg.Alias, 0, UDP_MAX_ALIAS_LEN);

        return msg;
    }
}
