/*
 * Exposes a native input-device object as properties and one-line methods, each passing the
 * wrapper's handle to a native export of the same name. Device names come back as a variant
 * decoded by VariantSerializer. The other values cross as plain ints, longs, bools and strings.
 */
using ATLINPUTDEVICELib;
using Vigil.PInvoke;
using Vigil.PInvoke.Common;

namespace ATLINPUTDEVICELib
{
	/// <summary>
	/// Wraps one native input-device (PTZ keyboard) manager; every member forwards to it.
	/// </summary>
	public class InputDevice : AbstractNativeObjectWrapper, IInputDevice
	{
		public InputDevice() : base(InputDevicePInvoke.CInputDevice__new, InputDevicePInvoke.CInputDevice__delete)
		{
		}

		/// <summary>
		/// Both VariantEnum outputs are discarded. A variant that does not decode to string[], null
		/// included, yields an empty array instead of null.
		/// </summary>
		public string[] GetDeviceNames() => VariantSerializer.Deserialize(InputDevicePInvoke.CInputDevice__GetDeviceNames(m_oNativeHandle), out _, out _) as string[] ?? new string[0];
		public bool StartDevices() => InputDevicePInvoke.CInputDevice__StartDevices(m_oNativeHandle);
		public void StopDevices() => InputDevicePInvoke.CInputDevice__StopDevices(m_oNativeHandle);
		public long ListenerHwnd { get => InputDevicePInvoke.CInputDevice__get_ListenerHwnd(m_oNativeHandle); set => InputDevicePInvoke.CInputDevice__put_ListenerHwnd(m_oNativeHandle, value); }
		public void SetSettingsLocation(long KeyRoot, string KeyPath) => InputDevicePInvoke.CInputDevice__SetSettingsLocation(m_oNativeHandle, KeyRoot, KeyPath);
		public int CurrentMonitor { get => InputDevicePInvoke.CInputDevice__get_CurrentMonitor(m_oNativeHandle); set => InputDevicePInvoke.CInputDevice__put_CurrentMonitor(m_oNativeHandle, value); }
		public bool UseDirectPTZ { get => InputDevicePInvoke.CInputDevice__get_UseDirectPTZ(m_oNativeHandle); set => InputDevicePInvoke.CInputDevice__put_UseDirectPTZ(m_oNativeHandle, value); }
	}
}
