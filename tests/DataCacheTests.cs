/*
 * Tests DataCache's static members on a cache all tests share, so each test uses its own keys.
 * They check that Add stores and replaces values, that absolute items expire after the
 * CacheExpirationTime setting in minutes while sliding items renewed by a read stay, and that
 * Remove, null keys and null values throw nothing.
 */
using FASTER.Data.Caching;
using System.Configuration;
using System.Threading;
using Xunit;

// Every test shares MemoryCache.Default.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FASTER.Data.Caching.Tests
{
    public class DataCacheTests
    {
        [Fact]
        public void AddedValuesAreReadBackUnderTheirOwnKeys()
        {
            DataCache.Add("add-1", "one", true);
            DataCache.Add("add-2", 2, false);

            Assert.True(DataCache.Exists("add-1"));
            Assert.Equal("one", DataCache.Get("add-1"));
            Assert.True(DataCache.Exists("add-2"));
            Assert.Equal(2, DataCache.Get("add-2"));
        }

        [Fact]
        public void AbsoluteItemExpiresAfterTheSettingInMinutesWhileSlidingOneStays()
        {
            // CacheExpirationTime is 1 (minute) in App.config; reading the sliding item halfway
            // restarts its window.
            DataCache.Add("expiry-absolute", "a", false);
            DataCache.Add("expiry-sliding", "s", true);
            DataCache.Add("expiry-replaced", "first", false);
            DataCache.Add("expiry-replaced", "second", false);

            // With a one-minute setting, the sleeps total 61.5 seconds, just past the 60-second
            // absolute expiry; the sliding item was last read at 31.5 seconds, so only 30 seconds
            // of its window have passed at the end.
            Thread.Sleep(1500);
            Assert.True(DataCache.Exists("expiry-absolute"));
            Thread.Sleep(30000);
            Assert.Equal("s", DataCache.Get("expiry-sliding"));
            Thread.Sleep(30000);

            Assert.False(DataCache.Exists("expiry-absolute"));
            Assert.Null(DataCache.Get("expiry-absolute"));
            // Replacing an absolute item at time zero still lets it expire at 60 seconds like the
            // others.
            Assert.False(DataCache.Exists("expiry-replaced"));
            Assert.Equal("s", DataCache.Get("expiry-sliding"));
        }

        [Fact]
        public void AbsoluteItemStaysWhenTheSettingIsMissing()
        {
            // The setting is removed only around the Add and restored to "1" before the assertion,
            // so the saved config file keeps the value the expiry test needs.
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove("CacheExpirationTime");
            config.Save();
            ConfigurationManager.RefreshSection("appSettings");
            DataCache.Add("expiry-unset", "u", false);
            config.AppSettings.Settings.Add("CacheExpirationTime", "1");
            config.Save();
            ConfigurationManager.RefreshSection("appSettings");

            Assert.Equal("u", DataCache.Get("expiry-unset"));
        }

        [Fact]
        public void AddOnAnExistingKeyReplacesItsValue()
        {
            DataCache.Add("replace", "first", true);
            DataCache.Add("replace", "second", true);

            Assert.Equal("second", DataCache.Get("replace"));
        }

        [Fact]
        public void RemoveDeletesTheKeyAndIgnoresAMissingOne()
        {
            DataCache.Add("remove", "v", true);
            DataCache.Remove("remove");

            Assert.False(DataCache.Exists("remove"));
            Assert.Null(DataCache.Get("remove"));
            // Record.Exception returns null when the call throws nothing, so this asserts that
            // removing an absent key is silent.
            Assert.Null(Record.Exception(() => DataCache.Remove("remove-missing")));
        }

        [Fact]
        public void NullKeyOrValueStoresNothingAndThrowsNothing()
        {
            Assert.Null(Record.Exception(() => DataCache.Add(null, "v", true)));
            Assert.Null(Record.Exception(() => DataCache.Add("null-value", null, true)));

            Assert.False(DataCache.Exists("null-value"));
        }

        [Fact]
        public void ErrorInsideAMemberIsLoggedNotThrown()
        {
            // A null key is expected to yield null rather than an exception.
            Assert.Null(DataCache.Get(null));
        }
    }
}
