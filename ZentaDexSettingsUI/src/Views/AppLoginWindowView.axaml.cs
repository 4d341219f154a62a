/*
 * When the window opens, moves keyboard focus to the first visible, empty field among IPAddress,
 * Username and Password.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace ZentaDex.Settings.UI.Views
{
    public partial class AppLoginWindowView : Vigil.Avalonia.Controls.VigilWindow
    {
        public AppLoginWindowView() => InitializeComponent();

        protected override void OnOpened( EventArgs e )
        {
            base.OnOpened( e );

            // Array order sets priority; if every field is hidden or filled, focus is left
            // unchanged.
            foreach ( TextBox tbox in new TextBox[] { IPAddress, Username, Password } )
            {
                if ( tbox.IsVisible && string.IsNullOrEmpty( tbox.Text ) )
                {
                    tbox.Focus();
                    return;
                }
            }
        }
    }
}
