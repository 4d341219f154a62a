using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views
{
    /// <summary>
    /// The window view for the sequence control window.
    /// </summary>
    public partial class SequenceControlWindowView : VigilWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceControlWindowView"/> class.
        /// </summary>
        public SequenceControlWindowView()
        {
            // Loads the XAML layout; the named toggle buttons and close button exist only after
            // this call returns.
            InitializeComponent();
        }
    }
}
