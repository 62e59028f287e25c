/*
 * Checks the Scanner's queue lifecycle, its pause and stop behaviour, and a private text-slicing
 * helper reached through reflection.
 */
using System.Reflection;
using KeywordResearchNinja.Concrete;
using KeywordResearchNinja.Entities;
using Xunit;

namespace KeywordResearchNinja.Tests
{
    public class ScannerTests
    {
        // No source ticked, so a scan step never reaches the network
        private static BaseSearchItem Item(string Variation)
        {
            return new BaseSearchItem { SearchTerm = "ninja", Variation = Variation };
        }

        [Fact]
        public void ScanWalksTheQueueThenResetsToIdle()
        {
            var scanner = new Scanner();
            scanner.AddQueueItem(Item("a"));
            scanner.AddQueueItem(Item("b"));
            Assert.True(scanner.Active);
            Assert.Equal(2, scanner.Count);

            // Each scan step moves CurrentItemIndex on by one while items remain, so with two
            // items the index reaches 2 after two calls and the scanner stays Active.
            scanner.DoNextScan();
            Assert.Equal(1, scanner.CurrentItemIndex);
            scanner.DoNextScan();
            Assert.Equal(2, scanner.CurrentItemIndex);
            Assert.True(scanner.Active);

            // The third call finds no item at index 2, so the queue is emptied, the index returns
            // to 0 and the status text becomes Idle.
            scanner.DoNextScan();
            Assert.Equal(0, scanner.Count);
            Assert.Equal(0, scanner.CurrentItemIndex);
            Assert.False(scanner.Active);
            Assert.Equal("Idle", scanner.ScanText);

            // A further step on an empty, inactive scanner must leave it inactive.
            scanner.DoNextScan();
            Assert.False(scanner.Active);
        }

        [Fact]
        public void PauseResumeAndStop()
        {
            var scanner = new Scanner();
            scanner.AddQueueItem(Item("a"));
            scanner.ScanText = "Google : ninja(a)";

            // Disabling shows Paused, and re-enabling must bring back the earlier text, so the
            // scanner keeps it while paused.
            scanner.Enabled = false;
            Assert.Equal("Paused", scanner.ScanText);
            scanner.Enabled = true;
            Assert.Equal("Google : ninja(a)", scanner.ScanText);

            // Reset must both empty the queue and clear Active.
            scanner.Reset();
            Assert.Equal(0, scanner.Count);
            Assert.False(scanner.Active);
        }

        [Fact]
        public void ResponseWithoutStartMarkerGivesNoText()
        {
            // eBay's answer for a term with no suggestions has no "sug" list
            var stringFromTo = typeof(Scanner).GetMethod("StringFromTo", BindingFlags.NonPublic | BindingFlags.Static);
            // StringFromTo is private and static, so it is invoked through reflection; the name
            // must match exactly or Invoke fails on a null method. A missing start marker yields
            // an empty string, and a present one yields the text up to the next end marker.
            Assert.Equal("", stringFromTo.Invoke(null, new object[] { "nil({\"res\":{\"categories\":[]}})", "sug\":[", "]" }));
            Assert.Equal("ninja a", stringFromTo.Invoke(null, new object[] { "{\"sug\":[\"ninja a\"]}", "sug\":[\"", "\"" }));
        }
    }
}
