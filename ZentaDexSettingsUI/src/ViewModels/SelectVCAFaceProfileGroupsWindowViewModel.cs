/*
 * Lets the user tick face-profile groups and returns the ticked group ids. Each group is wrapped
 * in a ProfileGroupItem, pre-ticked when its id is in the list it was given. Select all and select
 * none rebuild the items with every flag set the same way. OnOK closes with OK only when at least
 * one group is ticked, and callers then read SelectedIDs.
 */
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using ZentaDex.Settings.Configuration.ServerSettings;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.ViewModels;

public class SelectVCAFaceProfileGroupsWindowViewModel: ViewModelBase
   {
   public class ProfileGroupItem
      {
      public bool Selected { get; set; }
      public string Name { get { return Group.name; } }
      public VCAFaceProfileGroup Group { get; set; } = new();

      /// <summary>
      /// Supplies the group name as the item's display text.
      /// </summary>
      public override string ToString()
         {
         return Name;
         }
      }

   private readonly ObservableCollection<ProfileGroupItem> profileGroupItems = [];

   /// <summary>
   /// Rebuilt on each read from the current items, in list order, so it reflects any tick made
   /// since the last read.
   /// </summary>
   public List<int> SelectedIDs
      {
      get
         {
         List<int> ids = [];
         foreach(ProfileGroupItem item in profileGroupItems.Where(i => i.Selected))
            ids.Add(item.Group.id);

         return ids;
         }
      }

   public SelectVCAFaceProfileGroupsWindowViewModel(VCAFaceProfileGroups groups, List<int> selectedIds)
      {
      LoadGroups(groups, selectedIds);
      }

   private void LoadGroups(VCAFaceProfileGroups groups, List<int> selectedIds)
      {
      profileGroupItems.Clear();
      foreach(VCAFaceProfileGroup g in groups.groups)
         profileGroupItems.Add(new()
            {
            Group = g,
            Selected = selectedIds.Contains(g.id)
            });
      }

   private void ReloadGroups(bool selectAll)
      {
      // The items are snapshotted before Clear so their groups can be re-added. New item objects
      // are created because ProfileGroupItem raises no change events, so only the collection
      // changes make the view redraw.
      List <ProfileGroupItem> items = [.. profileGroupItems];

      profileGroupItems.Clear();
      foreach(ProfileGroupItem i in items)
         profileGroupItems.Add(new()
            {
            Group = i.Group,
            Selected = selectAll
            });
      }

   private async Task<bool> Validate()
      {
      // An empty selection shows a message and blocks closing; OnOK waits for the prompt before
      // returning false.
      if(SelectedIDs.Count == 0)
         {
         await Prompt(VigilLocalization.GetString("IDS_SELECT_AT_LEAST_ONE_PROFILE_GROUP", "Please select at least one profile group.", false, false, false, false), null, VigilMessageBox.Icon.Information, VigilMessageBox.Buttons.OK);
         return false;
         }

      return true;
      }

   #region USER INTERFACE VIEW BINDINGS

   public ObservableCollection<ProfileGroupItem> ProfileGroupItems { get { return profileGroupItems; } }

   public void OnSelectAll()
      {
      ReloadGroups(true);
      }

   public void OnSelectNone()
      {
      ReloadGroups(false);
      }

   public async void OnOK()
      {
      if(await Validate())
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
