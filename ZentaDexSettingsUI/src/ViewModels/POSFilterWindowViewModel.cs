/*
 * Edits a copy of a POS filter's settings in a dialog. The constructor clones the passed settings
 * into Settings and copies their item, code and register lists into observable collections for the
 * view. Add, edit and delete change each entry in two places, the Settings list and its matching
 * observable collection, so the two stay in step. The scalar properties read and write straight
 * through to Settings. The caller reads Settings once OnOK has set OK; OnCancel closes without
 * setting it.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using ZentaDex.Net;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.Configuration.Data;
using Vigil.Avalonia.ViewModels;
using ZentaDex.Settings.Configuration;
using ReactiveUI;
using Vigil.Localization;
using Vigil.Avalonia;

namespace ZentaDex.Settings.UI.ViewModels;

public class POSFilterWindowViewModel : ViewModelBase
{
  private string selectedItem;
  private string selectedCode;
  private string selectedRegister;

  public POSFilterWindowViewModel(VigilPOSFilterSettings settings, string title, bool showRegisters)
  {
    // Working on a clone leaves the caller's settings untouched until the caller copies Settings
    // back after OK.
    Settings = settings.Clone();

    Title = title;
    RegistersAvailable = showRegisters;
    // Seeds the observable lists the view shows; every later change applies the same Remove and
    // Add to Settings and to these lists.
    foreach (var itm in settings.Items)
    {
      items.Add(itm);
    }
    foreach (var itm in settings.Codes)
    {
      codes.Add(itm);
    }
    foreach (var itm in settings.Registers)
    {
      registers.Add(itm);
    }
  }

  public VigilPOSFilterSettings Settings { get; private set; }

  #region Methods

  private readonly ObservableCollection<string> items = new ObservableCollection<string>();
  private readonly ObservableCollection<string> codes = new ObservableCollection<string>();
  private readonly ObservableCollection<string> registers = new ObservableCollection<string>();

  /// <summary>
  /// Opens the name dialog to add an entry (selected is null) or rename one. The current
  /// codes-style list minus the selected name goes to the dialog, so the entry being renamed is not
  /// counted among the others. On OK the text is trimmed and every semicolon stripped, so " A;B "
  /// becomes "AB". Nothing changes if the result is empty or equals the old name. Otherwise the old
  /// name is removed from both lists and the new one appended, so a renamed entry moves to the end.
  /// </summary>
  private async void EditItem(string selected)
  {
    var existingItems = new List<string>(Settings.Items);
    // When adding, selected is null and the empty string is removed instead, so the call always
    // gets a non-null argument.
    existingItems.Remove(selected ?? "");
    string title = selected == null ? VigilLocalization.GetString("IDS_ADD_ITEM", "Add Item", false) : VigilLocalization.GetString("IDS_EDIT_ITEM", "Edit Item", false);
    EditNameWindowViewModel context = new EditNameWindowViewModel(selected ?? "", 50, title, VigilLocalization.GetString("IDS_POSITEM", "Item", false), selected != null, existingItems);
    await ShowDialog(context);
    if (context.OK)
    {
      string itm = context.Text.Trim().Replace(";", "");
      if (!String.IsNullOrEmpty(itm) && itm != selected)
      {
        Settings.Items.Remove(selected ?? "");
        items.Remove(selected ?? "");
        Settings.Items.Add(itm);
        items.Add(itm);
      }
    }
  }

  /// <summary>
  /// Same flow as EditItem, applied to Settings.Codes and the codes collection.
  /// </summary>
  private async void EditCode(string selected)
  {
    var existingItems = new List<string>(Settings.Codes);
    existingItems.Remove(selected ?? "");
    string title = selected == null ? VigilLocalization.GetString("IDS_ADD_CODE", "Add Code", false) : VigilLocalization.GetString("IDS_EDIT_CODE", "Edit Code", false);
    EditNameWindowViewModel context = new EditNameWindowViewModel(selected ?? "", 50, title, VigilLocalization.GetString("IDS_POSCODE", "Code", false), selected != null, existingItems);
    await ShowDialog(context);
    if (context.OK)
    {
      string itm = context.Text.Trim().Replace(";", "");
      if (!String.IsNullOrEmpty(itm) && itm != selected)
      {
        Settings.Codes.Remove(selected ?? "");
        codes.Remove(selected ?? "");
        Settings.Codes.Add(itm);
        codes.Add(itm);
      }
    }
  }

  /// <summary>
  /// Same flow as EditItem, applied to Settings.Registers and the registers collection.
  /// </summary>
  private async void EditRegister(string selected)
  {
    var existingItems = new List<string>(Settings.Registers);
    existingItems.Remove(selected ?? "");
    string title = selected == null ? VigilLocalization.GetString("IDS_ADD_REGISTER", "Add Register", false) : VigilLocalization.GetString("IDS_EDIT_REGISTER", "Edit Register", false);
    EditNameWindowViewModel context = new EditNameWindowViewModel(selected ?? "", 50, title, VigilLocalization.GetString("IDS_DEFAULTREGISTER", "Register", false), selected != null, existingItems);
    await ShowDialog(context);
    if (context.OK)
    {
      string itm = context.Text.Trim().Replace(";", "");
      if (!String.IsNullOrEmpty(itm) && itm != selected)
      {
        Settings.Registers.Remove(selected ?? "");
        registers.Remove(selected ?? "");
        Settings.Registers.Add(itm);
        registers.Add(itm);
      }
    }
  }

  /// <summary>
  /// Does nothing without a selection, so this path never opens the dialog in add mode.
  /// </summary>
  public void EditSelectedItem()
  {
    if (selectedItem != null)
    {
      EditItem(selectedItem);
    }
  }

  public void EditSelectedCode()
  {
    if (selectedCode != null)
    {
      EditCode(selectedCode);
    }
  }

  public void EditSelectedRegister()
  {
    if (selectedRegister != null)
    {
      EditRegister(selectedRegister);
    }
  }

  #endregion

  #region Properties

  public string Title { get; private set; }

  public bool NoSale
  {
    get => Settings.NoSale;
    set => Settings.NoSale = value;
  }

  public bool Void
  {
    get => Settings.Void;
    set => Settings.Void = value;
  }

  /// <summary>
  /// Exposes the compare type as its integer index for a selection list; changing it re-evaluates
  /// which value fields the view enables.
  /// </summary>
  public int CompareTypeIndex
  {
    get => (int)Settings.CompareType;
    set
    {
      Settings.CompareType = (EnumPOSFilterCompareType)value;
      RefreshUI("ValueEnabled");
      RefreshUI("MaxValueEnabled");
    }
  }

  /// <summary>
  /// Value entry is enabled for any index above 0 and the maximum value only for index 4, so index
  /// 0 disables both.
  /// </summary>
  public bool ValueEnabled => CompareTypeIndex > 0;
  public bool MaxValueEnabled => CompareTypeIndex == 4;

  public double Value
  {
    get => Settings.Value;
    set => Settings.Value = value;
  }

  public double MaxValue
  {
    get => Settings.MaxValue;
    set => Settings.MaxValue = value;
  }

  public bool RegistersAvailable { get; private set; }

  public ObservableCollection<string> Items
  {
    get { return items; }
  }

  public ObservableCollection<string> Codes
  {
    get { return codes; }
  }

  public ObservableCollection<string> Registers
  {
    get { return registers; }
  }

  /// <summary>
  /// Setting the selection also refreshes the matching CanEdit flag, which is true whenever a
  /// selection exists.
  /// </summary>
  public string SelectedItem
  {
    get { return selectedItem; }
    set
    {
      this.RaiseAndSetIfChanged(ref selectedItem, value);
      RefreshUI("CanEditItem");
    }
  }

  public string SelectedCode
  {
    get { return selectedCode; }
    set
    {
      this.RaiseAndSetIfChanged(ref selectedCode, value);
      RefreshUI("CanEditCode");
    }
  }

  public string SelectedRegister
  {
    get { return selectedRegister; }
    set
    {
      this.RaiseAndSetIfChanged(ref selectedRegister, value);
      RefreshUI("CanEditRegister");
    }
  }

  public bool CanEditItem
  {
    get { return selectedItem != null; }
  }

  public bool CanEditCode
  {
    get { return selectedCode != null; }
  }

  public bool CanEditRegister
  {
    get { return selectedRegister != null; }
  }

  public bool FilterAnd
  {
    get => Settings.And;
    set => Settings.And = value;
  }

  /// <summary>
  /// FilterAnd and FilterOr are two views of the single Settings.And flag: setting FilterOr to true
  /// stores And as false, and reading it returns the inverse.
  /// </summary>
  public bool FilterOr
  {
    get => !Settings.And;
    set => Settings.And = !value;
  }

  #endregion

  #region Command Handling

  public void OnAddItem()
  {
    EditItem(null);
  }

  public void OnEditItem()
  {
    EditSelectedItem();
  }

  /// <summary>
  /// Removes the selected entry from both the settings list and the displayed list; does nothing
  /// without a selection.
  /// </summary>
  public void OnDeleteItem()
  {
    if (selectedItem != null)
    {
      Settings.Items.Remove(selectedItem);
      items.Remove(selectedItem);
    }
  }

  public void OnAddCode()
  {
    EditCode(null);
  }

  public void OnEditCode()
  {
    EditSelectedCode();
  }

  public void OnDeleteCode()
  {
    if (selectedCode != null)
    {
      Settings.Codes.Remove(selectedCode);
      codes.Remove(selectedCode);
    }
  }

  public void OnAddRegister()
  {
    EditRegister(null);
  }

  public void OnEditRegister()
  {
    EditSelectedRegister();
  }

  public void OnDeleteRegister()
  {
    if (selectedRegister != null)
    {
      Settings.Registers.Remove(selectedRegister);
      registers.Remove(selectedRegister);
    }
  }

  /// <summary>
  /// Marks the dialog as accepted before closing, so the caller knows to apply Settings.
  /// </summary>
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
