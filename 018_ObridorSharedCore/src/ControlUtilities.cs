using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Obridor.Shared.Core
{
  public class ControlUtilities
  {
    private ControlUtilities()
    {
    }

    /// <summary>
    /// Mono draws no text in a label that is not taller than its font's line, nor the part of a
    /// one-line label's text that is wider than the label, as the designer's labels are with Mono's
    /// substitute font: such labels are made one pixel taller than the line and as wide as their text,
    /// keeping a right-aligned text's right edge.
    /// </summary>
    public static void FitLabelsToFont( Control parent )
    {
      foreach ( Control control in parent.Controls )
      {
        Label label = control as Label;
        if ( label != null && !label.AutoSize && label.Height < 2 * label.Font.Height )
        {
          int grow = System.Math.Max(0, label.PreferredWidth - label.Width);
          label.Height = System.Math.Max(label.Height, label.Font.Height + 1);
          label.Width += grow;
          if ( label.TextAlign.ToString().EndsWith("Right") )
          {
            label.Left -= grow;
          }
        }
        FitLabelsToFont(control);
      }
    }

    /// <summary>
    /// Add an item to a combobox and sort the items
    /// </summary>
    /// <param name="list">The combobox to add the items to</param>
    /// <param name="item">The item to add to the combobox</param>
    public static void AddItemToCombobox( ComboBox list, object item )
    {
      // An empty list needs no sorting or duplicate check.
      if ( list.Items.Count == 0 )
      {
        list.Items.Add(item);
        return;
      }

      var list_items = new List<string>();
      for ( var index = 0; index < list.Items.Count; ++index )
      {
        list_items.Add(list.Items[index].ToString());
      }

      if ( list_items.Contains(item.ToString()) )
      {
        return;
      }

      list_items.Add(item.ToString());
      list_items.Sort();
      // The index among the sorted strings equals the insert index, because the new text was added
      // to a copy of the current items.
      var item_index = list_items.IndexOf(item.ToString());
      list.Items.Insert(item_index, item);
    }

    /// <summary>
    /// Add a list of items to a combobox
    /// </summary>
    public static void AddItemsToCombobox( ComboBox list, object[] items )
    {
      foreach ( var item in items )
      {
        AddItemToCombobox(list, item);
      }
    }

    /// <summary>
    /// Remove all the item from a combobox except those in the list provided to keepItems
    /// </summary>
    /// <param name="list">The combobox</param>
    /// <param name="keepItems">A list of items to keep</param>
    public static void RemoveElementsFromCombobox( ComboBox list, string[] keepItems )
    {
      // Walks backwards so that RemoveAt does not shift the items still to be checked.
      for ( var index = list.Items.Count - 1; index >= 0; --index )
      {
        if ( !keepItems.Contains(list.Items[index].ToString()) )
        {
          list.Items.RemoveAt(index);
        }
      }
    }

    /// <summary>
    /// Sets the selected item in the combobox
    /// </summary>
    public static void SetComboboxSelectedItem( ComboBox list, string item )
    {
      // Returning early avoids setting SelectedIndex again and raising change events for the same
      // item. If no item's text matches, the selection is left as it was.
      if ( list.SelectedItem != null && list.SelectedItem.ToString() == item )
      {
        return;
      }

      for ( var index = 0; index < list.Items.Count; ++index )
      {
        if ( list.Items[index].ToString() != item )
        {
          continue;
        }

        list.SelectedIndex = index;
        break;
      }
    }
  }
}
