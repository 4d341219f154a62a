/*
 * Builds this window's XAML-defined controls, then hands its name text box to SetDefaultControl.
 */
using Avalonia.Controls;
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views
{
	public partial class VCAServerEditWindowView : VigilWindow
	{
		#region Public Constructors

		public VCAServerEditWindowView()
		{
			InitializeComponent();
			
			// InitializeComponent must run first, because it assigns NameTextBox from the XAML.
			SetDefaultControl(NameTextBox);
		}

		#endregion Public Constructors
	}
}
