/*
 * Pins the text of the short and long elapsed-time formats and of the short number format, one
 * assertion per range or rounding case.
 */
using System;
using System.Globalization;
using Calsania.WinRT.Helpers;
using Xunit;

namespace Calsania.WinRT.Tests
{
    public class FormatExtensionsTests
    {
        public FormatExtensionsTests()
        {
            // Fixes the comma and point so the expected strings hold on any machine; xUnit builds
            // a new instance, and so runs this, for each test.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void ShortTimeNamesEachRangeByItsUnit()
        {
            Assert.Equal("now", TimeSpan.FromMilliseconds(400).ToShortTime());
            Assert.Equal("42s", TimeSpan.FromSeconds(42).ToShortTime());
            // 5.5 minutes shows as 5m, and 200 days, about 0.55 years, as 0.5y: the year unit
            // takes over somewhere between 99 and 200 days.
            Assert.Equal("5m", TimeSpan.FromMinutes(5.5).ToShortTime());
            Assert.Equal("3h", TimeSpan.FromHours(3).ToShortTime());
            Assert.Equal("99d", TimeSpan.FromDays(99).ToShortTime());
            Assert.Equal("0.5y", TimeSpan.FromDays(200).ToShortTime());
            Assert.Equal("2y", TimeSpan.FromDays(800).ToShortTime());
        }

        [Fact]
        public void LongTimeUsesTheSingularOnlyForOne()
        {
            Assert.Equal("1 second ago", TimeSpan.FromSeconds(1).ToLongTime());
            Assert.Equal("2 seconds ago", TimeSpan.FromSeconds(2).ToLongTime());
            Assert.Equal("1 minute ago", TimeSpan.FromMinutes(1).ToLongTime());
            Assert.Equal("1 day ago", TimeSpan.FromDays(1).ToLongTime());
            // 120 days is about 0.33 years and prints as 0.3; 400 days, about 1.1 years, prints as
            // the singular 1 year.
            Assert.Equal("0.3 years ago", TimeSpan.FromDays(120).ToLongTime());
            Assert.Equal("1 year ago", TimeSpan.FromDays(400).ToLongTime());
        }

        [Fact]
        public void ShortNumberGroupsThousandsAndAbbreviatesLargeCounts()
        {
            Assert.Equal("7", 7.ToShortNumber());
            Assert.Equal("12", 12.ToShortNumber());
            Assert.Equal("45,678", 45678.ToShortNumber());
            Assert.Equal("250K", 250000.ToShortNumber());
            Assert.Equal("2.5M", 2500000.ToShortNumber());
        }
    }
}
