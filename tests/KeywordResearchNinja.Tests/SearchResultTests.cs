/*
 * Checks that SearchResult counts each base term once per source, adds the sources into SumCount
 * and raises change events in order.
 */
using System.Collections.Generic;
using KeywordResearchNinja.Entities;
using Xunit;

namespace KeywordResearchNinja.Tests
{
    public class SearchResultTests
    {
        [Fact]
        public void BaseTermsCountOncePerSourceAndAddUp()
        {
            var result = new SearchResult("ninja sword");
            var changed = new List<string>();
            result.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            result.AddGoogleBaseTerm("ninja");
            // The repeated Google term is ignored, so GoogleCount stays at 1.
            result.AddGoogleBaseTerm("ninja");
            result.AddBingBaseTerm("ninja");

            Assert.Equal(1, result.GoogleCount);
            Assert.Equal(1, result.BingCount);
            Assert.Equal(2, result.SumCount);
            // Each accepted term raises its source count, then SumCount; the duplicate raises
            // nothing.
            Assert.Equal(new[] { "GoogleCount", "SumCount", "BingCount", "SumCount" }, changed);
        }
    }
}
