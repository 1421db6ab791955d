using System;
using System.IO;
using System.Net;

namespace GoogleFiMag
{
#pragma warning disable 1591

    /// <summary>
    /// Class representing Google Queries
    /// </summary>
    internal static class Requete
    {
        /// <summary>
        /// Get data of an index in csv
        /// </summary>
        /// <remarks>
        /// the output is csv, with the first line containing 'Data,Open,High,Low,Close,Volume'
        /// </remarks>
        /// <param name="Reuter">index</param>
        /// <param name="debut">One of the bounds of the period</param>
        /// <param name="fin">One of the bounds of the period</param>
        /// <param name="freq">1 is 'daily', 7 is 'weekly'</param>
        /// <returns>csv file address</returns>
        public static string getCSV(string Reuter, DateTime debut, DateTime fin, int freq)
        {
            // Downloads the history as CSV into a per-symbol file under c:\GoogleFiTemp and
            // returns its path. If the direct CSV download fails, it rebuilds the same CSV by
            // paging the HTML table.
            WebClient webClient = new WebClient();
            string url = getUrl(Reuter,debut,fin,freq);
            string pathDir = @"c:\GoogleFiTemp";
            if (!Directory.Exists(pathDir))
            {
                Directory.CreateDirectory(pathDir);
            }
            string pathcsv = pathDir+@"\data.csv";
            string pathhtml = pathDir + @"\data.html";
            try
            {
            	// A DNS lookup serves as a connectivity probe, so a missing network is reported as
            	// ConnectivityException rather than as an unknown symbol.
            	System.Net.Dns.GetHostEntry("www.google.com");
            }
            catch
            {
            	throw new ConnectivityException("There does not seem to be a network/internet connection. Please contact your system administrator");
            }
            try
            {
                // An exchange prefix such as "NASDAQ:GOOG" is dropped from the name by joining the
                // parts, giving NASDAQGOOG.csv, because ':' cannot appear in a Windows file name.
                if (Reuter.Split(':').Length == 1)
                {
                    pathcsv = Reuter + ".csv";
                    pathhtml = Reuter + ".html";
                }
                else
                {
                    pathcsv = Reuter.Split(':')[0] + Reuter.Split(':')[1] + ".csv";
                    pathhtml = Reuter.Split(':')[0] + Reuter.Split(':')[1] + ".html";
                }
                

                pathcsv = pathDir + @"\" + pathcsv;
                pathhtml = pathDir + @"\" + pathhtml;

                Uri myUri = new Uri(url);
                webClient.DownloadFile(myUri, pathcsv);
            }
            catch
            {
            	try
            	{
                	// Any failure of the fallback is reported as an unknown symbol, whatever its
                	// real cause.
                	pathcsv = GetCsvFromHtml(Reuter, debut, fin, freq , pathcsv, pathhtml);
            	}
                catch
                {
                	throw new UnknownIndexException(Reuter);
                }
                
                
            }

            return pathcsv;
        }

        /// <summary>
        /// Build the web address corresponding to the desired csv
        /// </summary>
        /// <param name="Reuter">index</param>
        /// <param name="debut">One of the bounds of the period</param>
        /// <param name="fin">One of the bounds of the period</param>
        /// <param name="freq">1 is 'daily', 7 is 'weekly'</param>
        /// <returns>web address</returns>
        private static string getUrl(string Reuter, DateTime debut, DateTime fin, int freq)
        {
            // Any freq other than 1 is requested as weekly.
            string s = "weekly";
            if (freq == 1)
            {
                s = "daily";
            }

            //On construit l'URL de Google Finance correspondant à la requête
            string url="http://www.google.com/finance/historical?q="+Reuter+"&startdate="+convertDtimeStringGoogle(debut)+"&enddate="+convertDtimeStringGoogle(fin)+"&histperiod="+s+"&output=csv";
 			return url;
        }

