// Stand-in for the Google Finance web service: runs FinanceServer until the process is stopped.
using System;
using System.Threading;

namespace GoogleFinance
{
    public static class Program
    {
        public static void Main()
        {
            using (new FinanceServer(AppContext.BaseDirectory))
            {
                Console.WriteLine("Finance stand-in listening on http://www.google.com:80/");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
