/*
 * Runs a queue of keyword searches against public autocomplete services and hands each parsed
 * suggestion to MainWindow.AddMasterResult as a SearchResult. Items enter through AddQueueItem.
 * Each DoNextScan call advances a one-based cursor by one item, sends a blocking HTTP GET to every
 * service that item has switched on, and parses each reply into keyword strings. The queue, the
 * cursor and the Active flag are shared state; once the cursor passes the end, the next call
 * clears all of it through Reset. Changes to Enabled, Active and ScanText raise PropertyChanged
 * for every bound property, so the view can switch between idle, scanning and paused displays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using KeywordResearchNinja.Entities;
using System.Web.Script.Serialization;
using System.Net;
using System.ComponentModel;
using System.Windows;

namespace KeywordResearchNinja.Concrete
{
    public class Scanner : INotifyPropertyChanged
    {
        /// <summary>
        /// One-based position of the last item taken from SearchQueue; 0 means no item has been
        /// taken since the last Reset.
        /// </summary>
        private int _CurrentItemIndex;
        /// <summary>
        /// Pause flag, read only by the ScanText getter and the pause and resume button
        /// visibilities; DoNextScan does not check it.
        /// </summary>
        private bool _Enabled;
        /// <summary>
        /// True while there is queued work; selects which of the idle and scan panels is shown.
        /// </summary>
        private bool _Active;

        /// <summary>
        /// Enabled is assigned before SearchQueue exists. This works because no handler can be
        /// attached yet, so RefreshUIFields raises nothing. Reset has to come after the queue is
        /// created because it calls Clear on it.
        /// </summary>
        public Scanner()
        {
            Enabled = true;
            SearchQueue = new List<BaseSearchItem>();
            Reset();
        }

        /// <summary>
        /// Returns to the idle state by emptying the queue and rewinding the cursor. Assigning
        /// ScanText triggers a refresh, so the view sees the emptied Count and the cleared Active
        /// flag.
        /// </summary>
        public void Reset()
        {
            SearchQueue.Clear();
            Active = false;
            CurrentItemIndex = 0;
            ScanText = "Idle";
        }

        #region Main Scan Control

        /// <summary>
        /// Last status text set by DoNextScan or Reset; the ScanText getter hides it behind
        /// "Paused" while Enabled is false.
        /// </summary>
        private String _ScanText = "Idle";

        /// <summary>
        /// Keeps items in the order they were added. Scanned items stay in the list until Reset
        /// clears the whole queue, so Count reports the total queued, not the number still waiting.
        /// </summary>
        private List<BaseSearchItem> SearchQueue { get; set; }

        /// <summary>
        /// Setting this raises no PropertyChanged on its own; the view only sees the new value at
        /// the next RefreshUIFields call, which DoNextScan triggers by assigning Active.
        /// </summary>
        public int CurrentItemIndex
        {
            get
            {
                return _CurrentItemIndex;
            }
            set
            {
                _CurrentItemIndex = value;
            }
        }

        /// <summary>
        /// true == in a running state; false = halted
        /// </summary>
        public Boolean Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;
                RefreshUIFields();
            }
        }

        public Boolean Active
        {
            get
            {
                return _Active;
            }
            set
            {
                _Active = value;
                RefreshUIFields();
            }
        }

        /// <summary>
        /// Queues the item without checking for duplicates and sets Active so the scan panel
        /// appears. The refresh after Add is the one that publishes the new Count.
        /// </summary>
        public void AddQueueItem(BaseSearchItem Item)
        {
            Active = true;
            SearchQueue.Add(Item);
            RefreshUIFields();
        }

        /// <summary>
        /// Announces every bound property, including the getter-only ones (Count and the four
        /// Visibility values), which cannot raise change events themselves.
        /// </summary>
        private void RefreshUIFields()
        {
            OnPropertyChanged("Count");
            OnPropertyChanged("Active");
            OnPropertyChanged("ScanPanelVisibility");
            OnPropertyChanged("IdlePanelVisibility");
            OnPropertyChanged("ScanText");
            OnPropertyChanged("CurrentItemIndex");
            OnPropertyChanged("PauseButtonVisibility");
            OnPropertyChanged("ResumeButtonVisibility");
        }

        /// <summary>
        /// Processes at most one queued item per call. Example with three items: the first three
        /// calls move CurrentItemIndex to 1, 2 and 3 and scan items 0, 1 and 2. The fourth call
        /// moves it to 4, which is past Count 3, so Reset empties the queue and nothing is scanned.
        /// On an empty queue the method only clears Active.
        /// </summary>
        public void DoNextScan()
        {
            if (SearchQueue.Count == 0)
            {
                Active = false;
                return;
            }
            else
            {
                // The cursor moves before any request is sent. If a service call throws, the
                // exception leaves DoNextScan with this item already counted, and the next call
                // goes on to the following item.
                CurrentItemIndex = CurrentItemIndex + 1;
                if (CurrentItemIndex > SearchQueue.Count)
                {
                    Reset();
                    return;
                }

                Active = true;
                // Subtracting 1 turns the one-based cursor into a list index.
                var searchItem = SearchQueue[CurrentItemIndex - 1];

                // Services run in a fixed order: Google, Bing, Yahoo, YouTube, Amazon, Ebay. Each
                // request blocks until its reply is parsed, and ScanText is overwritten before
                // each one, so after the call it names the last service queried.
                if (searchItem.SearchGoogle)
                {
                    ScanText = "Google : " + searchItem.SearchTerm + "(" + searchItem.Variation + ")";
                    GoogleSuggest(searchItem);
                }
                if (searchItem.SearchBing)
                {
                    ScanText = "Bing : " + searchItem.SearchTerm + "(" + searchItem.Variation + ")";
                    BingSuggest(searchItem);
                }
                if (searchItem.SearchYahoo)
                {
                    ScanText = "Yahoo : " + searchItem.SearchTerm + "(" + searchItem.Variation + ")";
                    YahooSuggest(searchItem);
                }
                if (searchItem.SearchYouTube)
                {
                    ScanText = "YouTube : " + searchItem.SearchTerm + "(" + searchItem.Variation + ")";
                    YouTubeSuggest(searchItem);
                }
                if (searchItem.SearchAmazon)
                {
                    ScanText = "Amazon : " + searchItem.SearchTerm + "(" + searchItem.Variation + ")";
                    AmazonSuggest(searchItem);
                }
                if (searchItem.SearchEbay)
                {
                    ScanText = "Ebay : " + searchItem.SearchTerm + "(" + searchItem.Variation + ")";
                    EbaySuggest(searchItem);
                }
            }
        }

        #endregion

        #region Suggestion Implementation Methods

        /// <summary>
        /// Sends a synchronous GET and returns the whole response body as one string. The
        /// HttpWebRequest cast needs an http or https URL, and each base URL below is http.
        /// </summary>
        private string GetHTMLFromURL(string URL)
        {
            //Set up the request
            WebRequest myReq = WebRequest.Create(URL);

            //Need to tell some sites (e.g. Ebay) that we're a Browser, not just requesting XML
            ((HttpWebRequest)myReq).UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64; Trident/7.0; rv:11.0) like Gecko";

            //Get the response
            WebResponse wResp = myReq.GetResponse();

            //Get a stream from the response
            System.IO.StreamReader reader = new System.IO.StreamReader(wResp.GetResponseStream());

            //Read it - full XML in a string
            string thePage = reader.ReadToEnd();
            return thePage;
        }

        #region Google Implementation Method

        /// <summary>
        /// The reply is XML holding one CompleteSuggestion element per suggestion, as the parsing
        /// below expects.
        /// </summary>
        private const string GoogleBaseURL = "http://suggestqueries.google.com/complete/search?client=toolbar&q=";

        /// <summary>
        /// A "*" in the term marks where the variation goes and adds the cp parameter; otherwise
        /// the variation is appended after a space.
        /// </summary>
        private void GoogleSuggest(BaseSearchItem SearchItem)
        {
            string suggestionTerm = SearchItem.SearchTerm;
            int wildcardIndex = -1;
            if (suggestionTerm.Contains("*"))
            {
                // Every "*" is replaced, but the position is taken from the first one, plus the
                // variation's length. Example: for term "best * shoes" and variation "red",
                // IndexOf gives 5 and adding 3 makes cp=8, just after "red" in the query "best red
                // shoes".
                wildcardIndex = suggestionTerm.IndexOf("*") + SearchItem.Variation.Length;
                suggestionTerm = suggestionTerm.Replace("*", SearchItem.Variation);
            }
            else
            {
                // Trim drops the joining space when the variation is empty, leaving just the term.
                suggestionTerm = (SearchItem.SearchTerm + " " + SearchItem.Variation).Trim();
            }

            string URL = GoogleBaseURL + Uri.EscapeDataString(suggestionTerm);

            // wildcardIndex is still -1 when there was no "*", so cp is sent only in the wildcard
            // case.
            if (wildcardIndex >= 0) URL += "&cp=" + wildcardIndex;

            string page = GetHTMLFromURL(URL);

            //Loop through the suggestion - each one is in a CompleteSuggestion block
            string[] blocks = page.Split(new string[] { "<CompleteSuggestion>" }, StringSplitOptions.RemoveEmptyEntries);

            // Starts at 1 because the first piece of the split is the text before the first
            // CompleteSuggestion tag, not a suggestion.
            for (int i = 1; i < blocks.Length; i++)
            {
                //Get the text from the returned page
                string keyWord = StringFromTo(blocks[i], "suggestion data=\"", "\"");

                //Save it as a result of the search
                SearchResult searchResult = new SearchResult(keyWord);
                // Records the item's SearchTerm as stored, including any "*", rather than the
                // expanded query.
                searchResult.AddGoogleBaseTerm(SearchItem.SearchTerm);
                MainWindow.AddMasterResult(searchResult);
            }
        }

        #endregion

        #region YouTube implementation method

        private const string YouTubeBaseURL = "http://suggestqueries.google.com/complete/search?ds=yt&client=toolbar&q=";

        private void YouTubeSuggest(BaseSearchItem SearchItem)
        {
            // Unlike GoogleSuggest there is no wildcard substitution or trimming, so a "*" is sent
            // literally and an empty variation leaves a trailing space.
            string URL = YouTubeBaseURL + Uri.EscapeDataString(SearchItem.SearchTerm + " " + SearchItem.Variation);
            string page = GetHTMLFromURL(URL);

            //Loop through the suggestion - each one is in a CompleteSuggestion block
            string[] blocks = page.Split(new string[] { "<CompleteSuggestion>" }, StringSplitOptions.RemoveEmptyEntries);

            // Skips index 0 for the same reason as in GoogleSuggest: it holds the text before the
            // first suggestion block.
            for (int i = 1; i < blocks.Length; i++)
            {
                //Get the text from the returned page
                string keyWord = StringFromTo(blocks[i], "suggestion data=\"", "\"");

                //Save it as a result of the search
                SearchResult searchResult = new SearchResult(keyWord);
                searchResult.AddYouTubeBaseTerm(SearchItem.SearchTerm);
                MainWindow.AddMasterResult(searchResult);
            }
        }
        #endregion

        #region Bing implementation method

        private const string BingBaseURL = "http://api.bing.com/osjson.aspx?query=";

        private void BingSuggest(BaseSearchItem SearchItem)
        {
            string URL = BingBaseURL + Uri.EscapeDataString(SearchItem.SearchTerm + " " + SearchItem.Variation);
            string page = GetHTMLFromURL(URL);

            var json_serializer = new JavaScriptSerializer();
            var response = json_serializer.DeserializeObject(page);
            // JavaScriptSerializer turns JSON arrays into object[]. Element 1 of the top-level
            // array holds the suggestion strings, and a reply with any other shape makes these
            // casts throw InvalidCastException.
            var items = (object[])((object[])response)[1];

            for (int i = 0; i < items.Length; i++)
            {
                string keyWord = (string)items[i];

                //Save it as a result of the search
                SearchResult searchResult = new SearchResult(keyWord);
                searchResult.AddBingBaseTerm(SearchItem.SearchTerm);
                MainWindow.AddMasterResult(searchResult);
            }
        }

        #endregion

        #region Yahoo implementation method

        private const string YahooBaseURL = "http://ff.search.yahoo.com/gossip?output=fxjson&command=";

        private void YahooSuggest(BaseSearchItem SearchItem)
        {
            string URL = YahooBaseURL + Uri.EscapeDataString(SearchItem.SearchTerm + " " + SearchItem.Variation);
            string page = GetHTMLFromURL(URL);

            var json_serializer = new JavaScriptSerializer();
            var response = json_serializer.DeserializeObject(page);
            // Same reply layout as Bing: the suggestions are element 1 of the top-level array.
            var items = (object[])((object[])response)[1];

            for (int i = 0; i < items.Length; i++)
            {
                string keyWord = (string)items[i];

                //Save it as a result of the search
                SearchResult searchResult = new SearchResult(keyWord);
                searchResult.AddYahooBaseTerm(SearchItem.SearchTerm);
                MainWindow.AddMasterResult(searchResult);
            }
        }

        #endregion

        #region Amazon implementation method

        private const string AmazonBaseURL = "http://completion.amazon.com/search/complete?search-alias=aps&client=amazon-search-ui&mkt=1&q=";

        private void AmazonSuggest(BaseSearchItem SearchItem)
        {
            string URL = AmazonBaseURL + Uri.EscapeDataString(SearchItem.SearchTerm + " " + SearchItem.Variation);
            string page = GetHTMLFromURL(URL);

            var json_serializer = new JavaScriptSerializer();
            var response = json_serializer.DeserializeObject(page);
            // Same reply layout as Bing: the suggestions are element 1 of the top-level array.
            var items = (object[])((object[])response)[1];

            for (int i = 0; i < items.Length; i++)
            {
                string keyWord = (string)items[i];

                //Save it as a result of the search
                SearchResult searchResult = new SearchResult(keyWord);
                searchResult.AddAmazonBaseTerm(SearchItem.SearchTerm);
                MainWindow.AddMasterResult(searchResult);
            }
        }

        #endregion

        #region EBay implementation method

        private const string EbayBaseURL = "http://autosug.ebay.com/autosug?_jgr=1&sId=0&_ch=0&callback=nil&kwd=";

        private void EbaySuggest(BaseSearchItem SearchItem)
        {
            string URL = EbayBaseURL + Uri.EscapeDataString(SearchItem.SearchTerm + " " + SearchItem.Variation);
            string page = GetHTMLFromURL(URL);
            // Keeps only the text between "sug":[ and the next "]", which is the comma-separated
            // list of quoted suggestions. If the marker is absent the result is empty, and the
            // loop below runs zero times.
            page = StringFromTo(page, "sug\":[", "]");
            // Splitting on the quote-comma-quote separator leaves the opening quote on the first
            // piece and the closing quote on the last. Example: the slice "red shoes","red boots"
            // gives red shoes with a leading quote and red boots with a trailing quote.
            string[] blocks = page.Split(new string[] { "\",\"" }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < blocks.Length; i++)
            {
                string keyWord = blocks[i];
                // Strips every double quote, including any inside a suggestion, not just the stray
                // ones left by the split.
                keyWord = keyWord.Replace("\"", "");
                //Save it as a result of the search
                SearchResult searchResult = new SearchResult(keyWord);
                searchResult.AddEbayBaseTerm(SearchItem.SearchTerm);
                MainWindow.AddMasterResult(searchResult);
            }
        }

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// The idle and scan panels are complements chosen by Active, so exactly one of them is
        /// Visible at a time.
        /// </summary>
        public Visibility IdlePanelVisibility
        {
            get
            {
                if (Active)
                {
                    return System.Windows.Visibility.Collapsed;
                }
                else
                {
                    return System.Windows.Visibility.Visible;
                }
            }
        }

        public Visibility ScanPanelVisibility
        {
            get
            {
                if (Active == false)
                {
                    return System.Windows.Visibility.Collapsed;
                }
                else
                {
                    return System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// The pause and resume buttons are complements chosen by Enabled, so exactly one of them
        /// is shown.
        /// </summary>
        public Visibility PauseButtonVisibility
        {
            get
            {
                if (Enabled == false)
                {
                    return System.Windows.Visibility.Collapsed;
                }
                else
                {
                    return System.Windows.Visibility.Visible;
                }
            }
        }

        public Visibility ResumeButtonVisibility
        {
            get
            {
                if (Enabled == true)
                {
                    return System.Windows.Visibility.Collapsed;
                }
                else
                {
                    return System.Windows.Visibility.Visible;
                }
            }
        }

        public int Count 
        {
            get
            {
                return SearchQueue.Count;
            }
        }

        public String ScanText
        {
            get
            {
                // While paused, the getter reports "Paused" but keeps the stored text, so the last
                // status shows again once Enabled is set back to true.
                if (Enabled == false)
                {
                    return "Paused";
                }
                return _ScanText;
            }
            set
            {
                _ScanText = value;
                RefreshUIFields();
            }
        }

        #endregion

        #region String Handlers

        /// <summary>
        /// Returns the text between the first FromString and the next ToString after it, or "" when
        /// FromString is absent; ToString is expected to occur after FromString. Example: in
        /// suggestion data="red shoes"/&gt;, going from suggestion data=" to the next quote yields
        /// red shoes.
        /// </summary>
        private static String StringFromTo(String SearchString, String FromString, String ToString)
        {
            int fromPos = SearchString.IndexOf(FromString);
            if (fromPos < 0) return "";
            // Searching from the end of FromString stops a ToString that also ends FromString,
            // such as the closing quote of data=", from matching straight away.
            int toPos = SearchString.IndexOf(ToString, fromPos + FromString.Length);

            // Cuts from the start of FromString, then the next line drops FromString itself.
            String result = SearchString.Substring(fromPos, toPos - fromPos);
            result = result.Substring(FromString.Length);
            return result;
        }

        #endregion

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises nothing while no handler is attached, as during construction.
        /// </summary>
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