		/// <summary>
        /// Build the web address corresponding to the html page corresponding to the desired csv
        /// </summary>
        /// <param name="Reuter">index</param>
        /// <param name="debut">One of the bounds of the period</param>
        /// <param name="fin">One of the bounds of the period</param>
        /// <param name="freq">1 is 'daily', 7 is 'weekly'</param>
        /// <returns>web address</returns>
        private static string getUrlNoCSV(string Reuter, DateTime debut, DateTime fin, int freq, int page)
        {
            // Same query as getUrl but for the HTML page; num=30 rows per page and start is the
            // row offset, so page advances by 30.
            string s = "weekly";
            if (freq == 1)
            {
                s = "daily";
            }

            //On construit l'URL de Google Finance correspondant à la requête
            string url="http://www.google.com/finance/historical?q="+Reuter+"&startdate="+convertDtimeStringGoogle(debut)+"&enddate="+convertDtimeStringGoogle(fin)+"&histperiod="+s+"&num=30&start="+page.ToString();
 			return url;
        }
        
        /// <summary>
        /// test if there is a problem when requesting the url
        /// </summary>
        /// <param name="Reuter">index</param>
        /// <param name="debut">One of the bounds of the period</param>
        /// <param name="fin">One of the bounds of the period</param>
        /// <param name="freq">1 is 'daily', 7 is 'weekly'</param>
        /// <returns>Is there a problem ? </returns>
        public static bool testUrl(string Reuter, DateTime debut, DateTime fin, int freq)
        {
        	// Returns false when the CSV URL cannot be opened; a missing network is thrown instead
        	// of returned.
        	try
            {
            	System.Net.Dns.GetHostEntry("www.google.com");
            }
            catch
            {
            	throw new ConnectivityException("There does not seem to be a network/internet connection. Please contact your system administrator");
            }
            
        	string url = getUrl(Reuter,debut,fin,freq);
        	Uri myUri = new Uri(url);
            WebClient webClient = new WebClient();
        
            try
            {
                Stream resstream = webClient.OpenRead(myUri);
                resstream.Close();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// convert DateTime to US date
        /// </summary>
        /// <param name="d">Date to convert</param>
        /// <param name="forcsvpars">Should we respect US format day-monthString-monthInt for the csv parser ?</param>
        /// <returns>American Date</returns>
        public static string convertDtimeStringGoogle(DateTime d, bool forcsvpars=false)
        {
            // Formats a date for the query string as "Mon+day+year", for example 5 March 2012
            // becomes "Mar+5+2012". With forcsvpars it gives the CSV style "5-Mar-12", the form
            // Convertir reads back.
            int i = d.Month;
            string Monthchain="Jan";
            switch (i)
            {
                case 1:
                    Monthchain = "Jan";
                    break;
                case 2:
                    Monthchain = "Feb";
                    break;
                case 3:
                    Monthchain = "Mar";
                    break;
                case 4:
                    Monthchain = "Apr";
                    break;
                case 5:
                    Monthchain = "May";
                    break;
                case 6:
                    Monthchain = "Jun";
                    break;
                case 7:
                    Monthchain = "Jul";
                    break;
                case 8:
                    Monthchain = "Aug";
                    break;
                case 9:
                    Monthchain = "Sep";
                    break;
                case 10:
                    Monthchain = "Oct";
                    break;
                case 11:
                    Monthchain = "Nov";
                    break;
                case 12:
                    Monthchain = "Dec";
                    break;
                default:
                    Console.WriteLine("Default case");
                    break;

            }
            string result=Monthchain+"+"+d.Day+"+"+d.Year;
			if (forcsvpars)
			{
				string input = d.Year+"";
				// Substring(2,2) takes the last two digits of a four-digit year, so 2012 gives
				// "12".
				result = d.Day+"-"+Monthchain + "-" + input.Substring(2,2);
			}

            return result;
        }
        
        public static string getCompanyName(string index)
        {
        	try
            {
            	System.Net.Dns.GetHostEntry("www.google.com");
            }
            catch
            {
            	throw new ConnectivityException("There does not seem to be a network/internet connection. Please contact your system administrator");
            }
        	// Returns null when the request or parsing fails; the error is only written to the
        	// console.
        	string resultat = null;
        	Uri myUri = new Uri("http://www.google.com/finance/info?infotype=infoquoteall&q=" + index);
            WebClient webClient = new WebClient();
        
            try
            {
                Stream resstream = webClient.OpenRead(myUri);
                StreamReader read = new StreamReader(resstream);
                resultat = read.ReadToEnd();
                resstream.Close();
                resultat = parseline(resultat);
            }
            catch
            {
                Console.Out.WriteLine("Erreur avec " + index);
            }
            return resultat;

        }

        /// <summary>
        /// The fixed 7 and 4 character trims assume the fixed wrapper around the service's JSON
        /// response. A string shorter than 11 characters makes Substring throw.
        /// </summary>
        public static string parseline(string str)
        {
            int n = str.Length;
            str = str.Substring(7, n - 11);
            string[] tab = str.Split(',');

            string retour = null;
            foreach (string s in tab)
            {
                string[] tab2 = s.Split(':');
                if (tab2.Length == 2)
                {
                    int le = tab2[1].Length;
                    // The key must match with its quotes and the trailing space exactly; the value
                    // trim of 2 and 4 removes the space and the surrounding quotes.
                    if (tab2[0] == "\"name\" ")
                    {
                        retour = tab2[1].Substring(2, le - 4);
                    }
                }
            }
            if (retour != null)
            {
                return retour;
            }
            // When no name field is found, the whole trimmed payload is returned instead of null.
            return str;

        }

        public static string getPriceNow(string index)
        {
        	try
            {
            	System.Net.Dns.GetHostEntry("www.google.com");
            }
            catch
            {
            	throw new ConnectivityException("There does not seem to be a network/internet connection. Please contact your system administrator");
            }
        	string resultat = null;
        	Uri myUri = new Uri("http://www.google.com/finance/info?infotype=infoquoteall&q=" + index);
            WebClient webClient = new WebClient();
        
            try
            {
                Stream resstream = webClient.OpenRead(myUri);
                StreamReader read = new StreamReader(resstream);
                resultat = read.ReadToEnd();
                resstream.Close();
                resultat = parselinePrice(resultat);
            }
            catch
            {
                Console.Out.WriteLine("Erreur avec " + index);
            }
            
            // Callers always get a string, "0" when the price could not be fetched or parsed.
            if (resultat == null)
            	return "0";
            
            return resultat;

        }
        
        public static string parselinePrice(string str)
        {
        	int n = str.Length;
            str = str.Substring(7, n - 11);
            
            string[] tab = str.Split(':');
            
            string res = "0";

            // Relies on the price being in the fifth ':'-separated piece at a fixed offset; any
            // change in the response layout makes this throw or return the wrong text.
            int le = tab[4].Length;
            res = tab[4].Substring(2, le - 13);

           
            if (res == null)
            {
                return "0";
            }
            
            return res;
        }

        private static string GetCsvFromHtml(string Reuter, DateTime debut, DateTime fin, int freq, string csvname, string htmlname)
        {
            WebClient webClient = new WebClient();
            string pathcsv = csvname;
            string pathhtml = htmlname;
           

            int n=0;
            int over = 0;
            // The header row is written first so that readcsv can skip it in the same way as a
            // downloaded CSV.
            File.WriteAllText(pathcsv, "Date,Open,High,Low,Close,Volume\n");
            // Fetches 30-row pages until htmltocsv reports the earlier bound was reached or a page
            // with no row.
            while (over ==0)
            {
                string url = getUrlNoCSV(Reuter,debut,fin,freq,n);
                Uri myUri = new Uri(url);
                Stream resstream = webClient.OpenRead(myUri);
                StreamReader read = new StreamReader(resstream);
                string result = read.ReadToEnd();
                string[] htmlpage = result.Split('\n');
                n = n+30;
                resstream.Close();
                over = htmltocsv(htmlpage, pathcsv, debut < fin ? debut : fin);

            }

            return pathcsv;

        }
		
		/// <summary>
		/// Appends one CSV line per table row and returns 1 when the page has no price row or
		/// reaches debut (its last, oldest row is not after debut), which ends the paging.
		/// </summary>
		private static int htmltocsv(string[] fichierhtml, string csv, DateTime debut)
        {
            int retour = 1;
            int index = 0;
            while (fichierhtml[index] != "<table class=\"gf-table historical_price\">")
            {
                index++;
                if (index >= fichierhtml.Length)
                    return 1;
            }
            index++;
            while (index < fichierhtml.Length && fichierhtml[index] != "</table>")
            {
            	if (fichierhtml[index] == "<tr>")
            	{
	                index++;
	                // The fixed Remove counts strip the HTML cell prefix from each line, so every
	                // row is expected to be exactly six lines: date, open, high, low, close,
	                // volume.
	                string datecell = fichierhtml[index].Remove(0, 15);
	
	
	                DateTime date;
	                string csvline;
	                string[] cellparts;
	
	                cellparts = datecell.Split(' ');
	                date = DateTime.Parse(cellparts[1].Split(',')[0] + "/" + cellparts[0] + "/" + cellparts[2]);
	
	
	                // Builds the date as "day-Mon-yy", for example "Mar 5, 2012" gives "5-Mar-12",
	                // the form Convertir parses.
	                csvline = cellparts[1].Split(',')[0] + "-" + cellparts[0] + "-" + cellparts[2][2] + cellparts[2][3] + ",";
	
	                index++;
	                string opencell = fichierhtml[index].Remove(0, 16);
	                cellparts = opencell.Split(',');
	                // Splitting on ',' and joining again removes thousands separators such as
	                // 1,234.50 to 1234.50, so the value stays in one CSV column.
	                for (int i = 0; i < cellparts.Length; i++)
	                {
	                    csvline = csvline + cellparts[i];
	                }
	                csvline = csvline + ",";
	
	                index++;
	                string highcell = fichierhtml[index].Remove(0, 16);
	                cellparts = highcell.Split(',');
	                for (int i = 0; i < cellparts.Length; i++)
	                {
	                    csvline = csvline + cellparts[i];
	                }
	                csvline = csvline + ",";
	
	                index++;
	                string lowcell = fichierhtml[index].Remove(0, 16);
	                cellparts = lowcell.Split(',');
	                for (int i = 0; i < cellparts.Length; i++)
	                {
	                    csvline = csvline + cellparts[i];
	                }
	                csvline = csvline + ",";
	
	                index++;
	                string closecell = fichierhtml[index].Remove(0, 16);
	                cellparts = closecell.Split(',');
	                for (int i = 0; i < cellparts.Length; i++)
	                {
	                    csvline = csvline + cellparts[i];
	                }
	                csvline = csvline + ",";
	
	                index++;
	                string volumecell = fichierhtml[index].Remove(0, 19);
	                cellparts = volumecell.Split(',');
	                for (int i = 0; i < cellparts.Length; i++)
	                {
	                    csvline = csvline + cellparts[i];
	                }
	
	                index++;
	                File.AppendAllText(csv, csvline + "\n");
	                // Rows come newest first, so the oldest row decides; a debut that falls on a
	                // non-trading day or has a time part is reached too.
	                retour = 0;
	                if (date <= debut)
	                {
	                    retour = 1;
	                }
            	}
            	else
            		index++;
            }

            return retour;
        }
       
    }

#pragma warning restore 1591

}
