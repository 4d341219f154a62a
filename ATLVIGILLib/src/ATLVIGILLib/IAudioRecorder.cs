using System.Runtime.InteropServices;

namespace ATLVIGILLib
{
#if DUPLICATE_COPY // another copy of this type is built (see README)
public enum eVolumeSelection
	{
	eInputL,		// left input channel
	eInputR,		// right input channel
	eOutputL,		// left output channel
	eOutputR		// right output channel
	};

/// <summary>
/// Pack = 4 with sequential int fields gives eight 4-byte fields, 32 bytes, and this layout must
/// match the native structure exactly.
/// </summary>
[StructLayoutAttribute(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
public struct tagAudioSettings	 
	{
	public int Channel;
	public int Volume;
	public int BitDepth;
	public int SampleRate;
	public int AGC;
	public int Quality;
	public int LeftGain;
	public int RightGain;
	};

#endif
public interface IAudioRecorder 
	{
    //Methods
	void StartRecorder(nint Wnd);
	void StopRecorder();
	/// <summary>
	/// The channel is passed as a long here, while the other members take an int channel.
	/// </summary>
	tagAudioSettings get_AudioSettings(long nChannel);
	int get_Volume(eVolumeSelection volumeSeletcion, int Channel);
	void set_Volume(eVolumeSelection volumeSeletcion, int Channel, int newVal);
	void AudioForceRecord(int Channel, bool Active);

    //Properties
	int	 LiveChannel { get; set; }
	/// <summary>
	/// Holds one entry per channel, with the index standing for the channel number.
	/// </summary>
	int[] 	 Volume { get; set; }
	nint		StatusWindow { get; set; }
	nint		ViewWindow { get; set; }
	int		ViewChannel { get; set; }
	}
}
