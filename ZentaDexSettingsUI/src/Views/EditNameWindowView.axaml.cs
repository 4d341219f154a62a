/*
 * Window code-behind that, once its data context is set, loads a window icon chosen by the view
 * model's edit mode.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Platform;
using Vigil.Avalonia.Controls;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views
{
    public partial class EditNameWindowView : VigilWindow
    {
        public EditNameWindowView()
        {
            InitializeComponent();
            SetDefaultControl(Text);
        }

        protected override void OnDataContextChanged(EventArgs e)
        {
            base.OnDataContextChanged(e);
            // The icon is assigned only once, so later data context changes keep the first icon
            // even if the mode differs.
            if (Icon == null)
            {
                EditNameWindowViewModel? vm = DataContext as EditNameWindowViewModel;
                // A null or non-matching data context counts as add mode, which loads
                // add_name.ico.
                bool bEdit = vm?.EditMode ?? false;
                string path = bEdit ? "edit_name" : "add_name";
                Icon = new WindowIcon(AssetLoader.Open(new Uri("avares://ZentaDex.Settings.UI/Assets/" + path + ".ico")));
            }
        }
    }
}
