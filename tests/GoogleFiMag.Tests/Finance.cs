using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GoogleFinance;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GoogleFiMag.Tests
{
    /// <summary>Runs the finance stand-in for the tests and reads the quotes that it answers from.</summary>
    public sealed class Finance : IDisposable
    {
        public static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
        private readonly FinanceServer server = new FinanceServer(AppContext.BaseDirectory);

        public void Dispose() => server.Dispose();

        /// <summary>Open, High, Low, Close and Volume of each of the symbol's days in the period, oldest first.</summary>
        public static List<(DateTime Date, double[] Values)> Days(string symbol, DateTime from, DateTime to) =>
            File.ReadLines(Path.Combine(AppContext.BaseDirectory, "quotes.csv")).Select(l => l.Split(','))
                .Where(c => c[0] == symbol).Select(c => (DateTime.ParseExact(c[1], "yyyy-MM-dd", Invariant), c.Skip(2).Select(v => double.Parse(v, Invariant)).ToArray()))
                .Where(d => d.Item1 >= from && d.Item1 <= to).ToList();

        /// <summary>The days grouped by calendar week: first day's date and open, highest high, lowest low, last close, summed volume.</summary>
        public static List<(DateTime Date, double[] Values)> Weeks(string symbol, DateTime from, DateTime to) =>
            Days(symbol, from, to).GroupBy(d => d.Date.AddDays(-(((int)d.Date.DayOfWeek + 6) % 7)))
                .Select(w => (w.First().Date, new[] { w.First().Values[0], w.Max(d => d.Values[1]), w.Min(d => d.Values[2]), w.Last().Values[3], w.Sum(d => d.Values[4]) }))
                .ToList();
    }

    [CollectionDefinition("finance")]
    public class FinanceCollection : ICollectionFixture<Finance>
    {
    }
}
