using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Data.Sqlite;
using Xunit;

namespace GoogleFiMag.Tests
{
    /// <summary>One test for each job that the library offers, against the finance stand-in.</summary>
    [Collection("finance")]
    public class JobTests
    {
        /// <summary>
        /// NASDAQ:GOOG sorts before NYSE:IBM, so this order also matches the ORDER BY Indice used
        /// to read the database exports.
        /// </summary>
        public static readonly string[] Tickers = { "NASDAQ:GOOG", "NYSE:IBM" };
        /// <summary>
        /// The range runs from a Monday to the Friday of the following week, so Finance.Weeks
        /// groups its days into at most two calendar weeks.
        /// </summary>
        public static readonly DateTime From = new DateTime(2026, 10, 26), To = new DateTime(2026, 11, 6);
        private readonly GoogleFI daily = new GoogleFI(Tickers, From, To, 1);

        /// <summary>
        /// Each requested field is located by its place in the full five-field order. For example,
        /// "Close" at k = 0 is compared with Values[3].
        /// </summary>
        public static void AssertData(DataFI data, string[] fields, Func<string, DateTime, DateTime, List<(DateTime Date, double[] Values)>> expected)
        {
            string[] all = { "Open", "High", "Low", "Close", "Volume" };
            string[] tickers = data.getTabIndex();
            for (int i = 0; i < tickers.Length; i++)
            {
                var days = expected(tickers[i], From, To);
                // getdates takes no ticker, so every ticker's expected dates must equal the one
                // shared list, in Finance.Days' order.
                Assert.Equal(days.Select(d => d.Date), data.getdates());
                for (int j = 0; j < days.Count; j++)
                    for (int k = 0; k < fields.Length; k++)
                        Assert.Equal(days[j].Values[Array.IndexOf(all, fields[k])], data.getVal(i, j, k));
            }
        }

        [Fact]
        public void RequestFileIsRead()
        {
            // There are spaces around the second index, and Adj_Close is among the fields. The
            // asserts below expect a trimmed ticker and only Open and Close, with "weekly" read as
            // frequency 7.
            File.WriteAllText("request.xml", "<RecupData><ListeIndex><Index>NASDAQ:GOOG</Index><Index> NYSE:IBM </Index></ListeIndex>"
                + "<Champs><Param>Open</Param><Param>Adj_Close</Param><Param>Close</Param></Champs>"
                + "<DateDebut>2026-10-26</DateDebut><DateFin>2026-11-06</DateFin><Frequence>weekly</Frequence>"
                + "<ExportParam><BDD><Port>localhost</Port><NomBDD>quotes</NomBDD><NomTable>cac</NomTable></BDD></ExportParam></RecupData>");
            GoogleFI read = parserxml.readxml("request.xml", out string[] fields, out string type, out string name, out string[] bdd);
            Assert.Equal(new[] { "Open", "Close" }, fields);
            Assert.Equal("bdd", type);
            // A BDD export gives type "bdd" and no file name, with the Port, NomBDD and NomTable
            // values in that order.
            Assert.Null(name);
            Assert.Equal(new[] { "localhost", "quotes", "cac" }, bdd);
            foreach (GoogleFI gfi in new[] { read, new GoogleFI("request.xml") })
            {
                Assert.Equal(Tickers, gfi.getTabIndex());
                Assert.Equal(From, gfi.getstart());
                Assert.Equal(To, gfi.getend());
                Assert.Equal(7, gfi.getfreq());
            }

            File.WriteAllText("request.xml", "<RecupData><ListeIndex><Index>NASDAQ:GOOG</Index></ListeIndex><ExportParam><Mdf> out.mdf </Mdf></ExportParam></RecupData>");
            parserxml.readxml("request.xml", out fields, out type, out name, out bdd);
            Assert.Equal("mdf", type);
            Assert.Equal("out.mdf", name);
            Assert.Null(bdd);
        }

