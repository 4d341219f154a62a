/*
 * Base for managed wrappers that each own one native object. A constructor gets the pointer from a
 * creator function or adopts one passed in, stores it in a HandleRef, and keeps the deleter. The
 * first Dispose, or the finalizer, calls the deleter and then swaps in a zero handle, so GetHandle
 * returns a zero handle from then on.
 */
using System;

namespace Vigil.PInvoke
{
    public abstract partial class AbstractNativeObjectWrapper : IDisposable
    {

        /// <summary>
        /// Guards the single release. It starts true and the first Dispose(bool) call clears it.
        /// </summary>
        private bool IsActive = true;
        /// <summary>
        /// The native delete function. The parameterless constructor leaves it null, and then
        /// nothing is deleted.
        /// </summary>
        private System.Action<System.Runtime.InteropServices.HandleRef> ObjDel;

        /// <summary>
        /// The HandleRef pairs the pointer with this wrapper. That keeps the wrapper alive until a
        /// P/Invoke call taking it returns, so the finalizer cannot delete the native object
        /// mid-call.
        /// </summary>
        protected System.Runtime.InteropServices.HandleRef m_oNativeHandle;

        public AbstractNativeObjectWrapper()
        {
            m_oNativeHandle = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
        }
        
        public AbstractNativeObjectWrapper(System.Func<nint> nativeObjectCreater, System.Action<System.Runtime.InteropServices.HandleRef> nativeObjectDeleter)
        {
            this.ObjDel = nativeObjectDeleter;
            // With a null creator the handle stays the default HandleRef, whose pointer is zero,
            // so Dispose skips the deleter.
            if (nativeObjectCreater != null)
            {
                this.m_oNativeHandle = new System.Runtime.InteropServices.HandleRef(this, nativeObjectCreater());
            }
        }
        
        public AbstractNativeObjectWrapper(nint ptr, System.Func<nint> ObjNew, System.Action<System.Runtime.InteropServices.HandleRef> ObjDel)
        {
            this.IsActive = true;
            this.ObjDel = ObjDel;
            // Zero means there is no existing object, so ObjNew is called. ObjNew is not
            // null-checked here.
            if (ptr == System.IntPtr.Zero)
            {
                this.m_oNativeHandle = new System.Runtime.InteropServices.HandleRef(this, ObjNew());
                return;
            }
            // A non-zero ptr is adopted as owned, and the deleter will run on it at Dispose.
            this.m_oNativeHandle = new System.Runtime.InteropServices.HandleRef(this, ptr);
        }
        
        public System.Runtime.InteropServices.HandleRef GetHandle()
        {
            return this.m_oNativeHandle;
        }
        
        ~AbstractNativeObjectWrapper()
        {
            // If Dispose was never called, the native deleter runs on the finalizer thread.
            Dispose(false);
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Deletes the native object once; a second Dispose or the finalizer finds IsActive false.
            if (!IsActive)
                return;
            IsActive = false;
            // The disposing flag is not read, so the deleter runs the same way on both the Dispose
            // path and the finalizer path.
            if (ObjDel != null && m_oNativeHandle.Handle != System.IntPtr.Zero)
                ObjDel(m_oNativeHandle);
            m_oNativeHandle = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
        }
    }
}
