/*
 * Shows the book library as a list that can be filtered by author, title, source or any field, and
 * hands the chosen book id back to the form that opened it. On load it waits for the library to
 * finish loading, then fills _mFilteredRows with library row indexes sorted by title and gives
 * that list to the list box, so a visible row maps to a library row through _mFilteredRows. Typing
 * filter text arms a timer whose tick reapplies the filter, while changing the filter kind
 * reapplies it at once. Add and remove actions change the library, then refresh the rows and
 * labels and save; open and dismiss set bookId, close this form and show returnTo.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace Freda2
{
	public partial class FormLibrary : Form
	{
		/// <summary>
		/// The enum order differs from the filter combo box's item order, so ApplyFilterSettings
		/// maps index 0 to Author, 1 to Title, 2 to Source and 3 to Any explicitly.
		/// </summary>
		private enum FilterRowsBy
            { Title, Author, Source, Any }
		/// <summary>
		/// Holds the result for the caller: set to the chosen book's id by Open Book or by adding
		/// books with a book to open, and set to null on Dismiss or when no valid row is selected.
		/// </summary>
		public String bookId;
		/// <summary>
		/// Maps each visible list row to a library row index, in title order; code reading it by
		/// SelectedIndex first checks the index against Count.
		/// </summary>
		private List<int> _mFilteredRows;

        public FormLibrary(Form f)
        {
            // Assigned before the controls are built; this form shows returnTo again each time it
            // closes itself.
            returnTo = f;
            InitializeComponent();
        }

        public Form returnTo;

        private void FormLibrary_Load(object sender, EventArgs e)
        {
            // Request that the library be loaded; this can be a bit slow so we'll do 
            // it on a separate thread.
            if (!FredaLibrary.loaded)
            {
                // The load is only requested when the library is not already loaded.
                Program.Book.NotifyLibraryNeedsLoading();
            }

            // Wait until it's completely loaded
            while (!FredaLibrary.loaded)
            {
                // Entering and leaving the empty lock blocks while another thread holds
                // libraryLoadLock, so the loop only sleeps when the lock was free and loading
                // still had not finished.
                lock (FredaLibrary.libraryLoadLock)
                {
                }

                if (!FredaLibrary.loaded)
                {
                    Thread.Sleep(100);
                }
            }

            // The line length scales with the smaller screen side, for example a 240 by 320 screen
            // gives screenMin 240 and a LineLength of 5*240/2 = 600.
            int screenMin = Math.Min(
                (int) Program.Control.GetSettingValue("screenwidth"),
                (int) Program.Control.GetSettingValue("screenheight")
                );
            bookId = null;

            libraryListBox1.SetFont((string) Program.Control.GetSettingValue("fontname"));
            libraryListBox1.LineLength = 5*screenMin/2;

            RefreshRowsToDisplay();
            RefreshLabels();
        }

        /// <summary>
        /// Unfiltered refresh: every library row from 0 to GetRowCount()-1 is included and then
        /// sorted by title.
        /// </summary>
        private void RefreshRowsToDisplay()
        {
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                // Show all items
                _mFilteredRows = new List<int>();
                for (int r = 0; r < FredaLibrary.GetRowCount(); r++)
                {
                    _mFilteredRows.Add(r);
                }
                _mFilteredRows.Sort(CompareRows);
                libraryListBox1.RowsToDisplay = _mFilteredRows;
            }
            catch (Exception excep)
            {
                throw excep;
            }
            finally
            {
                // Runs even when building the list throws, so the wait cursor never stays on.
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Case-insensitive substring filter: both the search text and the compared field are
        /// lowered, and empty search text matches no rows.
        /// </summary>
        private void RefreshRowsToDisplay(FilterRowsBy filter, String searchString)
        {
            searchString = searchString.ToLower();
            _mFilteredRows = new List<int>();

            Cursor.Current = Cursors.WaitCursor;
            try
            {
                for (int r = 0; r < FredaLibrary.GetRowCount(); r++)
                {
                    String id = "";
                    String uri = "";
                    String thumbnail = "";
                    String title = "";
                    String author = "";
                    String seriesdetail = "";
                    String source = "";
                    String language = "";
                    String metadataX = "";
                    // Get fills every field of row r by ref; only the ones the chosen filter needs
                    // are used.
                    FredaLibrary.Get(r, ref id, ref uri, ref thumbnail, ref title, ref author, ref seriesdetail,
                        ref source, ref language, ref metadataX);

                    String compareAgainst = "";
                    switch (filter)
                    {
                        case FilterRowsBy.Author:
                            compareAgainst = author.ToLower();
                            break;
                        case FilterRowsBy.Title:
                            compareAgainst = title.ToLower();
                            break;
                        case FilterRowsBy.Source:
                            compareAgainst = source.ToLower();
                            break;
                        case FilterRowsBy.Any:
                            // The fields are joined with no separator, so a match can span two
                            // fields: title "ab" followed by author "cd" matches the search "bc".
                            compareAgainst = (title + author + seriesdetail + source + uri + language +
                                              metadataX).ToLower();
                            break;
                    }

                    if (searchString != null &&
                        searchString != "" &&
                        (compareAgainst.IndexOf(searchString) != -1))
                    {
                        _mFilteredRows.Add(r);
                    }
                }
                _mFilteredRows.Sort(CompareRows);
                libraryListBox1.RowsToDisplay = _mFilteredRows;
            }
            catch (Exception excep)
            {
                throw excep;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Orders rows by title alone, using string.CompareTo; each comparison reads both rows in
        /// full from the library.
        /// </summary>
        private int CompareRows(int r1, int r2)
        {
            String id = "";
            String uri = "";
            String thumbnail = "";
            String title1 = "";
            String title2 = "";
            String author = "";
            String series = "";
            String source = "";
            String language = "";
            String metadataX = "";
            FredaLibrary.Get(r1, ref id, ref uri, ref thumbnail, ref title1,
                                 ref author, ref series, ref source, ref language, ref metadataX);
            FredaLibrary.Get(r2, ref id, ref uri, ref thumbnail, ref title2,
                                 ref author, ref series, ref source, ref language, ref metadataX);
            return title1.CompareTo(title2);
        }

        /// <summary>
        /// Updates the detail text and the two per-book menu items from the selection; a selection
        /// that is missing or past the end of the current list is treated as none, and both items
        /// are disabled.
        /// </summary>
        private void RefreshLabels()
        {
            if (libraryListBox1.SelectedIndex == -1 ||
                libraryListBox1.SelectedIndex >= _mFilteredRows.Count)
            {
                textBoxBookDetail.Text = "(no book selected)";
                menuItemOpenBook.Text = "Open Book";
                menuItemOpenBook.Enabled = false;

                menuItemRemoveBook.Text = "Remove Book";
                menuItemRemoveBook.Enabled = false;
                return;
            }

            String id = "";
            String uri = "";
            String thumbnail = "";
            String title = "";
            String author = "";
            String series = "";
            String source = "";
            String language = "";
            String metadataX = "";

            int visibleRow = libraryListBox1.SelectedIndex;
            // Converts the visible row to a library row: with _mFilteredRows [4, 1, 7] and row 2
            // selected, library row 7 is read.
            int nominalRow = _mFilteredRows[visibleRow];
            FredaLibrary.Get(nominalRow, ref id, ref uri, ref thumbnail, ref title, ref author, ref series,
                             ref source, ref language, ref metadataX);

            // Details
            textBoxBookDetail.Text = ("Title: " + title + "\r\n" +
                                      "Author: " + author + "\r\n" +
                                      "Series: " + series + "\r\n" +
                                      "URI: " + uri + "\r\n" +
                                      "Source: " + source + "\r\n" +
                                      "Language: " + language + "\r\n" +
                                      "Metadata: " + metadataX + "\r\n");

            menuItemOpenBook.Text = "Open '" + title + "'";
            menuItemOpenBook.Enabled = true;

            menuItemRemoveBook.Text = "Remove '" + title + "'";
            menuItemRemoveBook.Enabled = true;
        }

        private void menuItemDismiss_Click(object sender, EventArgs e)
        {
            // Clearing bookId tells the caller that no book was chosen.
            bookId = null;
            Close();
            returnTo.Show();
        }

        private void libraryListBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshLabels();
        }

        private void textBoxFilterText_TextChanged(object sender, EventArgs e)
        {
            timerStartSearching.Interval = 100 + FredaLibrary.GetRowCount() / 4;
            timerStartSearching.Enabled = true;
        }

        private void comboBoxFilterText_TextChanged(object sender, EventArgs e)
        {
            // Defers filtering to timerStartSearching's tick; the delay is 100 ms plus one
            // millisecond per four library rows, so 2000 rows gives 600 ms.
            timerStartSearching.Interval = 100 + FredaLibrary.GetRowCount() / 4;
            timerStartSearching.Enabled = true;
        }

        /// <summary>
        /// Changing the filter kind refills the suggestion list with authors for index 0 or sources
        /// for index 2, and only when there are 9 or fewer of them. The typed text is saved before
        /// Items.Clear and put back afterwards, then the filter is applied at once without the
        /// timer.
        /// </summary>
        private void comboBoxFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            string oldBookText = null;
            if (comboBoxFilterText.Text != null)
            {
                oldBookText = comboBoxFilterText.Text;
            }

            List<String> data = null;
            switch (comboBoxFilter.SelectedIndex)
            {
                case 0:
                    data = FredaLibrary.ListAuthors();
                    break;
                case 2:
                    data = FredaLibrary.ListSources();
                    break;
            }
            comboBoxFilterText.Items.Clear();
            if (data != null && data.Count <= 9)
            {
                foreach (String s in data)
                {
                    comboBoxFilterText.Items.Add(s);
                }
            }
            if (oldBookText != null)
            {
                comboBoxFilterText.Text = oldBookText;
            }

            ApplyFilterSettings();
        }

        /// <summary>
        /// Empty filter text or no filter kind selected shows all rows. RefreshLabels follows
        /// because the old selection may now point at a different row or past the end of the new
        /// list.
        /// </summary>
        private void ApplyFilterSettings()
        {
            if (comboBoxFilterText.Text != "" && comboBoxFilter.SelectedIndex != -1)
            {
                switch (comboBoxFilter.SelectedIndex)
                {
                    case 0:
                        RefreshRowsToDisplay(FilterRowsBy.Author, comboBoxFilterText.Text);
                        break;
                    case 1:
                        RefreshRowsToDisplay(FilterRowsBy.Title, comboBoxFilterText.Text);
                        break;
                    case 2:
                        RefreshRowsToDisplay(FilterRowsBy.Source, comboBoxFilterText.Text);
                        break;
                    case 3:
                        RefreshRowsToDisplay(FilterRowsBy.Any, comboBoxFilterText.Text);
                        break;
                }
            }
            else
            {
                RefreshRowsToDisplay();
            }
            RefreshLabels();

            return;
        }

        private void timerStartSearching_Tick(object sender, EventArgs e)
        {
            // The timer is disabled first, so one tick runs one filter pass.
            timerStartSearching.Enabled = false;
            ApplyFilterSettings();
        }

        private void menuItemOpenBook_Click(object sender, EventArgs e)
        {
            // With no valid selection the form still closes, but with a null bookId.
            if (libraryListBox1.SelectedIndex == -1 ||
                libraryListBox1.SelectedIndex >= _mFilteredRows.Count)
            {
                bookId = null;
            }
            else
            {
                var visibleRow = libraryListBox1.SelectedIndex;
                int nominalRow = _mFilteredRows[visibleRow];
                // bookId takes the value the single-argument FredaLibrary.Get returns for that
                // library row.
                bookId = FredaLibrary.Get(nominalRow);
            }

            Close();
            returnTo.Show();
        }

        private void menuItemAddBooks_Click(object sender, EventArgs e)
        {
            // The grey screen covers the display while this form is hidden and the modal
            // FormLibrarySource runs.
            Program.GreyScreen.Show();
            Hide();

            var newScreen = new FormLibrarySource(this);

            newScreen.ShowDialog();

            RefreshRowsToDisplay();
            RefreshLabels();

            Cursor.Current = Cursors.WaitCursor;
            Program.GreyScreen.Show();
            // The finally block hides the grey screen and shows this form again even if Save
            // throws.
            try
            {
                try
                {
                    FredaLibrary.Save();
                }
                catch (Exception excep)
                {
                    throw excep;
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                Program.GreyScreen.Hide();
                Show();
            }

            // A non-empty openBookIdWhenDone from the source form closes this form with that id as
            // the result.
            if (newScreen.openBookIdWhenDone != null && newScreen.openBookIdWhenDone != "")
            {
                // We're going to lauch the new book

                bookId = newScreen.openBookIdWhenDone;

                Close();
                returnTo.Show();
            }
        }

        private void menuItemRemoveBooks_Click(object sender, EventArgs e)
        {
            var s = new FormLibraryRemove(this);

            // Fill the list of sources.
            foreach (String st in FredaLibrary.ListSources())
            {
                s.listBoxSources.Items.Add(st);
            }

            Program.GreyScreen.Show();
            Hide();
            s.ShowDialog();

            RefreshRowsToDisplay();
            RefreshLabels();

            Cursor.Current = Cursors.WaitCursor;
            Program.GreyScreen.Show();
            try
            {
                try
                {
                    FredaLibrary.Save();
                }
                catch (Exception excep)
                {
                    throw excep;
                }
            }
            finally
            {
                Program.GreyScreen.Hide();
                Cursor.Current = Cursors.Default;
                Show();
                // DoEvents processes pending window messages right away, so the form can repaint
                // after it is shown again.
                Application.DoEvents();
            }
        }

        private void menuItemRemoveBook_Click(object sender, EventArgs e)
        {
            var visibleRow = libraryListBox1.SelectedIndex;
            // Nothing happens unless the selection points inside the current filtered list.
            if (visibleRow >= 0 && visibleRow < _mFilteredRows.Count)
            {
                String bookID = "";
                String uri = "";
                String thumbnail = "";
                String title = "";
                String author = "";
                String series = "";
                String source = "";
                String language = "";
                String metadataX = "";

                int nominalRow = _mFilteredRows[visibleRow];
                FredaLibrary.Get(nominalRow, ref bookID, ref uri, ref thumbnail, ref title, ref author, ref series,
                                 ref source, ref language, ref metadataX);

                // The book is deleted by the id read from its row, not by its list position.
                FredaLibrary.Delete(bookID);
                // The argument-free refresh shows all rows, even if filter text is still entered.
                RefreshRowsToDisplay();
                RefreshLabels();

                Cursor.Current = Cursors.WaitCursor;

                try
                {
                    Program.GreyScreen.Show();
                    FredaLibrary.Save();
                }
                catch (Exception excep)
                {
                    throw excep;
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                    Program.GreyScreen.Hide();
                    Show();
                    Application.DoEvents();
                }
            }
        }

        private void FormLibrary_Activated(object sender, EventArgs e)
        {
            // Hides the grey screen whenever this form becomes active, such as when a modal child
            // form has closed.
            Program.GreyScreen.Hide();
        }
    }
}
