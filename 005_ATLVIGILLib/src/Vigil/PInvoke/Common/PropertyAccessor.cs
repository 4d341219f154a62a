using System;
using Vigil.PInvoke.Common;
using Vigil.PInvoke.Common.Api;

namespace Vigil.PInvoke.Common
{
    /// <summary>
    /// Indexed property that forwards each access to delegates together with the parent's current
    /// native handle.
    /// </summary>
    public class PropertyAccessor<IteratorType, ValueType>
    {
        private AbstractNativeObjectWrapper Parent;
        private Action<System.Runtime.InteropServices.HandleRef, IteratorType, ValueType>? Setter;
        private Func<System.Runtime.InteropServices.HandleRef, IteratorType, ValueType>? Getter;

        public PropertyAccessor(AbstractNativeObjectWrapper Parent, Func<System.Runtime.InteropServices.HandleRef, IteratorType, ValueType>? Getter, Action<System.Runtime.InteropServices.HandleRef, IteratorType, ValueType>? Setter)
        {
            this.Parent = Parent;
            this.Getter = Getter;
            this.Setter = Setter;
            return;
        }

        public ValueType this[IteratorType index]
        {
            get
            {
                // With no getter, reads return the default of ValueType.
                return Getter != null ? Getter(Parent.GetHandle(), index) : default;
            }
            set
            {
                // With no setter, assignments are silently ignored.
                if (Setter != null)
                    Setter(Parent.GetHandle(), index, value);
            }
        }
    }
}
