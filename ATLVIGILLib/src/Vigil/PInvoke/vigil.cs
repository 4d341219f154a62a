/*
 * Declares native entry points exported by vigildll and pairs each with a static managed wrapper
 * that calls it and returns its result unchanged. Every declaration uses cdecl, exact export
 * names, ANSI strings and SetLastError. That means Marshal.GetLastWin32Error, read right after an
 * extern call, gives the native error code; the wrappers do not read it. Many wrappers declare ref
 * string parameters that are only read and passed on as plain strings. GenerateKey, GetUSBSerial,
 * IPToMacAddress, MacAddressList and GenerateQRcode can change the caller's variables.
 */
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace Vigil.PInvoke;

/// <summary>
/// Under .NET Framework code access security this skips the per-call permission stack walk for
/// unmanaged calls. .NET Core and later ignore it.
/// </summary>
[SuppressUnmanagedCodeSecurity]
static public class vigil
{
    [DllImport("vigildll", EntryPoint = "libVigil_AllowedToRegister", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern int libVigil_AllowedToRegister();

    [DllImport("vigildll", EntryPoint = "libVigil_DaysElapsedSinceInstallation", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern int libVigil_DaysElapsedSinceInstallation(int nModuleID, [In][MarshalAs(UnmanagedType.LPStr)] string MacAddress, [In][MarshalAs(UnmanagedType.LPStr)] string Param);

    [DllImport("vigildll", EntryPoint = "libVigil_FindPass", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern int libVigil_FindPass(int nHash);

    /// <summary>
    /// sKey is a StringBuilder, so the marshaler gives the native side a writable buffer sized from
    /// its capacity and copies the text back. sValidateKey has no MarshalAs but still goes out as
    /// ANSI because of CharSet.Ansi.
    /// </summary>
    [DllImport("vigildll", EntryPoint = "libVigil_GenerateKey", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern int libVigil_GenerateKey(int nModuleID, [In][MarshalAs(UnmanagedType.LPStr)] string sMacAddress, int nCameras, string sValidateKey, StringBuilder sKey, int nVersion = 0);

    [DllImport("vigildll", EntryPoint = "libVigil_GetLicenseCount", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern int libVigil_GetLicenseCount(int nModuleID, [In][MarshalAs(UnmanagedType.LPStr)] string sMacAddress, [In][MarshalAs(UnmanagedType.LPStr)] string Param);

    /// <summary>
    /// Passing by ref lets the native side hand back a replacement string, which becomes the
    /// caller's new value.
    /// </summary>
    [DllImport("vigildll", EntryPoint = "libVigil_GetUSBSerial", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern int libVigil_GetUSBSerial(ref string sSerial);

    [DllImport("vigildll", EntryPoint = "libVigil_IPToMacAddress", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern int libVigil_IPToMacAddress([MarshalAs(UnmanagedType.LPStr)] ref string sIP, [MarshalAs(UnmanagedType.LPStr)] ref string sMacAddress, int nBufferMax);
    
    [DllImport("vigildll", EntryPoint = "libVigil_IsModuleRegistered", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern int libVigil_IsModuleRegistered(int nModuleID, [In][MarshalAs(UnmanagedType.LPStr)] string MacAddress, [In][MarshalAs(UnmanagedType.LPStr)] string Param);

    [DllImport("vigildll", EntryPoint = "libVigil_MacAddressList", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern int libVigil_MacAddressList([MarshalAs(UnmanagedType.LPStr)] ref string sMacAddress, [MarshalAs(UnmanagedType.LPStr)] ref string Param);

    [DllImport("vigildll", EntryPoint = "libVigil_RegisterModule", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern int libVigil_RegisterModule(int nModuleID, [In][MarshalAs(UnmanagedType.LPStr)] string MacAddress, [In][MarshalAs(UnmanagedType.LPStr)] string Key, [In][MarshalAs(UnmanagedType.LPStr)] string Param);

    [DllImport("vigildll", EntryPoint = "libVigil_StampFile", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern int libVigil_StampFile([In] string sFile);

    [DllImport("vigildll", EntryPoint = "libVigil_TrialDayLeft", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern int libVigil_TrialDayLeft(int nModuleID, [In][MarshalAs(UnmanagedType.LPStr)] string sMacAddress, [In][MarshalAs(UnmanagedType.LPStr)] string Param);

    [DllImport("vigildll", EntryPoint = "libVigil_UnregisterModule", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern int libVigil_UnregisterModule(int nModuleID, [In][MarshalAs(UnmanagedType.LPStr)] string sMacAddress, [In][MarshalAs(UnmanagedType.LPStr)] string Param);

    /// <summary>
    /// Without a MarshalAs on the return value, the bool is read as a 4-byte Win32 BOOL, where any
    /// non-zero value is true.
    /// </summary>
    [DllImport("vigildll", EntryPoint = "libVigil_GenerateQRcode", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool libVigil_GenerateQRcode([MarshalAs(UnmanagedType.LPStr)] ref string qrCodeContent, [MarshalAs(UnmanagedType.LPStr)] ref string imagePath);

    public static int AllowedToRegister()
    {
        int retValue;
        retValue = libVigil_AllowedToRegister();
        return retValue;
    } 

    /// <summary>
    /// In and MarshalAs on a managed method's parameters have no marshaling effect; only the extern
    /// declarations decide marshaling. MacAddress and Param go to the extern by value, so the
    /// caller's variables never change.
    /// </summary>
    public static int DaysElapsedSinceInstallation(int nModuleID, [In][MarshalAs(UnmanagedType.LPStr)] ref string MacAddress, [In][MarshalAs(UnmanagedType.LPStr)] ref string Param)
    {
        int retValue;
        retValue = libVigil_DaysElapsedSinceInstallation(nModuleID, MacAddress, Param);
        return retValue;
    } 

    public static int FindPass(int nHash)
    {
        int retValue;
        retValue = libVigil_FindPass(nHash);
        return retValue;
    } 

    public static int GenerateKey(int nModuleID, [In][MarshalAs(UnmanagedType.LPStr)] string sMacAddress, int nCameras, string sValidateKey, [MarshalAs(UnmanagedType.LPStr)] ref string sKey, int nVersion = 0)
    {
        // The capacity of 32 sets how large a buffer the native side receives for the key text.
        StringBuilder sKeyLocal = new StringBuilder(32);
        int retValue;
        retValue = libVigil_GenerateKey(nModuleID, sMacAddress, nCameras, sValidateKey, sKeyLocal, nVersion);
        // The text is copied out whether or not retValue reports success.
        sKey = sKeyLocal.ToString();
        return retValue;
    } 

    /// <summary>
    /// As in DaysElapsedSinceInstallation, the ref strings are only read.
    /// </summary>
    public static int GetLicenseCount(int nModuleID, [In][MarshalAs(UnmanagedType.LPStr)] ref string sMacAddress, [In][MarshalAs(UnmanagedType.LPStr)] ref string Param)
    {
        int retValue;
        retValue = libVigil_GetLicenseCount(nModuleID, sMacAddress, Param);
        return retValue;
    } 

    /// <summary>
    /// sSerial is forwarded by ref, so whatever string the native call hands back replaces the
    /// caller's value.
    /// </summary>
    public static int GetUSBSerial([MarshalAs(UnmanagedType.LPStr)] ref string sSerial)
    {
        int retValue;
        retValue = libVigil_GetUSBSerial(ref sSerial);
        return retValue;
    } 

    /// <summary>
    /// Both strings are forwarded by ref and can be replaced. nBufferMax is passed through
    /// unchanged, and nothing here sizes a buffer from it.
    /// </summary>
    public static int IPToMacAddress([In][MarshalAs(UnmanagedType.LPStr)] ref string sIP, [MarshalAs(UnmanagedType.LPStr)] ref string sMacAddress, int nBufferMax)
    {
        int retValue;
        retValue = libVigil_IPToMacAddress(ref sIP, ref sMacAddress, nBufferMax);
        return retValue;
    } 

    public static int IsModuleRegistered(int nModuleID, [In][MarshalAs(UnmanagedType.LPStr)] ref string MacAddress, [In][MarshalAs(UnmanagedType.LPStr)] ref string Param)
    {
        int retValue;
        retValue = libVigil_IsModuleRegistered(nModuleID, MacAddress, Param);
        return retValue;
    } 

    /// <summary>
    /// Despite the In attribute on the wrapper, both strings are forwarded by ref, so the native
    /// call can replace either of them.
    /// </summary>
    public static int MacAddressList([In][MarshalAs(UnmanagedType.LPStr)] ref string sMacAddress, [In][MarshalAs(UnmanagedType.LPStr)] ref string Param)
    {
        int retValue;
        retValue = libVigil_MacAddressList(ref sMacAddress, ref Param);
        return retValue;
    } 

    /// <summary>
    /// MacAddress, Key and Param are only read and go to the extern as plain strings.
    /// </summary>
    public static int RegisterModule(int nModuleID, [In][MarshalAs(UnmanagedType.LPStr)] ref string MacAddress, [In][MarshalAs(UnmanagedType.LPStr)] ref string Key, [In][MarshalAs(UnmanagedType.LPStr)] ref string Param)
    {
        int retValue;
        retValue = libVigil_RegisterModule(nModuleID, MacAddress, Key, Param);
        return retValue;
    } 

    /// <summary>
    /// sFile goes out as an ANSI string because of the extern's CharSet.Ansi.
    /// </summary>
    public static int StampFile([In][MarshalAs(UnmanagedType.LPStr)] string sFile)
    {
        int retValue;
        retValue = libVigil_StampFile(sFile);
        return retValue;
    } 

    public static int TrialDayLeft(int nModuleID, [In][MarshalAs(UnmanagedType.LPStr)] ref string sMacAddress, [In][MarshalAs(UnmanagedType.LPStr)] ref string Param)
    {
        int retValue;
        retValue = libVigil_TrialDayLeft(nModuleID, sMacAddress, Param);
        return retValue;
    } 

    /// <summary>
    /// Unlike the sibling wrappers, this one takes plain strings, so callers pass values directly.
    /// </summary>
    public static int UnregisterModule(int nModuleID, [In][MarshalAs(UnmanagedType.LPStr)] string sMacAddress, [In][MarshalAs(UnmanagedType.LPStr)] string Param)
    {
        int retValue;
        retValue = libVigil_UnregisterModule(nModuleID, sMacAddress, Param);
        return retValue;
    } 

    /// <summary>
    /// Both strings are forwarded by ref, so the native call may replace either one before the bool
    /// result is returned.
    /// </summary>
    public static bool GenerateQRcode([In][MarshalAs(UnmanagedType.LPStr)] ref string qrCodeContent, [In][MarshalAs(UnmanagedType.LPStr)] ref string imagePath)
    {
        bool retValue;
        retValue = libVigil_GenerateQRcode(ref qrCodeContent, ref imagePath);
        return retValue;
    }
}
