// Stand-in for the Google Finance web service: an HTTP server for www.google.com on port 80 (127.0.0.1
// through /etc/hosts) that computes every answer from the made-up quotes of quotes.csv and companies.csv.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace GoogleFinance
{
    public class Quote
    {
        public DateTime Date;
        public double Open, High, Low, Close, Volume;
    }

    public sealed class FinanceServer : IDisposable
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
        private readonly Dictionary<string, List<Quote>> quotes = new Dictionary<string, List<Quote>>();
        private readonly Dictionary<string, string[]> companies = new Dictionary<string, string[]>();
        private readonly HttpListener listener = new HttpListener();

        /// <summary>Loads the quotes of the folder (a comment line and a header line first) and answers on http://www.google.com:80/ until disposed.</summary>
        public FinanceServer(string folder)
        {
            foreach (string[] cells in File.ReadLines(Path.Combine(folder, "quotes.csv")).Skip(2).Select(l => l.Split(',')))
            {
                if (!quotes.ContainsKey(cells[0])) quotes[cells[0]] = new List<Quote>();
                quotes[cells[0]].Add(new Quote
                {
                    Date = DateTime.ParseExact(cells[1], "yyyy-MM-dd", Invariant),
                    Open = double.Parse(cells[2], Invariant), High = double.Parse(cells[3], Invariant),
                    Low = double.Parse(cells[4], Invariant), Close = double.Parse(cells[5], Invariant),
                    Volume = double.Parse(cells[6], Invariant)
                });
            }
            foreach (string[] cells in File.ReadLines(Path.Combine(folder, "companies.csv")).Skip(2).Select(l => l.Split(',')))
                companies[cells[0]] = cells;
            listener.Prefixes.Add("http://www.google.com:80/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose() => listener.Close();

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                string body = Answer(context.Request.Url.AbsolutePath, context.Request.QueryString);
                context.Response.StatusCode = body == null ? 400 : 200;
                byte[] bytes = Encoding.UTF8.GetBytes(body ?? "Bad Request");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>The page for the request, or null (400) for an unknown symbol or address.</summary>
        private string Answer(string path, System.Collections.Specialized.NameValueCollection query)
        {
            string symbol = query["q"];
            if (symbol == null || !quotes.ContainsKey(symbol)) return null;
            if (path == "/finance/info") return Info(symbol);
            if (path != "/finance/historical") return null;
            List<Quote> rows = Rows(quotes[symbol], Day(query["startdate"]), Day(query["enddate"]), query["histperiod"] == "weekly");
            if (query["output"] == "csv")
                return symbol.Split(':')[0].StartsWith("INDEX") ? null : Csv(rows);
            return Html(rows.Skip(int.Parse(query["start"] ?? "0")).Take(int.Parse(query["num"] ?? "30")).ToList());
        }

        private static DateTime Day(string text) => DateTime.ParseExact(text.Replace('+', ' '), "MMM d yyyy", Invariant);

        /// <summary>The trading days between the two bounds, or their calendar weeks, newest first.</summary>
        private static List<Quote> Rows(List<Quote> all, DateTime bound1, DateTime bound2, bool weekly)
        {
            DateTime from = bound1 < bound2 ? bound1 : bound2, to = bound1 < bound2 ? bound2 : bound1;
            IEnumerable<Quote> days = all.Where(q => q.Date >= from && q.Date <= to).OrderBy(q => q.Date);
            if (weekly)
                days = days.GroupBy(q => q.Date.AddDays(-(((int)q.Date.DayOfWeek + 6) % 7))).Select(w => new Quote
                {
                    Date = w.First().Date, Open = w.First().Open, High = w.Max(q => q.High),
                    Low = w.Min(q => q.Low), Close = w.Last().Close, Volume = w.Sum(q => q.Volume)
                });
            return days.Reverse().ToList();
        }

        private static string Csv(List<Quote> rows)
        {
            StringBuilder csv = new StringBuilder("Date,Open,High,Low,Close,Volume\n");
            foreach (Quote q in rows)
                csv.Append(string.Format(Invariant, "{0:d-MMM-yy},{1:0.00},{2:0.00},{3:0.00},{4:0.00},{5:0}\n", q.Date, q.Open, q.High, q.Low, q.Close, q.Volume));
            return csv.ToString();
        }

        /// <summary>One page of the table; a page with no row has no table.</summary>
        private static string Html(List<Quote> rows)
        {
            List<string> lines = new List<string> { "<html>", "<body>" };
            if (rows.Count > 0)
            {
                lines.Add("<table class=\"gf-table historical_price\">");
                foreach (Quote q in rows)
                {
                    lines.Add("<tr>");
                    lines.Add("<td class=\"lm\">" + q.Date.ToString("MMM d, yyyy", Invariant));
                    foreach (double price in new[] { q.Open, q.High, q.Low, q.Close })
                        lines.Add("<td class=\"rgt\">" + price.ToString("#,##0.00", Invariant));
                    lines.Add("<td class=\"rgt rm\">" + q.Volume.ToString("#,##0", Invariant));
                }
                lines.Add("</table>");
            }
            lines.Add("</body>");
            lines.Add("</html>");
            return string.Join("\n", lines);
        }

        private string Info(string symbol)
        {
            string[] company = companies[symbol];
            double last = quotes[symbol].OrderBy(q => q.Date).Last().Close;
            return "\n// [\n{\n\"id\": \"" + company[1] + "\"\n,\"t\" : \"" + symbol.Split(':')[1] + "\"\n,\"e\" : \"" + symbol.Split(':')[0]
                + "\"\n,\"l\" : \"" + last.ToString("#,##0.00", Invariant) + "\"\n,\"l_fix\" : \"" + last.ToString("0.00", Invariant)
                + "\"\n,\"name\" : \"" + company[2] + "\"\n}\n]\n";
        }
    }
}
