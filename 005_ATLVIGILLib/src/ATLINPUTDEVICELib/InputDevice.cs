using ATLINPUTDEVICELib;

namespace ATLINPUTDEVICELib
{
	/// <summary>
	/// Has no members; it exists only to satisfy IInputDevice.
	/// </summary>
	public class InputDevice : IInputDevice
	{
	}
}
