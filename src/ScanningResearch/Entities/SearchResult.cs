/*
 * Collects, for one suggested keyword, the base search terms that produced it, in a separate
 * string set for each of six services. The Add methods ignore a term that is already in that
 * service's set, so each count is the number of distinct base terms, and change events fire only
 * when a set grows. SumCount totals the six counts. Each successful Add raises PropertyChanged for
 * its own count and for SumCount, so bound views stay current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace KeywordResearchNinja.Entities
{
    public class SearchResult : INotifyPropertyChanged
    {
        /// <summary>
        /// These are public fields, so callers can read the terms directly, but a term added to a
        /// set without the Add methods raises no change notification.
        /// </summary>
        public HashSet<string> GoogleBaseTerms = new HashSet<string>();
        public HashSet<string> YouTubeBaseTerms = new HashSet<string>();
        public HashSet<string> BingBaseTerms = new HashSet<string>();
        public HashSet<string> YahooBaseTerms = new HashSet<string>();
        public HashSet<string> AmazonBaseTerms = new HashSet<string>();
        public HashSet<string> EbayBaseTerms = new HashSet<string>();

        public SearchResult(string Keyword)
        {
            this.Keyword = Keyword;
        }

        /// <summary>
        /// Fixed at construction; the protected setter keeps it read-only to other classes.
        /// </summary>
        public String Keyword { get; protected set; }

        /// <summary>
        /// Example: adding "shoes" and then "red shoes" raises GoogleCount to 2. Adding "shoes"
        /// again returns before Add, so no event fires and the count stays at 2.
        /// </summary>
        public void AddGoogleBaseTerm(string BaseTerm)
        {
            if (GoogleBaseTerms.Contains(BaseTerm)) return;
            GoogleBaseTerms.Add(BaseTerm);
            OnPropertyChanged("GoogleCount");
            OnPropertyChanged("SumCount");
        }
        public int GoogleCount { get { return GoogleBaseTerms.Count; } }

        public void AddYouTubeBaseTerm(string BaseTerm)
        {
            if (YouTubeBaseTerms.Contains(BaseTerm)) return;
            YouTubeBaseTerms.Add(BaseTerm);
            OnPropertyChanged("YouTubeCount");
            OnPropertyChanged("SumCount");
        }
        public int YouTubeCount { get { return YouTubeBaseTerms.Count; } }

        public void AddBingBaseTerm(string BaseTerm)
        {
            if (BingBaseTerms.Contains(BaseTerm)) return;
            BingBaseTerms.Add(BaseTerm);
            OnPropertyChanged("BingCount");
            OnPropertyChanged("SumCount");
        }
        public int BingCount { get { return BingBaseTerms.Count; } }

        public void AddYahooBaseTerm(string BaseTerm)
        {
            if (YahooBaseTerms.Contains(BaseTerm)) return;
            YahooBaseTerms.Add(BaseTerm);
            OnPropertyChanged("YahooCount");
            OnPropertyChanged("SumCount");
        }
        public int YahooCount { get { return YahooBaseTerms.Count; } }

        public void AddAmazonBaseTerm(string BaseTerm)
        {
            if (AmazonBaseTerms.Contains(BaseTerm)) return;
            AmazonBaseTerms.Add(BaseTerm);
            OnPropertyChanged("AmazonCount");
            OnPropertyChanged("SumCount");
        }
        public int AmazonCount { get { return AmazonBaseTerms.Count; } }

        public void AddEbayBaseTerm(string BaseTerm)
        {
            if (EbayBaseTerms.Contains(BaseTerm)) return;
            EbayBaseTerms.Add(BaseTerm);
            OnPropertyChanged("EbayCount");
            OnPropertyChanged("SumCount");
        }
        public int EbayCount { get { return EbayBaseTerms.Count; } }
        

        /// <summary>
        /// Example: a keyword found for two Google base terms and one Bing base term has SumCount
        /// 3. One base term seen on two services counts twice, once in each set.
        /// </summary>
        public int SumCount { get { return YouTubeBaseTerms.Count + GoogleBaseTerms.Count + BingBaseTerms.Count + YahooBaseTerms.Count + AmazonBaseTerms.Count + EbayBaseTerms.Count; } }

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
