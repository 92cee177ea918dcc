using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obridor.Studio.Controls.AvailableBasemaps {
  public partial class AvailableBasemapsControl : UserControl {
       
    public AvailableBasemapsControl() {
      InitializeComponent();

      // A width of -1 fits the column to its widest item only at the moment it is set. Each add
      // and remove sets it again.
      lvwAvailable.Columns[0].Width = -1; // autosize to widest item
      lvwSelected.Columns[0].Width = -1;

      // This is based on the list font so the bold default keeps the same family and size as the
      // other items. One instance is shared by every bold item.
      boldFont = new Font(lvwAvailable.Font, FontStyle.Bold);
      // Nothing is focused yet, so Add, Remove, Up and Down start disabled.
      UpdateButtonState();
    }

    public string DefaultBasemap { get { return defaultBasemap; } }

    private string defaultBasemap = "";

    /// <summary>
    /// returns the names of all of the available basemaps
    /// </summary>
    public string[] AvailableBasemaps {
      get {
        var result = new List<string>();
        foreach (ListViewItem i in this.lvwAvailable.Items) {
          result.Add(i.Text);
        }

        return result.ToArray();
      }
    }

    /// <summary>
    /// returns the names of the selected basemaps
    /// </summary>
    public string[] SelectedBasemaps {
      get {
        var result = new List<string>();
        foreach (ListViewItem i in this.lvwSelected.Items) {
          result.Add(i.Text);
        }

        return result.ToArray();
      }
    }

    /// <summary>
    /// Sets the name of the basemap to be the default basemap
    /// with the current values
    /// </summary>
    /// <param name="name"></param>
    public void SetDefaultBasemap(string name) {
      // The name is stored before the restyle because UpdateDefaultBasemap bolds by this field. It
      // is not checked against either list.
      defaultBasemap = name;
      UpdateDefaultBasemap();
      BasemapChanged(this, new EventArgs());
    }

    /// <summary>
    /// the basemap choice changed event
    /// </summary>
    [Browsable(true)]
    [Category("Action")]
    [Description("Invoked when the basemap selection changed")]
    public event EventHandler BasemapChanged = delegate { };
    private void BasemapsChanged(object sender, EventArgs e) {
      if (BasemapChanged != null) {
        BasemapChanged(this, e);
      }
    }

    /// <summary>
    /// Adds a new basemap to the list of available basemaps.  
    /// </summary>
    /// <param name="name"></param>
    public void AddAvailableBasemap(string name) {
      // Names are unique within a list, compared ordinally and ignoring case, so "Road" and "road"
      // are the same basemap. A repeat add returns without raising the event.
      if (FindListViewItem(name, this.lvwAvailable) != null) {
        return;
      }
      this.lvwAvailable.Items.Add(new ListViewItem(name));
      this.lvwAvailable.Columns[0].Width = -1; // autosize to widest item
      this.UpdateButtonState();
      BasemapChanged(this, new EventArgs());
    }

    /// <summary>
    /// removes a basemap from the list of available basemaps
    /// </summary>
    /// <param name="name"></param>
    public void RemoveAvailableBasemap(string name) {
      ListViewItem item = FindListViewItem(name, this.lvwAvailable);
      if (item == null) {
        return;
      }
      this.lvwAvailable.Items.Remove(item);
      this.lvwAvailable.Columns[0].Width = -1; // autosize to widest item
      this.UpdateButtonState();
      BasemapChanged(this, new EventArgs());
    }

    /// <summary>
    /// Sets a basemap as selected
    /// </summary>
    /// <param name="name"></param>
    public void AddSelectedBasemap(string name) {
      ListViewItem item = FindListViewItem(name, this.lvwSelected);
      if (item != null) {
        return;
      }
      item = new ListViewItem(name);
      // A default chosen before the basemap was selected still shows in bold once it is added
      // here.
      if (name.Equals(defaultBasemap, StringComparison.CurrentCultureIgnoreCase)) {
        item.Font = boldFont;
      }

      this.lvwSelected.Items.Add(item);
      this.lvwSelected.Columns[0].Width = -1; // autosize to widest item
      this.UpdateButtonState();
      BasemapChanged(this, new EventArgs());
    }

    /// <summary>
    /// Removes a basemap from the selected basemaps
    /// </summary>
    /// <param name="name"></param>
    public void RemoveSelectedBasemap(string name) {
      ListViewItem item = FindListViewItem(name, this.lvwSelected);
      if (item == null) {
        return;
      }
      this.lvwSelected.Items.Remove(item);
      this.lvwSelected.Columns[0].Width = -1; // autosize to widest item
      this.UpdateButtonState();
      BasemapChanged(this, new EventArgs());
    }

    /// <summary>
    /// Moves an available basemap to the end of the list 
    /// of selected basemaps
    /// </summary>
    /// <param name="name"></param>
    public void MoveAvailableToSelected(string name) {
      if (this.FindListViewItem(name, this.lvwAvailable) == null) {
        return;
      }
      // Removal and addition each raise BasemapChanged, so the host is notified twice for one
      // move.
      this.RemoveAvailableBasemap(name);
      this.AddSelectedBasemap(name);
      // AddSelectedBasemap appends, so the moved item is the last one in the selected list.
      this.lvwSelected.Items[this.lvwSelected.Items.Count - 1].Focused = true;
      this.lvwSelected.Items[this.lvwSelected.Items.Count - 1].Selected = true;
      this.lvwSelected.Items[this.lvwSelected.Items.Count - 1].EnsureVisible();
    }

    /// <summary>
    /// Moves an selected basemap to the end of the list 
    /// of available basemaps
    /// </summary>
    /// <param name="name"></param>
    public void MoveSelectedToAvailable(string name) {
      if (this.FindListViewItem(name, this.lvwSelected) == null) {
        return;
      }
      this.RemoveSelectedBasemap(name);
      this.AddAvailableBasemap(name);
      this.lvwAvailable.Items[this.lvwAvailable.Items.Count - 1].Focused = true;
      this.lvwAvailable.Items[this.lvwAvailable.Items.Count - 1].Selected = true;
      this.lvwAvailable.Items[this.lvwAvailable.Items.Count - 1].EnsureVisible();
    }

    /// <summary>
    /// Moves a selected basemap up the list of 
    /// selected basemaps one step
    /// </summary>
    /// <param name="name"></param>
    public void MoveSelectedUp(string name) {
      if (this.FindListViewItem(name, this.lvwSelected) == null){
        return;
      }
      // The index is read before removal so the reinsert lands one place higher. With A,B,C and C
      // at 2, removing gives A,B and inserting at 1 gives A,C,B.
      int itmIndex = this.FindItemIndex(name, this.lvwSelected);
      if (itmIndex == 0) {
        return;
      }
      this.RemoveSelectedBasemap(name);
      this.lvwSelected.Items.Insert(itmIndex - 1, name);
      this.lvwSelected.Items[itmIndex - 1].Focused = true;
      this.lvwSelected.Items[itmIndex - 1].Selected = true;
      this.lvwSelected.Items[itmIndex - 1].EnsureVisible();
      this.UpdateButtonState();
      // RemoveSelectedBasemap already raised the event once; this second one reports the final
      // order after the insert.
      BasemapChanged(this, new EventArgs());
    }

    /// <summary>
    /// Moves a selected basemap down the list of 
    /// selected basemaps one step
    /// </summary>
    /// <param name="name"></param>
    public void MoveSelectedDown(string name) {
      if (this.FindListViewItem(name, this.lvwSelected) == null) {
        return;
      }
      int itmIndex = this.FindItemIndex(name, this.lvwSelected);
      if (itmIndex == this.lvwSelected.Items.Count - 1) {
        return;
      }
      this.RemoveSelectedBasemap(name);
      // With A,B,C and B at 1, removing gives A,C and inserting at 2 gives A,C,B. The last-item
      // guard above keeps itmIndex + 1 within the shortened list.
      this.lvwSelected.Items.Insert(itmIndex + 1, name);
      this.lvwSelected.Items[itmIndex + 1].Focused = true;
      this.lvwSelected.Items[itmIndex + 1].Selected = true;
      this.lvwSelected.Items[itmIndex + 1].EnsureVisible();
      this.UpdateButtonState();
      BasemapChanged(this, new EventArgs());
    }

    /// <summary>
    /// Updates the current button state based on the
    /// current values in the selection controls 
    /// </summary>
    public void UpdateButtonState() {
      // The buttons follow the focused item rather than the selection, because the click handlers
      // read FocusedItem.
      this.btnAdd.Enabled = this.lvwAvailable.FocusedItem != null ? true : false;
      this.btnRemove.Enabled =  this.lvwSelected.FocusedItem != null ? true : false;
      // Up is disabled on the first item and Down on the last, matching the early returns in
      // MoveSelectedUp and MoveSelectedDown.
      this.btnUp.Enabled =  this.lvwSelected.FocusedItem == null || this.lvwSelected.FocusedItem.Index == 0 ? false : true;
      this.btnDown.Enabled = this.lvwSelected.FocusedItem == null || this.lvwSelected.FocusedItem.Index == this.lvwSelected.Items.Count - 1 ? false : true;
      this.btnSetDefault.Enabled = this.lvwSelected.FocusedItem != null && this.lvwSelected.FocusedItem.Text == this.defaultBasemap ? false :
        (this.lvwSelected.FocusedItem != null) ? true : true;
    }

    /// <summary>
    /// Sets the active tem for editing on the available basemap list
    /// </summary>
    /// <param name="name"></param>
    public void SelectAvailableBasemap(string name) {
      int itmIndex = this.FindItemIndex(name, this.lvwAvailable);
      this.SelectAvailableBasemap(itmIndex);
    }

    /// <summary>
    /// Sets the last item in the available basemap list to the 
    /// active item for editing
    /// </summary>
    public void SelectLastAvailableBasemap() {
      if(this.lvwAvailable.Items.Count == 0) {
        return;
      }
      this.SelectAvailableBasemap(this.lvwAvailable.Items.Count - 1);
    }
    
    /// <summary>
    /// Sets an item in the available basemap list as the 
    /// active item for editing
    /// </summary>
    public void SelectAvailableBasemap(int index) {
      // An empty list is ignored. Otherwise the index must lie within the list.
      if (this.lvwAvailable.Items.Count == 0) {
        return;
      }
      this.lvwAvailable.Items[index].Focused = true;
      this.lvwAvailable.Items[index].Selected = true;
      this.lvwAvailable.Items[index].EnsureVisible();
      this.UpdateButtonState();
    }


    /// <summary>
    /// Sets the active tem for editing on the selected basemap list
    /// </summary>
    /// <param name="name"></param>
    public void SelectSelectedBasemap(string name) {
      int itmIndex = this.FindItemIndex(name, this.lvwSelected);
      this.SelectSelectedBasemap(itmIndex);
    }

    /// <summary>
    /// Sets the last item in the selected basemap list to the 
    /// active item for editing
    /// </summary>
    public void SelectLastSelectedBasemap() {
      if (this.lvwSelected.Items.Count == 0) {
        return;
      }
      this.SelectSelectedBasemap(this.lvwSelected.Items.Count - 1);
    }

    /// <summary>
    /// Sets an item in the selected basemap list as the 
    /// active item for editing
    /// </summary>
    public void SelectSelectedBasemap(int index) {
      if (this.lvwSelected.Items.Count == 0) {
        return;
      }
      this.lvwSelected.Items[index].Focused = true;
      this.lvwSelected.Items[index].Selected = true;
      this.lvwSelected.Items[index].EnsureVisible();
      this.UpdateButtonState();
    }
    
    /// <summary>
    /// Clears all of the basemap values from the control
    /// </summary>
    public void Clear() {
      // Each clear raises its own event, so the host is notified twice.
      this.ClearAvailable();
      this.ClearSelected();
    }
    
    /// <summary>
    /// Clears all of the available basemaps
    /// </summary>
    public void ClearAvailable() {
      // defaultBasemap is kept, so a basemap added again later is bolded if it was the default.
      this.lvwAvailable.Items.Clear();
      BasemapChanged(this, new EventArgs());
    }

    /// <summary>
    /// Clears all of the selected basemaps
    /// </summary>
    public void ClearSelected() {
      this.lvwSelected.Items.Clear();
      BasemapChanged(this, new EventArgs());
    }

    /// <summary>
    /// Adds an available basemap to the list of selected basemaps
    /// </summary>
    private void btnAdd_Click(object sender, EventArgs e) {
      // This runs only while the button is enabled, which requires a focused available item.
      string name = this.lvwAvailable.FocusedItem.Text;
      this.MoveAvailableToSelected(name);
    }


    /// <summary>
    /// Removes a selected basemap from the list of selected basemaps
    /// </summary>
    private void btnRemove_Click(object sender, EventArgs e) {
      string name = this.lvwSelected.FocusedItem.Text;
      MoveSelectedToAvailable(name);
    }
    
    /// <summary>
    /// Moves the selected basemap up one item in the selected basemaps list
    /// </summary>
    private void btnUp_Click(object sender, EventArgs e) {
      string name = this.lvwSelected.FocusedItem.Text;
      MoveSelectedUp(name);
    }
    
    /// <summary>
    /// moves the selected basemap down one item in the list of selected basemaps
    /// </summary>
    private void btnDown_Click(object sender, EventArgs e) {
      string name = this.lvwSelected.FocusedItem.Text;
      MoveSelectedDown(name);
    }
    
    /// <summary>
    /// Sets the selected basemap as the default basemap
    /// </summary>
    private void btnSetDefault_Click(object sender, EventArgs e) {
      // The Set default button can be enabled with nothing focused, so focus is checked here.
      if(this.lvwSelected.FocusedItem == null){
        return;
      }
      this.SetDefaultBasemap(this.lvwSelected.FocusedItem.Text);
    }

    /// <summary>
    /// changes the active selected basemap
    /// </summary>
    private void lvwSelected_SelectedIndexChanged(object sender, EventArgs e) {
      UpdateButtonState();
    }

    /// <summary>
    /// changes the active available basemap
    /// </summary>
    private void lvwAvailable_SelectedIndexChanged(object sender, EventArgs e) {
      UpdateButtonState();
    }

    #region util

    /// <summary>
    /// Finds the index of a basemap in a list view of 
    /// basemaps
    /// </summary>
    /// <param name="name"></param>
    /// <param name="lvw"></param>
    /// <returns></returns>
    private int FindItemIndex(string name, ListView lvw) {
      // The position is counted by hand; -1 means no item matched, ignoring case.
      int index = 0;
      foreach (object itm in lvw.Items) {
        if (((ListViewItem)itm).Text.Equals(name, StringComparison.OrdinalIgnoreCase)) {
          return index;
        }
        index++;
      }
      return -1;
    }

    /// <summary>
    /// Finds an item in the a list view of basemaps
    /// </summary>
    /// <param name="name"></param>
    /// <param name="lvw"></param>
    /// <returns></returns>
    private ListViewItem FindListViewItem(string name, ListView lvw) {
      foreach (ListViewItem itm in lvw.Items) {
        if (itm.Text.Equals(name, StringComparison.OrdinalIgnoreCase)) {
          return itm;
        }
      }
      return null;
    }

    /// <summary>
    /// Updates the basemap in the selected basemas list 
    /// to show that it is the default basemap
    /// </summary>
    private void UpdateDefaultBasemap() {
      // With no selected items there is nothing to restyle and no column to refit.
      if (this.lvwSelected.Items.Count == 0) {
        return;
      }
      foreach (ListViewItem itm in this.lvwSelected.Items) {
        // Every other item is reset to the list font, so only the default is bold after a change
        // of default.
        if (itm.Text.Equals(this.defaultBasemap, StringComparison.OrdinalIgnoreCase)) {
          itm.Font = boldFont;
        } else {
          itm.Font = this.lvwSelected.Font;
        }
      }
      // Bold text is wider, so the column is fitted again.
      this.lvwSelected.Columns[0].Width = -1; // autosize to widest item
    }
    #endregion
  }
}
