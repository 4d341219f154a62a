using Vigil.Avalonia.Controls;
using Avalonia.Controls;
using Avalonia.Interactivity;
using ZentaDex.Net;

namespace ZentaDex.Settings.UI.Views
{
    /// <summary>Defines the <see cref="VigilConnectUserWindowView" />.</summary>
    public partial class VigilConnectUserWindowView : VigilWindow
    {
        /// <summary>Initializes a new instance of the <see cref="VigilConnectUserWindowView" /> class.</summary>
        public VigilConnectUserWindowView()
        {
            // Loads the compiled markup, which binds the title, token and OK/Cancel commands to
            // the DataContext by name, since compiled bindings are off.
            this.InitializeComponent();
        }
    }
}
