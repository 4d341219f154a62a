/*
 * Holds a point-of-sale record laid out for interop and a two-way choice for filtering
 * point-of-sale alarms.
 */
using System;
using System.Runtime.InteropServices;

namespace ATLPOSLib
{
    /// <summary>
    /// Sequential layout keeps the fields in declared order, so reordering or inserting fields
    /// changes the layout that any marshalling code sees.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct UDTPOSRecord
    {

        public string ReceiptNo;

        public string RegisterTime;

        public string ServerTime;

        public string Item;

        public string ValueChar;

        public double ValueNum;

        public double SequenceNo;

        public long RegisterNo;

        public long TerminalNo;

        public string Cashier;

        public long Quantity;

        public IntPtr Idx;

        public double Quantity2;

        public IntPtr QuantityNull;

        public IntPtr ValueNull;

    }

    public enum ePOSAlarmFilterMethod
    {

        /// <summary>
        /// AND is 0, so it is the default value of the enum.
        /// </summary>
        eFilterMethodAND = 0,

        eFilterMethodOR = 1

    }

}
