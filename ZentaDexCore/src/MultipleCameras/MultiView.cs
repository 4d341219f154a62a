/*
 * A plain record of a zero-based camera number, a GUID string and a timestamp.
 */
using System;

namespace ZentaDex.Core.MultipleCameras;

class MultiView
{
    public int CamNoBasedZero { get; set; }
    public string GUID { get; set; }
    public DateTime TimeStamp { get; set; }
}
