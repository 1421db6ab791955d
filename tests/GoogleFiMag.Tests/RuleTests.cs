/*
 * Tests the rules under GoogleFI and DataFI: unknown tickers, index data that spans several HTML
 * pages, which columns getSpecificData returns, refused requests and frequencies,
 * culture-independent parsing, and ExportDB rebuilding its table. Expected values come from
 * Finance.Days and the JobTests helpers, over the same From and To range as the job tests. The
 * xUnit "finance" collection keeps these tests from running in parallel with others in that
 * collection.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace GoogleFiMag.Tests
{
    /// <summary>The rules and error paths that the jobs rest on.</summary>
    [Collection("finance")]
    public class RuleTests
    {
        private static readonly DateTime From = JobTests.From, To = JobTests.To;

        [Fact]
        public void UnknownTickerIsReported()
        {
            GoogleFI gfi = new GoogleFI(new[] { "NASDAQ:GOOG", "NASDAQ:NOPE" }, From, To, 1);
            // The export fails at the second ticker. The asserts below expect that ticker to be
            // left with defaults: testIndex false, no name and a price of 0.
            UnknownIndexException error = Assert.Throws<UnknownIndexException>(() => gfi.ExportDataFI());
            Assert.Equal("Unknown Index NASDAQ:NOPE", error.getError());
            Assert.False(gfi.testIndex(1));
            Assert.Null(gfi.getCompName("NASDAQ:NOPE"));
            Assert.Equal(0, gfi.getPriceNow("NASDAQ:NOPE"));
        }

        [Theory]
        [InlineData(5, false)]
        [InlineData(4, false)]
        [InlineData(4, true)]
        public void IndexComesThroughItsHtmlPages(int startDay, bool reversed)
        {
            // Oct 5, 2026 is a Monday, Oct 4 a Sunday: more than 30 rows, so two pages, also with the bounds reversed.
            DateTime start = new DateTime(2026, 10, startDay), end = new DateTime(2026, 11, 27);
            // The reversed case passes end before start, yet the expected days are still read from
            // start to end, so both orders must give the same dates and values.
            DataFI data = (reversed ? new GoogleFI("INDEXDJX:.DJI", end, start, 1) : new GoogleFI("INDEXDJX:.DJI", start, end, 1)).ExportDataFI();
            var days = Finance.Days("INDEXDJX:.DJI", start, end);
            Assert.True(days.Count > 30);
            Assert.Equal(days.Select(d => d.Date), data.getdates());
            // Each day is compared on five slots, k from 0 to 4, of ticker 0.
            Assert.Equal(days.Select(d => d.Values), Enumerable.Range(0, days.Count).Select(j => Enumerable.Range(0, 5).Select(k => data.getVal(0, j, k))));
        }

        [Fact]
        public void SpecificDataSlotsAndNames()
        {
            DataFI data = new GoogleFI("NASDAQ:GOOG", From, To, 1).ExportDataFI();
            double[,] close = data.getSpecificData("NASDAQ:GOOG", "Close");
            Assert.Equal(1, close.GetLength(1));
            // Names after the first are ignored by this overload, including the unknown "VIDE", so
            // the result still has one column.
            Assert.Equal(close, data.getSpecificData("NASDAQ:GOOG", "Close", "VIDE", "Open"));
            // Slot 3 is Close in the Open, High, Low, Close, Volume order.
            Assert.Equal(close, data.getSpecificData(0, 3, -1, 0));
            Assert.Equal(close, data.getSpecificData("NASDAQ:GOOG", new[] { "Close" }));
            Assert.Equal(4, data.getSpecificData("NASDAQ:GOOG", new[] { "Close", "Open", "Low", "High" }).GetLength(1));
            Assert.Equal("Wrong Data Name", Assert.Throws<Exception>(() => data.getSpecificData("NASDAQ:GOOG", "Close", "Adj_Close")).Message);
            // The array overload takes one to four names: an empty array throws, and so do five
            // names.
            Assert.Throws<Exception>(() => data.getSpecificData("NASDAQ:GOOG", new string[0]));
            Assert.Throws<Exception>(() => data.getSpecificData("NASDAQ:GOOG", new[] { "Open", "High", "Low", "Close", "Volume" }));
        }

        [Fact]
        public void RequestWithTwoExportsIsRefused()
        {
            // The file is written to the working directory, and it asks for both Csv and Xml
            // export.
            File.WriteAllText("request2.xml", "<RecupData><ListeIndex><Index>NASDAQ:GOOG</Index></ListeIndex>"
                + "<ExportParam><Csv>a</Csv><Xml>b</Xml></ExportParam></RecupData>");
            Assert.Throws<Exception>(() => parserxml.readxml("request2.xml", out string[] fields, out string type, out string name, out string[] bdd));
        }

        [Fact]
        public void FrequencyIsDailyOrWeekly()
        {
            Assert.Equal("Frequency must be equals to 1 or 7", Assert.Throws<Exception>(() => new GoogleFI("NASDAQ:GOOG", From, To, 30)).Message);
        }

        [Theory]
        [InlineData("")]
        [InlineData("fr-FR")]
        public void QuotesReadAlikeInEveryCulture(string culture)
        {
            CultureInfo before = CultureInfo.CurrentCulture;
            // "" selects the invariant culture. fr-FR uses a comma as its decimal separator, so
            // parsing that followed the current culture would read the quotes differently. The
            // finally block restores the thread's culture.
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            try
            {
                JobTests.AssertData(new GoogleFI(new[] { "NYSE:IBM", "INDEXDJX:.DJI" }, From, To, 1).ExportDataFI(), new[] { "Open", "High", "Low", "Close", "Volume" }, Finance.Days);
                // The current price is expected to equal the Close (Values[3]) of the latest day
                // Finance.Days returns.
                Assert.Equal(Finance.Days("NYSE:IBM", From, DateTime.MaxValue).Last().Values[3], new GoogleFI().getPriceNow("NYSE:IBM"));
            }
            finally
            {
                CultureInfo.CurrentCulture = before;
            }
        }

        [Fact]
        public void ExportDBRebuildsItsTable()
        {
            GoogleFI gfi = new GoogleFI(JobTests.Tickers, From, To, 1);
            string[] bdd = { "localhost", "rebuilt", "dbo.cac" };
            gfi.ExportDB(new[] { "Open", "Close" }, bdd);
            // The second export asks only for Volume, and the table holds only that column
            // afterwards, so ExportDB replaces the table rather than appending to it.
            gfi.ExportDB(new[] { "Volume" }, bdd);
            object[][] rows = JobTests.Rows("rebuilt.mdf", "SELECT * FROM cac ORDER BY Indice, Date");
            // The expected rows follow Tickers order and then day order, so they match the ORDER
            // BY only because both are already sorted that way.
            var expected = JobTests.Tickers.SelectMany(t => Finance.Days(t, From, To).Select(d => new object[] { t, d.Date.ToString("yyyy-MM-dd HH:mm:ss"), d.Values[4] }));
            Assert.Equal(expected, rows);
        }
    }
}
