/*
 * Keeps the observable list of results that the results panel binds to. New results arrive through
 * NotifyNewResult, which passes the insertion to the WPF Dispatcher when one was supplied. Setting
 * TextFilter rebuilds the list from MainWindow.MasterResults, keeping only keywords that contain
 * the filter text regardless of case.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using System.Windows.Forms;
using KeywordResearchNinja.Entities;
using System.Xml.Serialization;

namespace KeywordResearchNinja.ViewModels
{
    public class ResultsPanelViewModel : INotifyPropertyChanged
    {
        #region Properties

        private String _TextFilter;

        /// <summary>
        /// Dispatcher for the thread that owns the bound collection; when it is null, results are
        /// added on the caller's thread.
        /// </summary>
        private Dispatcher Dispatcher { get; set; }

        #endregion

        #region Constructor

        public ResultsPanelViewModel(Dispatcher Dispatcher)
        {
            this.Dispatcher = Dispatcher;

            ResultsViewList = new ObservableCollection<SearchResult>();
        }

        #endregion

        public ObservableCollection<SearchResult> ResultsViewList { get; set; }

        /// <summary>
        /// BeginInvoke queues the add and returns at once, so results reach ResultsViewList in call
        /// order but after this method returns. The current TextFilter is not applied to results
        /// added here.
        /// </summary>
        internal void NotifyNewResult(SearchResult Result)
        {
            if (this.Dispatcher != null)
            {
                this.Dispatcher.BeginInvoke((Action)(delegate()
                        {
                            ResultsViewList.Add(Result);
                        }));
            }
            else
            {
                ResultsViewList.Add(Result);
            }
        }

        public String TextFilter { 
            get
            {
                return _TextFilter;
            }
            set
            {
                // The setter raises no PropertyChanged; it applies the filter at once by
                // rebuilding the list.
                _TextFilter = value;

                FilterPosts();
            }
        }

        public void FilterPosts()
        {
            //Create a temporary list; filter out the incoming results, then empty the results list and refill it with the temp list
            List<SearchResult> resultsList = MainWindow.MasterResults.ToList();
            // Lowering both sides makes the match case-insensitive; for example, the filter "Shoe"
            // keeps "red shoes". A null, empty or whitespace filter keeps every result.
            if(!String.IsNullOrWhiteSpace(TextFilter)) resultsList.RemoveAll(x => !x.Keyword.ToLower().Contains(TextFilter.ToLower()));
            // Clearing and refilling sends the bound view a reset, then one add notification per
            // result.
            ResultsViewList.Clear();
            foreach (SearchResult p in resultsList) ResultsViewList.Add(p);
        }

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(String PropertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        #endregion
    }
}