        [Fact]
        public void ExportDataFIGivesTheQuotesDailyAndWeekly()
        {
            AssertData(daily.ExportDataFI(), new[] { "Open", "High", "Low", "Close", "Volume" }, Finance.Days);
            string[] fields = { "Close", "Volume", "Open" };
            // The fields are requested in a custom order; getData must return that order, and the
            // values follow it.
            DataFI weekly = new GoogleFI(Tickers, From, To, 7).ExportDataFI(fields);
            Assert.Equal(fields, weekly.getData());
            AssertData(weekly, fields, Finance.Weeks);

            // .DJI has no quote on 11 November: each ticker's quotes stay on their dates, under the first ticker's.
            DateTime nov9 = new DateTime(2026, 11, 9), nov13 = new DateTime(2026, 11, 13);
            foreach (DataFI mixed in new[] { new GoogleFI(new[] { "NYSE:IBM", "INDEXDJX:.DJI" }, nov9, nov13, 1).ExportDataFI(), new GoogleFI(new[] { "INDEXDJX:.DJI", "NYSE:IBM" }, nov9, nov13, 1).ExportDataFI(new[] { "Close" }) })
            {
                DateTime[] dates = mixed.getdates();
                Assert.Equal(Finance.Days(mixed.getTabIndex()[0], nov9, nov13).Select(d => d.Date), dates);
                for (int i = 0; i < 2; i++)
                    Assert.Equal(dates.Select(date => Finance.Days(mixed.getTabIndex()[i], date, date).Select(d => d.Values[3]).DefaultIfEmpty(0).Single()), dates.Select((date, j) => mixed.getVal(i, j, mixed.Hashdonnee("Close"))));
            }
        }

        [Fact]
        public void DataFIReadsByNamesAndPositions()
        {
            DataFI data = daily.ExportDataFI();
            var ibm = Finance.Days("NYSE:IBM", From, To);
            // These reads go by ticker, date and field name. getVal(1, 2, 4) below reads by
            // positions instead: IBM, third day, Volume.
            Assert.Equal(ibm[2].Values[3], data.getVal("NYSE:IBM", ibm[2].Date, "Close"));
            Assert.Equal(ibm[2].Values[4], data.getVal(1, 2, 4));
            // Rows are the ticker's days and columns are the fields, so one[3, 1] is the fourth
            // day's High.
            double[,] one = data.getMatOneIndex("NYSE:IBM");
            Assert.Equal(ibm.Count, one.GetLength(0));
            Assert.Equal(ibm[3].Values[1], one[3, 1]);
            Assert.Equal(one, data.getMatOneIndex(1));
            // The columns follow the order asked for, Volume then Open. The positional overload
            // takes the field positions 4 and 0.
            double[,] specific = data.getSpecificData("NYSE:IBM", "Volume", "Open");
            Assert.Equal(new[] { ibm[0].Values[4], ibm[0].Values[0] }, new[] { specific[0, 0], specific[0, 1] });
            Assert.Equal(specific, data.getSpecificData(1, 4, 0));
            // Here rows are tickers and columns are days, so closes[1, 5] is IBM's sixth close.
            double[,] closes = data.getMatOneData("Close");
            Assert.Equal(ibm[5].Values[3], closes[1, 5]);
            Assert.Equal(Finance.Days("NASDAQ:GOOG", From, To)[5].Values[3], closes[0, 5]);
            Assert.Equal(closes, data.getMatOneData(3));
        }

        [Fact]
        public void ExportDoubleGivesMatrices()
        {
            var goog = Finance.Days("NASDAQ:GOOG", From, To);
            // ExportDouble(0) is GOOG's full matrix. Given names or a field position, it keeps
            // only those columns, in the order given.
            Assert.Equal(goog[1].Values, Row(daily.ExportDouble(0), 1));
            Assert.Equal(new[] { goog[1].Values[3], goog[1].Values[1] }, Row(daily.ExportDouble("NASDAQ:GOOG", "Close", "High"), 1));
            Assert.Equal(new[] { goog[1].Values[2] }, Row(daily.ExportDouble(0, 2), 1));
            double[,] volumes = daily.ExportDoubleOneData("Volume");
            Assert.Equal(Finance.Days("NYSE:IBM", From, To)[4].Values[4], volumes[1, 4]);
        }

        private static double[] Row(double[,] matrix, int row) => Enumerable.Range(0, matrix.GetLength(1)).Select(k => matrix[row, k]).ToArray();

