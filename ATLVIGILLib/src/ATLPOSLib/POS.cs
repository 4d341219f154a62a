/*
 * Wraps one native point-of-sale object. Window handles are stored on it through properties, type
 * lists come back as variants decoded into arrays, and Start, Stop and StartTerminal pass on the
 * handle with long arguments cut to int. Message delivery is global rather than per object: one
 * static delegate is registered with the native side and kept in a static field until it is reset.
 */
using System;
using System.Runtime.InteropServices;
using ATLPOSLib;
using Vigil.PInvoke;
using Vigil.PInvoke.Common;
using Vigil.PInvoke.Interfaces;

namespace ATLPOSLib
{
    // Provides:  *.regsvr32
    // Depends: (alphabetically)
    //      -Parser.manifest
    //      -Vigil.GeneralConfig.manifest
	//      -Vigil.NFileEncDec(nFileEncDec).manifest
	//      -Vigil.Registry(nReg).manifest
	public class POS : AbstractNativeObjectWrapper, IPOS
	{

        #region PROPERTIES        
        public IntPtr hWndPOSLiveViewer
        {
            get => POSPInvoke.CPOS__get_hWndPOSLiveViewer(m_oNativeHandle);
            set => POSPInvoke.CPOS__put_hWndPOSLiveViewer(m_oNativeHandle, value);
        }
        public IntPtr hWndBarney // this is actually a pointer to a struct of type DM_MSGBOX
        {
            get => POSPInvoke.CPOS__get_hWndBarney(m_oNativeHandle);
            set => POSPInvoke.CPOS__put_hWndBarney(m_oNativeHandle, value);
        }
        #endregion
        #region CONSTRUCTORS
        public POS()
            : base(POSPInvoke.CPOS__new, POSPInvoke.CPOS__delete)
        {
        }
        #endregion
        #region METHODS

        public Array GetPOSConnectionTypes()
        {
            Variant pTypesVar = POSPInvoke.CPOS__GetPOSConnectionTypes(m_oNativeHandle);
            // A null decode yields an empty object[]. A decoded value that is not an Array throws
            // InvalidCastException at the cast.
            return (Array?)VariantSerializer.Deserialize(pTypesVar, out VariantEnum _, out VariantEnum _) ?? new object[0];
        }

        public Array GetPOSTerminalTypes()
        {
            Variant typesVar = POSPInvoke.CPOS__GetPOSTerminalTypes(m_oNativeHandle);
            return (Array?)VariantSerializer.Deserialize(typesVar, out VariantEnum _, out VariantEnum _) ?? new object[0];
        }

        /// <summary>
        /// ConnectionType is narrowed to int. In the default unchecked context a long beyond int
        /// range keeps only its low 32 bits, so 4294967297 becomes 1.
        /// </summary>
        public Array GetPOSTerminalTypesByConnection(long ConnectionType)
        {
            Variant typesVar = POSPInvoke.CPOS__GetPOSTerminalTypesByConnection(m_oNativeHandle, (int)ConnectionType);
            return (Array?)VariantSerializer.Deserialize(typesVar, out VariantEnum _, out VariantEnum _) ?? new object[0];
        }

        public void GetPOSCache(long NumRecords)
        {
            POSPInvoke.CPOS__GetPOSCache(m_oNativeHandle, (int)NumRecords);
        }

        public bool IsRunning()
        {
            return POSPInvoke.CPOS__IsRunning(m_oNativeHandle);
        }

        public bool IsValid()
        {
            return POSPInvoke.CPOS__IsValid(m_oNativeHandle);
        }

        public void Start()
        {
            POSPInvoke.CPOS__Start(m_oNativeHandle);
        }

        /// <summary>
        /// Every long argument is narrowed to int the same way as in
        /// GetPOSTerminalTypesByConnection; DBIP is the only string.
        /// </summary>
        public void StartTerminal(long Terminal, long Type, long Register, string DBIP, long DBPort, long ConnectionType, long SerialPort, long BaudRate, long Parity, long Databits, long Stopbits, long wIPPort)
        {
            POSPInvoke.CPOS__StartTerminal(m_oNativeHandle, (int)Terminal, (int)Type, (int)Register, DBIP, (int)DBPort, (int)ConnectionType, (int)SerialPort, (int)BaudRate, (int)Parity, (int)Databits, (int)Stopbits, (int)wIPPort);
        }
        
        public void Stop()
        {
            POSPInvoke.CPOS__Stop(m_oNativeHandle);
        }

        /// <summary>
        /// Holding the delegate in a static field keeps it reachable. The garbage collector then
        /// cannot free it while the native side still holds the function pointer made from it.
        /// </summary>
        public static MessageReceivedDelegate MessageReceived = null;
        public static void RegisterMessageReceived(MessageReceivedDelegate MessageReceived)
        {
            POS.MessageReceived = MessageReceived;
            POSPInvoke.CPOS__RegisterMessageReceivedCallback(MessageReceived);
        }
        public static void ResetMessageReceived()
        {
            // The native callback is cleared before the managed reference is dropped, so the
            // delegate stays alive until the native side no longer points at it.
            POSPInvoke.CPOS__ResetMessageReceivedCallback();
            MessageReceived = null;
        }
        #endregion
    }
}
