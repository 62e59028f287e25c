/*
 * Describes one queued search: the base term, the variation combined with it when queries are
 * built, and flags choosing which services to query.
 */
using System;

namespace KeywordResearchNinja.Entities
{
    public class BaseSearchItem
    {
        public String SearchTerm { get; set; }
        public bool SearchGoogle { get; set; }
        public bool SearchYouTube { get; set; }
        public bool SearchBing { get; set; }
        public bool SearchYahoo { get; set; }
        public bool SearchAmazon { get; set; }
        public bool SearchEbay { get; set; }

        public String Variation { get; set; }
    }
}
