/*
 * Wraps a native system object that reports on drives. DriveCount gives a count, and DriveStatus
 * reads one tagDriveStatus per index through an accessor. The native entry points are declared in
 * the nested SystemPInvoke class, all Cdecl with ANSI strings from the vigilsystem library.
 */
using System;
using System.Runtime.InteropServices;
using ATLSYSTEMLib;
using Vigil.PInvoke;
using Vigil.PInvoke.Common;
using Vigil.PInvoke.Interfaces;

namespace ATLSYSTEMLib
{
	public class System : AbstractNativeObjectWrapper, ISystem
	{
		#region PROPERTIES
		public int DriveCount => SystemPInvoke.CSystem__get_DriveCount(m_oNativeHandle);


		public PropertyAccessor<int, tagDriveStatus> DriveStatus;
		#endregion
		#region CONSTRUCTORS
		public System()
			: base(SystemPInvoke.CSystem_new, SystemPInvoke.CSystem_delete)
		{
			// Each read through the accessor makes one native call for the given drive index; no
			// status is cached.
			DriveStatus = new PropertyAccessor<int, tagDriveStatus>(this,
				(handle, nDriveIndex) => SystemPInvoke.CSystem__get_DriveStatus(m_oNativeHandle, nDriveIndex));
		}
		#endregion
		#region METHODS
		#endregion
		#region PINVOKE
		public static class SystemPInvoke
		{
			[DllImport("vigilsystem", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CSystem_new")]
			public static extern IntPtr CSystem_new();

			[DllImport("vigilsystem", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CSystem_delete")]
			public static extern void CSystem_delete([In][Out] HandleRef self);

			[DllImport("vigilsystem", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CSystem__get_DriveCount")]
			public static extern int CSystem__get_DriveCount([In][Out] HandleRef self);

			/// <summary>
			/// tagDriveStatus is returned by value, so its managed layout must match the native
			/// definition.
			/// </summary>
			[DllImport("vigilsystem", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CSystem__get_DriveStatus")]
			public static extern tagDriveStatus CSystem__get_DriveStatus([In][Out] HandleRef self, int nDriveIndex);
		}
		#endregion
	}
}
