/*
 * Runs the main window of a keyword suggestion tool: the user enters a base term, picks sources
 * and a depth, and the queue button turns that into one queue item per letter or letter pair,
 * handed to the shared Scanner. A DispatcherTimer fires every two seconds and, while the Scanner
 * is enabled and has queued items, runs one DoNextScan call on a BackgroundWorker, restarting the
 * timer only when that work completes. Results enter the static MasterResults list through
 * AddMasterResult, which merges case-insensitive duplicates, and ResultsView supplies the filtered
 * subset shown in ResultsList. Resets are requested through flags that the next timer tick acts
 * on.
 */
using KeywordResearchNinja.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;

namespace KeywordResearchNinja
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Form Handlers

        /// <summary>
        /// MasterResults and ResultsView are static but assigned here, so they must exist before
        /// AddMasterResult or the filter handlers run; constructing a second window would replace
        /// both for every caller.
        /// </summary>
        public MainWindow()
        {
            // Initialize the main object list
            MasterResults = new List<Entities.SearchResult>();

            // Initialize the results viewer object (this will be bound to the UI)
            ResultsView = new ResultsPanelViewModel(this.Dispatcher);

            // Initialize UI 
            this.InitializeComponent();

            // Start the scanner update tick
            ScanMonitor = new System.Windows.Threading.DispatcherTimer();
            // The first tick arrives two seconds after Start, so the ItemsSource and DataContext
            // assignments below are in place before any scan is started.
            ScanMonitor.Tick += ScanMonitor_Tick;
            ScanMonitor.Interval = new TimeSpan(0, 0, 2);
            ScanMonitor.Start();
            
            // Attach the UI elements to their view models
            ResultsList.ItemsSource = ResultsView.ResultsViewList;
            // ResultsList and DisplayPanel share the same ResultsViewList instance, so both follow
            // whatever filtered set ResultsView holds.
            DisplayPanel.DataContext = ResultsView.ResultsViewList;
        }

        /// <summary>
        /// The timer is stopped on entry and restarted on every path, so ticks never overlap and at
        /// most one DoNextScan runs at a time; a reset request takes priority over scanning.
        /// </summary>
        private void ScanMonitor_Tick(object sender, EventArgs e)
        {
            // Stop the timer to give the scanner time to work
            ScanMonitor.Stop();
           
            // Setup the background worker to perform scanning
            if (ResetScanner == true)
            {
                // This is a complete reset
                ResetScanner = false;
                // After the reset, a pending queue request is replayed with null event args; if
                // Scanner.Active is still true at that point, QueueSearchButton_Click sets both
                // flags again and the reset repeats on the next tick.
                Scanner.Reset();
                
                // Do we automatically resubmit?
                if (AutoStartNextQuery == true)
                {
                    AutoStartNextQuery = false;
                    QueueSearchButton_Click(sender, null);
                }

                // Start timer again and leave
                ScanMonitor.Start();        
            }
            else if (Scanner.Count > 0 && Scanner.Enabled == true)
            {
                // Start the scan again
                var worker = new BackgroundWorker();
                // DoNextScan runs off the UI thread, so only one queue step is processed per tick
                // cycle.
                worker.DoWork += (workSender, workArgs) => { Scanner.DoNextScan(); };
                // The timer is restarted from RunWorkerCompleted, not right after RunWorkerAsync,
                // so the next tick waits until the current scan step has finished.
                worker.RunWorkerCompleted += (doneSender, doneArgs) => { ScanMonitor.Start(); };
                worker.RunWorkerAsync();
            }
            else
            {
                // Check next time
                ScanMonitor.Start();
            }
        }

        /// <summary>
        /// Runs once the window content is first rendered, binding the scanner panels to the shared
        /// static Scanner and setting the title.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Setup base title
            this.Title = "Keyword Research Ninja v 1.0.0";

            // Attach order information to list (which doesn't change)
            ScannerPanel.DataContext = Scanner;
            // Both panels bind to the same Scanner object, so its properties (such as ScanText)
            // drive whatever those panels display.
            ResultOptionsPanel.DataContext = Scanner;

            // All set, focus on the base search term
            BaseSearchTermTextBox.Focus();
        }

        private void ResumeScannerButton_Click(object sender, RoutedEventArgs e)
        {
            // Only toggles the flag; the timer tick checks Enabled before starting the next scan,
            // so a step already running still completes.
            Scanner.Enabled = true;
        }

        private void PauseScannerButton_Click(object sender, RoutedEventArgs e)
        {
            Scanner.Enabled = false;
        }

        /// <summary>
        /// The reset is not done here; the flag is picked up on the next timer tick, after any
        /// running scan step has finished, and ScanText shows the pending state until then.
        /// </summary>
        private void ClearScannerButton_Click(object sender, RoutedEventArgs e)
        {
            ResetScanner = true;
            Scanner.ScanText = "Stopping...";
        }
      
        /// <summary>
        /// Builds queue items for the base term: depth index 0 adds 26 items (a to z), any other
        /// index adds 676 (aa to zz). Each item carries the source checkbox states as they were
        /// when queued.
        /// </summary>
        private void QueueSearchButton_Click(object sender, RoutedEventArgs e)
        {
            // Basic validation
            if (this.BaseSearchTermTextBox.Text.Contains("*") == true 
                && (this.SearchAmazonCheckBox.IsChecked == true 
                    || this.SearchBingCheckBox.IsChecked == true 
                    || this.SearchYouTubeCheckBox.IsChecked == true 
                    || this.SearchYahooCheckBox.IsChecked == true
                    || this.SearchEbayCheckBox.IsChecked == true))
            {
                // A wildcard term with any non-Google source checked forces Google only,
                // unchecking the other five and checking Google, before the term is queued.
                System.Windows.MessageBox.Show("Wildcard searches (*) are only valid for Google, only Google will be searched for the current term.", "Invalid Selection", MessageBoxButton.OK, MessageBoxImage.Warning);

                // Disable all other options
                this.SearchYahooCheckBox.IsChecked = false;
                this.SearchYouTubeCheckBox.IsChecked = false;
                this.SearchBingCheckBox.IsChecked = false;
                this.SearchEbayCheckBox.IsChecked = false;
                this.SearchAmazonCheckBox.IsChecked = false;
                this.SearchGoogleCheckBox.IsChecked = true;
            }
            
            // Are we wiping existing results?
            if (this.ClearPreviousCheckBox.IsChecked.Value == true)
            {
                // Stop the current search first!
                if (Scanner.Active == true)
                {
                    // When clearing while a scan is active, this click is deferred: the tick
                    // resets the Scanner first and then calls this method again, and nothing is
                    // queued now.
                    this.AutoStartNextQuery = true;
                    this.ResetScanner = true;
                    Scanner.ScanText = "Stopping...";
                    return;
                }
                
                // Reached only when the Scanner is not active, so results are wiped before the new
                // batch is queued.
                ClearMasterResults();
            }

            // Make sure at least one source is selected
            if (SearchGoogleCheckBox.IsChecked != true
                && SearchYahooCheckBox.IsChecked != true
                && SearchYouTubeCheckBox.IsChecked != true
                && SearchBingCheckBox.IsChecked != true
                && SearchAmazonCheckBox.IsChecked != true
                && SearchEbayCheckBox.IsChecked != true)
            {
                // Stops here without queuing when all six sources are unchecked.
                System.Windows.MessageBox.Show("Please select at least one suggestion option to continue with this search!", "Invalid Selection", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Single letter variations only
            if (DepthSelector.SelectedIndex == 0)
            {
                // 97 to 122 are the lowercase letters a to z, giving 26 iterations; for a base
                // term "Dog Food " the items are "dog food" with variations "a" through "z".
                for (int i = 97; i < 123; i++)
                {
                    Entities.BaseSearchItem newItem = new Entities.BaseSearchItem();
                    newItem.Variation = ((char)i).ToString();
                    // The term is lowercased and trimmed for every item, so "  Dog " and "dog"
                    // queue identical terms.
                    newItem.SearchTerm = this.BaseSearchTermTextBox.Text.ToLower().Trim();
                    // GetValueOrDefault turns an indeterminate (null) checkbox into false.
                    newItem.SearchGoogle = SearchGoogleCheckBox.IsChecked.GetValueOrDefault();
                    newItem.SearchYouTube = SearchYouTubeCheckBox.IsChecked.GetValueOrDefault();
                    newItem.SearchBing = SearchBingCheckBox.IsChecked.GetValueOrDefault();
                    newItem.SearchYahoo = SearchYahooCheckBox.IsChecked.GetValueOrDefault();
                    newItem.SearchAmazon = SearchAmazonCheckBox.IsChecked.GetValueOrDefault();
                    newItem.SearchEbay = SearchEbayCheckBox.IsChecked.GetValueOrDefault();

                    // Add to list
                    Debug.Print("Adding: " + newItem.SearchTerm + "(" + newItem.Variation + ")");
                    Scanner.AddQueueItem(newItem);
                }
            }
            else
            {
                // Full exponential is seeded... 26 x 26 permutations added
                for (int i = 97; i < 123; i++)
                {
                    // The nested loops cover every ordered pair, 26 × 26 = 676 items, from "aa",
                    // "ab" through "zz".
                    for (int j = 97; j < 123; j++)
                    {
                        Entities.BaseSearchItem newItem = new Entities.BaseSearchItem();
                        newItem.SearchTerm = this.BaseSearchTermTextBox.Text.ToLower().Trim();
                        newItem.Variation = ((char)i).ToString() + ((char)j).ToString();
                        newItem.SearchGoogle = SearchGoogleCheckBox.IsChecked.GetValueOrDefault();
                        newItem.SearchYouTube = SearchYouTubeCheckBox.IsChecked.GetValueOrDefault();
                        newItem.SearchBing = SearchBingCheckBox.IsChecked.GetValueOrDefault();
                        newItem.SearchYahoo = SearchYahooCheckBox.IsChecked.GetValueOrDefault();
                        newItem.SearchAmazon = SearchAmazonCheckBox.IsChecked.GetValueOrDefault();
                        newItem.SearchEbay = SearchEbayCheckBox.IsChecked.GetValueOrDefault();

                        // Add to list
                        Debug.Print("Adding: " + newItem.SearchTerm + "(" + newItem.Variation + ")");
                        // Items are appended to whatever is already queued, so a second click
                        // without clearing adds another full batch.
                        Scanner.AddQueueItem(newItem);
                    }
                }
            }
        }

        /// <summary>
        /// Each keystroke updates the view model's filter, which decides which master results
        /// appear in ResultsList.
        /// </summary>
        private void PostsFilterBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            ResultsView.TextFilter = PostsFilterBox.Text;
        }

        private void ClearFilterButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting the text raises TextChanged, which clears ResultsView.TextFilter through
            // PostsFilterBox_TextChanged.
            PostsFilterBox.Text = "";
            PostsFilterBox.Focus();
        }

        #endregion

        #region Other UI/Management

        /// <summary>
        /// Shared state: the Scanner is created once when the class is initialised and is used by
        /// the timer tick, the queue button and the bound panels.
        /// </summary>
        public static Concrete.Scanner Scanner = new Concrete.Scanner();
        public static List<Entities.SearchResult> MasterResults;
        public static ResultsPanelViewModel ResultsView;
        private System.Windows.Threading.DispatcherTimer ScanMonitor;
        /// <summary>
        /// Set by the clear button or a deferred queue request and consumed by the next timer tick,
        /// which performs the actual Scanner.Reset.
        /// </summary>
        private bool ResetScanner = false;
        /// <summary>
        /// Set only together with ResetScanner, telling the tick to replay the queue button once
        /// the reset is done.
        /// </summary>
        private bool AutoStartNextQuery = false;

        /// <summary>
        /// Empties the master list and forces the view to refilter; the explicit TextFilter set and
        /// FilterPosts call refresh the display even when the filter box was already empty.
        /// </summary>
        public void ClearMasterResults()
        {
            // Wipe it all out
            MasterResults.Clear();

            // Reset the view (which in turn resets the display)
            this.PostsFilterBox.Text = "";
            ResultsView.TextFilter = "";
            ResultsView.FilterPosts();
        }

        /// <summary>
        /// Merges by keyword ignoring case: "Dog Food" and "dog food" become one entry. A new
        /// keyword is stored and announced to the view; a repeat only adds its per-source base
        /// terms to the stored entry, and the incoming object is discarded.
        /// </summary>
        public static void AddMasterResult(Entities.SearchResult Result)
        {
            // Look for this one in the list
            var exResult = MasterResults.Where(x => x.Keyword.ToLower() == Result.Keyword.ToLower()).FirstOrDefault();

            // Did we find it?
            if (exResult == null)
            {
                // Only new keywords reach the view through NotifyNewResult; merged terms change an
                // entry already in the list.
                MasterResults.Add(Result);
                ResultsView.NotifyNewResult(Result);
            }
            else
            {
                // Each source list of the incoming result is copied term by term through the
                // existing entry's own Add methods.
                foreach (string term in Result.GoogleBaseTerms)
                    exResult.AddGoogleBaseTerm(term);

                foreach (string term in Result.YouTubeBaseTerms)
                    exResult.AddYouTubeBaseTerm(term);

                foreach (string term in Result.BingBaseTerms)
                    exResult.AddBingBaseTerm(term);

                foreach (string term in Result.YahooBaseTerms)
                    exResult.AddYahooBaseTerm(term);

                foreach (string term in Result.AmazonBaseTerms)
                    exResult.AddAmazonBaseTerm(term);

                foreach (string term in Result.EbayBaseTerms)
                    exResult.AddEbayBaseTerm(term);
            }
        }


        #endregion

        private void BaseSearchTermTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter in the term box acts as the queue button, passing the key event args through
            // as the routed args.
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                QueueSearchButton_Click(sender, e);
            }
        }

        private void BaseSearchTermTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting all text on focus lets a new term be typed over the previous one directly.
            this.BaseSearchTermTextBox.SelectAll();
        }

        /// <summary>
        /// With no filter, every master result is cleared; with a filter, only the rows currently
        /// shown are removed and the filter is then cleared so the remaining results reappear.
        /// </summary>
        private void ClearAllButton_Click(object sender, RoutedEventArgs e)
        {
            // Is there anything to display?
            if (ResultsList.Items.Count == 0)
            {
                System.Windows.MessageBox.Show("There are no results in your list.", "No Results", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // If we have display items, and filter, warn about wiping the filtered
            if (string.IsNullOrWhiteSpace(ResultsView.TextFilter) == false)
            {
                // This warning is informational only; the filtered removal still goes ahead after
                // OK.
                System.Windows.MessageBox.Show("You currently have a filter applied.  This action will be applied only to the filtered results shown above. To work with ALL records, first clear your filter, then select an action.", "Filtered Action", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            // If there are no filter terms, just wipe it all out
            if (string.IsNullOrWhiteSpace(ResultsView.TextFilter) == true)
            {
                ClearMasterResults();
                return;
            }

            // Filter is set, so just remove the displayed values only
            List<Entities.SearchResult> VisibleItems = ResultsView.ResultsViewList.ToList();
            // Matches master entries against a snapshot of the visible rows, so hidden results
            // survive a filtered clear.
            MasterResults.RemoveAll(x => VisibleItems.Contains(x));

            // Resetting the display to make sure that no others remain
            System.Windows.MessageBox.Show("All filtered results have been deleted.  Your current filter has been removed.", "Filtered Action", MessageBoxButton.OK, MessageBoxImage.Warning);
            // Clearing the filter text refilters the view through TextChanged, which also drops
            // the removed rows from the display.
            ClearFilterButton_Click(sender, e);
        }

        /// <summary>
        /// Removes the selected rows from the master list and then refilters so the display
        /// matches.
        /// </summary>
        private void DeleteSelectedButton_Click(object sender, RoutedEventArgs e)
        {
            // Is there anything to display?
            if (ResultsList.Items.Count == 0)
            {
                System.Windows.MessageBox.Show("There are no results in your list.", "No Results", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Delete any selected
            List<Entities.SearchResult> SelectedItems = new List<Entities.SearchResult>();
            // The selection is copied into a typed list before removal, so the predicate below
            // checks against a fixed set.
            foreach (Entities.SearchResult item in ResultsList.SelectedItems)
            {
                SelectedItems.Add(item);
            }
            MasterResults.RemoveAll(x => SelectedItems.Contains(x));
            
            // Reset display
            ResultsView.FilterPosts();
        }

        /// <summary>
        /// Copies the keywords of every visible row, which is the filtered subset when a filter is
        /// set.
        /// </summary>
        private void CopyAllButton_Click(object sender, RoutedEventArgs e)
        {
            // Is there anything to display?
            if (ResultsList.Items.Count == 0)
            {
                System.Windows.MessageBox.Show("There are no results in your list.", "No Results", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // If we have display items, and filter, warn about copy limit
            if (string.IsNullOrWhiteSpace(ResultsView.TextFilter) == false)
            {
                System.Windows.MessageBox.Show("You currently have a filter applied.  This action will be applied only to the filtered results shown above. To work with ALL records, first clear your filter, then select an action.", "Filtered Action", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            // Get visible items
            List<Entities.SearchResult> VisibleItems = ResultsView.ResultsViewList.ToList();

            // Copy to clipboard
            SendToClipboard(VisibleItems);
        }

        /// <summary>
        /// Copies only the selected rows; an empty selection still goes through and reports zero
        /// items.
        /// </summary>
        private void CopySelectedButton_Click(object sender, RoutedEventArgs e)
        {
            // Is there anything to display?
            if (ResultsList.Items.Count == 0)
            {
                System.Windows.MessageBox.Show("There are no results in your list.", "No Results", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Gather any selected
            List<Entities.SearchResult> SelectedItems = new List<Entities.SearchResult>();
            foreach (Entities.SearchResult item in ResultsList.SelectedItems)
            {
                SelectedItems.Add(item);
            }

            // Copy to clipboard
            SendToClipboard(SelectedItems);
        }

        /// <summary>
        /// Writes one keyword per line to the clipboard, replacing its previous contents.
        /// </summary>
        private void SendToClipboard(List<Entities.SearchResult> Items)
        {
            // The empty catch absorbs clipboard errors, and the finally block shows the count
            // message in every case.
            try
            {
                System.Windows.Clipboard.Clear();
                StringBuilder sb = new StringBuilder();
                foreach (Entities.SearchResult result in Items)
                {
                    sb.AppendLine(result.Keyword);
                }
                System.Windows.Clipboard.SetText(sb.ToString());
            }
            catch { }
            finally
            {
                System.Windows.MessageBox.Show(Items.Count + " items have been copied to the clipboard!", "Copy Complete", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void ExportAllButton_Click(object sender, RoutedEventArgs e)
        {
            // Is there anything to display?
            if (ResultsList.Items.Count == 0)
            {
                System.Windows.MessageBox.Show("There are no results in your list.", "No Results", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // If we have display items, and filter, warn about export limit
            if (string.IsNullOrWhiteSpace(ResultsView.TextFilter) == false)
            {
                System.Windows.MessageBox.Show("You currently have a filter applied.  This action will be applied only to the filtered results shown above. To work with ALL records, first clear your filter, then select an action.", "Filtered Action", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            // Get visible items
            List<Entities.SearchResult> VisibleItems = ResultsView.ResultsViewList.ToList();

            // Export to file
            SendToFile(VisibleItems);
        }

        private void ExportSelectedButton_Click(object sender, RoutedEventArgs e)
        {
            // Is there anything to display?
            if (ResultsList.Items.Count == 0)
            {
                System.Windows.MessageBox.Show("There are no results in your list.", "No Results", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Gather any selected
            List<Entities.SearchResult> SelectedItems = new List<Entities.SearchResult>();
            foreach (Entities.SearchResult item in ResultsList.SelectedItems)
            {
                SelectedItems.Add(item);
            }

            // Export to file
            SendToFile(SelectedItems);
        }

        /// <summary>
        /// Asks for a target file, then writes one keyword per line, replacing any existing content
        /// after the dialog's overwrite prompt.
        /// </summary>
        private void SendToFile(List<Entities.SearchResult> Items)
        {
            // Show a save file dialog
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Text Files|*.txt";
            dlg.OverwritePrompt = true;
            dlg.Title = "Export Keyword List";
            // Only Cancel aborts; any other dialog result goes on to write to dlg.FileName.
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            
            // Any failure while building or writing the text shows a single error message instead
            // of propagating.
            try
            {
                StringBuilder sb = new StringBuilder();
                foreach (Entities.SearchResult result in Items)
                {
                    sb.AppendLine(result.Keyword);
                }

                // Write to the file
                System.IO.File.WriteAllText(dlg.FileName, sb.ToString());

                // Notify
                System.Windows.MessageBox.Show(Items.Count + " items have been exported!", "Export Complete", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch
            {
                // The success message above is skipped when the write fails, so the user sees only
                // this error.
                System.Windows.MessageBox.Show("Unable to export to that location!", "Error Writing File", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
   }
}
