/*
 * Exposes an indexer that forwards each read and write to the supplied delegates, passing the
 * parent wrapper's handle from GetHandle along with the index. With no getter, reads return the
 * default of ValueType. With no setter, writes are silently ignored.
 */
using System;
using Vigil.PInvoke.Common;

namespace Vigil.PInvoke.Common
{
    public class PropertyAccessor<IteratorType, ValueType>
    {
        private AbstractNativeObjectWrapper Parent;
        private Action<System.Runtime.InteropServices.HandleRef, IteratorType, ValueType>? Setter;
        private Func<System.Runtime.InteropServices.HandleRef, IteratorType, ValueType>? Getter;

        public PropertyAccessor(AbstractNativeObjectWrapper parent, Func<System.Runtime.InteropServices.HandleRef, IteratorType, ValueType>? getter = null, Action<System.Runtime.InteropServices.HandleRef, IteratorType, ValueType>? setter = null)
        {
            this.Parent = parent;
            this.Getter = getter;
            this.Setter = setter;
            return;
        }

        public ValueType this[IteratorType index]
        {
            get
            {
                return Getter != null ? Getter(Parent.GetHandle(), index) : default;
            }
            set
            {
                if (Setter != null)
                    Setter(Parent.GetHandle(), index, value);
            }
        }
    }
}