        [Fact]
        public void ExportCSVWritesTheQuotes()
        {
            var ibm = Finance.Days("NYSE:IBM", From, To);
            string[] raw = File.ReadAllLines(daily.ExportCSV(1));
            Assert.Equal("Date,Open,High,Low,Close,Volume", raw[0]);
            Assert.Equal(ibm.Count + 1, raw.Length);
            // Without a field list the first data line is the newest day. With a list it is the
            // oldest, as the second check shows.
            AssertLine(raw[1], ibm.Last().Date, ibm.Last().Values);

            string[] chosen = File.ReadAllLines(daily.ExportCSV(1, new[] { "Close", "Open" }));
            Assert.Equal("Date,Close,Open", chosen[0]);
            Assert.Equal(ibm.Count + 1, chosen.Length);
            AssertLine(chosen[1], ibm[0].Date, new[] { ibm[0].Values[3], ibm[0].Values[0] });
        }

        private static void AssertLine(string line, DateTime date, double[] values)
        {
            string[] cells = line.Split(',');
            // Dates are written as d-MMM-yy, and the remaining cells hold the values in header
            // order.
            Assert.Equal(date, DateTime.ParseExact(cells[0], "d-MMM-yy", Finance.Invariant));
            Assert.Equal(values, cells.Skip(1).Select(c => double.Parse(c, Finance.Invariant)));
        }

        [Fact]
        public void ExportXMLWritesTheQuotes()
        {
            var goog = Finance.Days("NASDAQ:GOOG", From, To);
            // ExportXML also returns a path. Each CSVTable element is one day: newest first
            // without a field list, oldest first with one.
            XElement[] raw = XDocument.Load(daily.ExportXML(0)).Root.Elements("CSVTable").ToArray();
            Assert.Equal(goog.Count, raw.Length);
            Assert.Equal(goog.Last().Values[3], double.Parse(raw[0].Element("Close").Value, Finance.Invariant));
            XElement[] chosen = XDocument.Load(daily.ExportXML(0, new[] { "Volume" })).Root.Elements("CSVTable").ToArray();
            Assert.Equal(goog.Count, chosen.Length);
            Assert.Equal(new[] { "Date", "Volume" }, chosen[0].Elements().Select(e => e.Name.LocalName));
            Assert.Equal(goog[0].Values[4], double.Parse(chosen[0].Element("Volume").Value, Finance.Invariant));
        }

        public static object[][] Rows(string file, string sql)
        {
            // Pooling=False releases the file when the connection is disposed, instead of keeping
            // it in SQLite's pool.
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + file + ";Pooling=False"))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = sql;
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    var rows = new List<object[]>();
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                    return rows.ToArray();
                }
            }
        }

        [Fact]
        public void ExportMDFWritesTheDatabase()
        {
            string file = Path.GetFullPath("quotes-test.mdf");
            Assert.Equal(file, daily.ExportMDF(new[] { "Volume", "Open" }, file, Directory.CreateTempSubdirectory().FullName));
            object[][] rows = Rows(file, "SELECT Indice, Date, PriceOpen, High, Low, PriceClose, Volume FROM historique ORDER BY Indice, Date");
            // Fields that were not chosen stay NULL, so only PriceOpen and Volume hold values.
            // Dates come back as text in yyyy-MM-dd HH:mm:ss form.
            var expected = Tickers.SelectMany(t => Finance.Days(t, From, To).Select(d => new object[] { t, d.Date.ToString("yyyy-MM-dd HH:mm:ss"), d.Values[0], DBNull.Value, DBNull.Value, DBNull.Value, d.Values[4] }));
            Assert.Equal(expected, rows);
        }

        [Fact]
        public void ExportDBFillsTheTable()
        {
            daily.ExportDB(new[] { "Close", "Open" }, new[] { "localhost", "quotesdb", "cac" });
            object[][] rows = Rows("quotesdb.mdf", "SELECT * FROM cac ORDER BY Indice, Date");
            // SELECT * yields Indice, Date and then the chosen fields in the order given, Close
            // before Open, so the table has only those four columns.
            var expected = Tickers.SelectMany(t => Finance.Days(t, From, To).Select(d => new object[] { t, d.Date.ToString("yyyy-MM-dd HH:mm:ss"), d.Values[3], d.Values[0] }));
            Assert.Equal(expected, rows);
        }

        [Fact]
        public void IndexNameAndPrice()
        {
            Assert.True(daily.testIndex(0));
            Assert.Equal("Google Inc.", daily.getCompName("NASDAQ:GOOG"));
            // getPriceNow must equal IBM's last close in quotes.csv, which lies past the
            // GoogleFI's end date when the file has later quotes.
            Assert.Equal(Finance.Days("NYSE:IBM", From, DateTime.MaxValue).Last().Values[3], daily.getPriceNow("NYSE:IBM"));
        }
    }
}
