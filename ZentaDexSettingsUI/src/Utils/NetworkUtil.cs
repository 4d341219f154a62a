/*
 * Checks dotted-quad IPv4 addresses and netmasks, turns masks into prefix lengths, and tests
 * whether two addresses share a network. Each input passes IsValidIP before GetIPValue packs its
 * four octets into a uint, first octet in the high byte; the mask and network checks work on that
 * value.
 */
using System;
using System.Linq;
namespace ZentaDex.Settings.UI.Utils;

public static class NetworkUtil {
    public static bool IsValidIP(string ip) {
        var parts = ip.Split('.');

        if (parts.Length == 4)
            return parts.All(o => byte.TryParse(o, out byte value));
        return false;
    }
    public static bool IsValidNetmask(string ip) {
        if (!IsValidIP(ip))
            return false;

        for (uint value = GetIPValue(ip); value > 0; value <<= 1) {
            if (value > 0 && (value & 0x80000000) != 0x80000000)
                return false;
        }
        return true;
    }
    public static uint NetmaskToPrefixLength(string netmask) {
        if (!IsValidNetmask(netmask))
            return 0;

        uint result = 0;

        foreach (var bytestr in netmask.Split('.')) {
            // Counts one per left shift until the byte empties. For example, 240 takes four
            // shifts.
            for (byte value = byte.Parse(bytestr); value > 0; value <<= 1) {
                result++;
            }
        }
        return result;
    }
    public static bool IsSameNetwork(string ip1, string ip2, string netmask) {
        if (!IsValidIP(ip1) || !IsValidIP(ip2) || !IsValidNetmask(netmask))
            return false;        
        var value = GetIPValue(netmask);
        return (GetIPValue(ip1) & value) == (GetIPValue(ip2) & value);
    }
    private static uint GetIPValue(string ip) {
        if (!IsValidIP(ip))
            return 0;

        uint value = 0;
        int factor = 24;

        foreach (var byteStr in ip.Split('.')) {
            uint.TryParse(byteStr, out var byteValue);
            value += byteValue << factor;
            factor -= 8;
        }
        return value;
    }
}
