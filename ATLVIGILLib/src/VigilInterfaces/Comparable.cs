using Vigil.PInvoke.Interfaces;
using VigilInterfaces;

namespace VigilInterfaces
{
    public interface IComparable
    {
        /// <summary>
        /// The pointer-sized nint arguments carry native handles, so they keep their width on both
        /// 32-bit and 64-bit processes.
        /// </summary>
        void Compare(nint obj);
        nint Key { get; }
    }
    public interface IDataDisplay
    {
        void CueItem(string TargetDate);
        /// <summary>
        /// The first and last matching positions are handed back through the out arguments;
        /// ReversedList and the favour flag choose which neighbour is returned when no exact match
        /// exists.
        /// </summary>
        void FindItem(string TargetDate, out long OutFirstOccurrence,
                      out long OutLastOccurrence, bool ReversedList,
                      bool FavourResultLessThanTarget);
        void GetItemTimestamp(long Row);
        nint GetRowText(long Row);
        long RowCount { get; }
    }
};
