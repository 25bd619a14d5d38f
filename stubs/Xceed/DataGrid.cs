// Stand-in for Xceed.Wpf.DataGrid: the members the plug-ins call, built on WPF's own DataGrid and
// CollectionViewSource. A detail template is the DataGrid's row details. It checks no licence.
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/datagrid", "Xceed.Wpf.DataGrid")]

namespace Xceed.Wpf.DataGrid
{
    /// <summary>Holds the key a caller sets; nothing reads it.</summary>
    public static class Licenser
    {
        public static string LicenseKey { get; set; }
    }

    /// <summary>The view source a grid binds to.</summary>
    public class DataGridCollectionViewSource : CollectionViewSource
    {
    }

    /// <summary>A row of a <see cref="DataGridControl"/>.</summary>
    public class DataRow : DataGridRow
    {
    }

    /// <summary>A grid whose items show their details when expanded.</summary>
    public class DataGridControl : System.Windows.Controls.DataGrid
    {
        public DataGridControl()
        {
            RowDetailsVisibilityMode = DataGridRowDetailsVisibilityMode.Collapsed;
        }

        public void ExpandDetails(object item)
        {
            ShowDetails(item, Visibility.Visible);
        }

        public void CollapseDetails(object item)
        {
            ShowDetails(item, Visibility.Collapsed);
        }

        /// <summary>
        /// Where the row style binds the details' visibility (to the item's own flag), that binding
        /// stays in force and decides; elsewhere the item's details take the given visibility.
        /// </summary>
        private void ShowDetails(object item, Visibility visibility)
        {
            if (RowStyle != null && RowStyle.Setters.OfType<Setter>().Any(s => s.Property == DataGridRow.DetailsVisibilityProperty))
                ClearDetailsVisibilityForItem(item);
            else
                SetDetailsVisibilityForItem(item, visibility);
        }

        /// <summary>Reads the named property of the item the detail template shows; false where it has none.</summary>
        public bool TryGetDetailTemplateProperty(object item, string name, out object value)
        {
            var property = item?.GetType().GetProperty(name);
            value = property != null ? property.GetValue(item) : (object)false;
            return property != null;
        }

        /// <summary>The context of the grid that holds the element, with the item of the row it sits in.</summary>
        public static DataGridContext GetDataGridContext(DependencyObject element)
        {
            object item = null;
            for (var node = element; node != null; node = VisualTreeHelper.GetParent(node))
            {
                if (item == null && node is DataGridRow row)
                    item = row.Item;
                if (node is System.Windows.Controls.DataGrid grid)
                    return new DataGridContext(grid, item ?? grid.CurrentItem, GetDataGridContext(VisualTreeHelper.GetParent(grid)));
            }
            return null;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DataRow();
        }
    }

    /// <summary>A grid seen from one of its elements: its selection, current item and the grid around it.</summary>
    public class DataGridContext
    {
        private readonly System.Windows.Controls.DataGrid grid;

        internal DataGridContext(System.Windows.Controls.DataGrid grid, object currentItem, DataGridContext parent)
        {
            this.grid = grid;
            CurrentItem = currentItem;
            ParentDataGridContext = parent;
        }

        public IList SelectedItems => grid.SelectedItems;

        public object CurrentItem { get; }

        public DataGridContext ParentDataGridContext { get; }
    }
}
