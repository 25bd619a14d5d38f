using System.Collections;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace RALMETEC.Bill.Plugin.BillDCS.BillUserControl
{
    /// <summary>
    /// Base of the search boxes: a text box whose typing lists matches in a popup grid. Up and Down
    /// move the highlight, Enter or a click takes the highlighted row. The DataContext is the
    /// entry taken, and the box shows it.
    /// </summary>
    public abstract class SearchBoxControl : UserControl
    {
        private TextBox box;
        private Popup pop;
        private DataGrid grid;
        private bool textFromCode;

        protected void Join(TextBox box, Popup pop, DataGrid grid)
        {
            this.box = box;
            this.pop = pop;
            this.grid = grid;
            DataContextChanged += (s, e) =>
            {
                if (!textFromCode)
                {
                    SetText(Shown(DataContext));
                    pop.IsOpen = false;
                }
            };
            box.TextChanged += (s, e) =>
            {
                if (!textFromCode)
                {
                    OnTyped(box.Text.Trim());
                }
            };
            box.PreviewKeyDown += Box_PreviewKeyDown;
            grid.MouseUp += (s, e) => Pick();
        }

        /// <summary>What the box shows for the entry taken.</summary>
        protected virtual string Shown(object entry)
        {
            return entry == null ? "" : entry.ToString();
        }

        /// <summary>Runs on every edit the user makes, with the trimmed text.</summary>
        protected abstract void OnTyped(string key);

        /// <summary>Runs when the user takes a row of the list.</summary>
        protected abstract void OnPicked(object row);

        protected void ShowResult(IEnumerable rows, int count)
        {
            grid.ItemsSource = rows;
            pop.IsOpen = count > 0;
            grid.SelectedIndex = count > 0 ? 0 : -1;
        }

        /// <summary>Sets the entry and leaves the typed text as it is.</summary>
        protected void SetEntryKeepingText(object entry)
        {
            textFromCode = true;
            DataContext = entry;
            textFromCode = false;
        }

        private void SetText(string text)
        {
            textFromCode = true;
            box.Text = text;
            textFromCode = false;
        }

        private void Pick()
        {
            object row = grid.SelectedItem;
            pop.IsOpen = false;
            if (row != null)
            {
                OnPicked(row);
            }
        }

        private void Box_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!pop.IsOpen)
            {
                return;
            }
            if (e.Key == Key.Up && grid.SelectedIndex > 0)
            {
                grid.SelectedIndex--;
            }
            else if (e.Key == Key.Down && grid.SelectedIndex < grid.Items.Count - 1)
            {
                grid.SelectedIndex++;
            }
            else if (e.Key == Key.Return)
            {
                Pick();
                e.Handled = true;
            }
            if (grid.SelectedItem != null)
            {
                grid.ScrollIntoView(grid.SelectedItem);
            }
        }
    }
}
