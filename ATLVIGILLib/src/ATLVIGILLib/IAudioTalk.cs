/*
 * Declares a two-way audio talk contract: create it, start and stop it, set mute, talk and
 * volumes, and read statistics and errors.
 */
namespace ATLVIGILLib
{
public interface IAudioTalk 
	{
	void StartAudioTalk();
	void StopAudioTalk();
	bool Mute { get; set; }
	bool Talk { get; set; }
	long StatOutput { get; }
	long StatInput { get; }
	long VolumeMic { get; set; }
	long VolumeSpeaker { get; set; }
	nint AudioDeviceName { set; }
	bool CreateAudioTalk();
	long ErrorCode { get; }
	/// <summary>
	/// Returned as a native pointer, not a managed string.
	/// </summary>
	nint ErrorDescription { get; }
	bool MuteOnTalk { get; set; }
	long BufferInMillis { get; set; }
	}
}
