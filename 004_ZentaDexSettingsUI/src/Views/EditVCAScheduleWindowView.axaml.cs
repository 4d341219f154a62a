using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;

using Vigil.Avalonia.Controls;
using System.Diagnostics.CodeAnalysis;

namespace ZentaDex.Settings.UI.Views
{
    /// <summary>
    /// OK and Cancel take Enter and Escape through HotKey in the XAML.
    /// </summary>
    public class EditVCAScheduleWindowView : VigilWindow
    {
        internal Button ButtonOK;
        internal Button ButtonCancel;

        public EditVCAScheduleWindowView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The null-forgiving Find calls satisfy MemberNotNull; if the XAML loses a button with
        /// that Name, the field silently stays null.
        /// </summary>
        [MemberNotNull(nameof(ButtonCancel), nameof(ButtonOK))]
        [ExcludeFromCodeCoverage]
        public void InitializeComponent(bool loadXaml = true, bool attachDevTools = true)
        {
            if (loadXaml)
                AvaloniaXamlLoader.Load(this);
            ButtonOK = this.Find<Button>("ButtonOK")!;
            ButtonCancel = this.Find<Button>("ButtonCancel")!;
        }
    }
}
