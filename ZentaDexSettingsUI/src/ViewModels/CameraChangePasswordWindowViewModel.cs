/*
 * Backs a dialog for choosing a new camera password. Each edit to the new or confirm field
 * triggers a refresh of IsValidPassword, whose getter checks length, then character variety, then
 * matching, and writes the first failure into Error. OnOK sets OK before closing, while OnCancel
 * closes without setting it.
 */
using ReactiveUI;
using System.Linq;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;

namespace ZentaDex.Settings.UI.ViewModels
{
	public class CameraChangePasswordWindowViewModel : ViewModelBase
    {
        #region Variables

        /// <summary>
        /// Only these symbols count toward the symbol character type, and any other punctuation
        /// adds nothing to the score.
        /// </summary>
        readonly char[] validSymbols = ['~', '`', '!', '$', '^', '(', ')', '_', '-', '|', '{', '}', '[', ']', ';', '.', '?'];

        string newPassword = "";
		string confirmPassword = "";

        string error = "";

        #endregion

        #region View Methods

        public string NewPassword
		{
			get => newPassword;

			set
			{
				newPassword = value;
				// Signals IsValidPassword rather than this property, so bindings on validity and
				// Error are re-evaluated after each keystroke.
				RefreshUI("IsValidPassword");
			}
		}

        public string ConfirmPassword
        {
            get => confirmPassword;

            set
            {
                confirmPassword = value;
                RefreshUI("IsValidPassword");
            }
        }

        /// <summary>
        /// Reading this getter sets Error as a side effect. An empty password returns false with no
        /// message, so a blank form shows no error.
        /// </summary>
        public bool IsValidPassword
        {
            get
            {
				if (newPassword.Length == 0)
				{
					Error = "";
					return false;
				}

				if (newPassword.Length < 8)
				{
					Error = VigilLocalization.GetString("IDS_PASSWORD_TOO_SHORT", "Password is too short.");
					return false;
				}

				// Counts up to four types: uppercase, lowercase, digit, and one listed symbol,
				// since the loop stops at the first symbol found. For example, "Abcdefg1" scores 3
				// and passes, while "abcdefgh!" scores 2 and fails.
				int typesScore = 0;
				if (newPassword.Any(c => char.IsUpper(c)))
					typesScore++;
				if (newPassword.Any(c => char.IsLower(c)))
					typesScore++;
				if (newPassword.Any(c => char.IsDigit(c)))
					typesScore++;
				foreach (char symbol in validSymbols)
				{
					if (newPassword.Contains(symbol))
					{
						typesScore++;
						break;
					}
				}
				if (typesScore < 3)
				{
					Error = VigilLocalization.GetString("IDS_PASSWORD_NEEDS_MORE_CHAR_TYPES", "Password needs more character types.");
					return false;
				}

				// Matching is checked last, so a mismatch is reported only once the new password
				// itself passes.
				if (newPassword != confirmPassword)
				{
					Error = VigilLocalization.GetString("IDS_CONFIRM_PASSWORD_NOT_MATCH", "Passwords do not match.");
					return false;
				}

				Error = "";
				return true;
            }
        }

		public string Error
		{
			get => error;
			set => this.RaiseAndSetIfChanged(ref error, value);
		}

		#endregion

		#region Commands

		public void OnOK()
		{
			OK = true;
			Close();
		}

		public void OnCancel()
		{
			Close();
		}

		#endregion
	}
}
