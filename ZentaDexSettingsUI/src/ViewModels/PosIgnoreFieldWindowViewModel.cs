/*
 * Edits one ignore-text rule, made of a field selection and a text. It works on a clone of the
 * passed settings, or on new settings when none are passed. OnOK trims the text and sets OK and
 * closes only when the trimmed text is not empty; OnCancel closes without setting OK.
 */
using System;
using System.Threading.Tasks;
using ZentaDex.Settings.Configuration.Data;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using Vigil.Avalonia;

namespace ZentaDex.Settings.UI.ViewModels;

public class POSIgnoreFieldWindowViewModel : ViewModelBase
{
  public POSIgnoreFieldWindowViewModel(VigilPOSIgnoreText settings)
  {
    Settings = settings?.Clone() ?? new VigilPOSIgnoreText();
  }

  public VigilPOSIgnoreText Settings { get; private set; }

  #region Methods

  private async Task<bool> Validate()
  {
    // Trimming goes through the Text setter, so the trimmed value is stored in Settings before the
    // empty check.
    Text = Text.Trim();
    if (string.IsNullOrEmpty(Text))
    {
      await Prompt(VigilLocalization.GetString("IDS_IGNORETEXTEMPTY", "Please supply a valid entry before continuing."), null, VigilMessageBox.Icon.Exclamation);
      return false;
    }

    return true;
  }

  #endregion

  #region Properties

  public int SelectedFieldIndex
  {
    get => (int)Settings.Field;
    set => Settings.Field = (Support.EnumPOSIgnoreTextField)value;
  }

  public string Text
  {
    get { return Settings.Text; }
    set { Settings.Text = value; RefreshUI(); }
  }

  #endregion

  #region Command Handling

  public async void OnOK()
  {
    if (await Validate())
    {
      OK = true;
      Close();
    }
  }

  public void OnCancel()
  {
    Close();
  }

  #endregion

}
