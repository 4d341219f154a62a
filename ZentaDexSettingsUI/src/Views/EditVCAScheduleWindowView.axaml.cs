/*
 * Window class derived from VigilWindow whose constructor only builds its content from the paired
 * markup.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;

using Vigil.Avalonia.Controls;
using System.Diagnostics.CodeAnalysis;

namespace ZentaDex.Settings.UI.Views
{
    public partial class EditVCAScheduleWindowView : VigilWindow
    {
        public EditVCAScheduleWindowView()
        {
            // Named controls from the markup exist only after this call returns.
            InitializeComponent();
        }
    }
}
