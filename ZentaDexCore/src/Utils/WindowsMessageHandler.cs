/*
 * Creates a native window handle from default CreateParams when constructed, and supplies event
 * args that hold a received Windows Message in a settable Msg property.
 */
using System;
using System.Windows.Forms;

namespace ZentaDex.Core.Utils
{
    internal class WindowsMessageHandler : NativeWindow
    {
        public event EventHandler<WindowsMessageHandlerEventArgs> MessageReceived;

        public WindowsMessageHandler()
        {
            CreateParams cp = new CreateParams();
            this.CreateHandle(cp);
        }
    }

    internal class WindowsMessageHandlerEventArgs : EventArgs
    {
        public Message Msg { get; set; }

        public WindowsMessageHandlerEventArgs(ref Message m)
        {
            this.Msg = m;
        }
    }
}
