/*
 * Turns the CSV files of a quote history into arrays: each row's day-month-year date text becomes
 * a DateTime and its numeric fields become doubles. The counting overload of readcsv reads the
 * file twice, first to size the arrays and then to fill them in reverse. The named-field overload
 * builds on it and moves the five fixed columns into the caller's requested order.
 */
using System;
using System.IO;

namespace GoogleFiMag
{
#pragma warning disable 1591

    /// <summary>
    /// Some parsing utilitaries
    /// </summary>
    internal static class parser
    {
        /// <summary>
        /// Convert a GoogleDate to a British date
        /// </summary>
        /// <param name="s">Google Date</param>
        /// <returns>British Date</returns>
        public static DateTime Convertir(String s)
        {
            string jour;
            string mois = null;
            string an;
            int debut;

            // A dash at position 1 means a one-digit day, as in "5-Jan-12". The day is zero-padded
            // to "05" and the month then starts at index 2; otherwise it starts at index 3.
            if (s[1] == '-')
            {
                jour = s.Substring(0, 1);
                jour = "0" + jour;
                debut = 2;
            }
            else
            {
                jour = s.Substring(0, 2);
                debut = 3;
            }

            // An unrecognized month leaves mois null, so the text given to ParseExact lacks its
            // month digits and parsing throws a FormatException.
            switch (s.Substring(debut, 3))
            {
                case "Jan":
                    mois = "01";
                    break;
                case "Feb":
                    mois = "02";
                    break;
                case "Mar":
                    mois = "03";
                    break;
                case "Apr":
                    mois = "04";
                    break;
                case "May":
                    mois = "05";
                    break;
                case "Jun":
                    mois = "06";
                    break;
                case "Jul":
                    mois = "07";
                    break;
                case "Aug":
                    mois = "08";
                    break;
                case "Sep":
                    mois = "09";
                    break;
                case "Oct":
                    mois = "10";
                    break;
                case "Nov":
                    mois = "11";
                    break;
                case "Dec":
                    mois = "12";
                    break;
                default:
                    Console.Write("mois de la date non reconnue dans convertir");
                    break;
            }
            // Skips the three-letter month and the dash after it to reach the year; for "5-Jan-12"
            // n is 6.
            int n = debut + 4;

            // Two-digit years 00 to 49 map to 20xx and 50 to 99 to 19xx, so "12" gives 2012,
            // "26" gives 2026 and "98" gives 1998.
            if (s[n] >= '0' && s[n] <= '4')
            {
                an = "20" + s.Substring(n, 2);
            }
            else
            {
                an = "19" + s.Substring(n, 2);
            }

            // Builds yyyyMMdd digits, e.g. "20120105" for "5-Jan-12", so ParseExact needs no month
            // names.
            string texte = an + mois + jour;
            DateTime result =DateTime.ParseExact(texte, "yyyyMMdd", null);

            return result;
        }

        /// <summary>
        /// Get the datas of a csv file
        /// </summary>
        /// <param name="TabDate">Dates of the history</param>
        /// <param name="TabFi">History</param>
        /// <param name="fichiercsv">csv</param>
        /// <param name="tab_donnee">Data parameters</param>
        public static void readcsv(out DateTime[] TabDate, out double[,] TabFi, string fichiercsv, string[] tab_donnee)
        {
            // Reads all five fixed columns first; the remapping below keeps only the requested
            // ones.
            readcsv(out TabDate, out TabFi, fichiercsv, 5);

            // indices[k] holds the output column of the k-th fixed field (Open, High, Low, Close,
            // Volume), or -1 when it was not requested. For tab_donnee {"Close","Open"} it becomes
            // {1,-1,-1,0,-1}.
            int[] indices = new int[5];
            for(int i=0;i<indices.Length;i++)
            	indices[i]=-1;
            
            for(int i=0;i<tab_donnee.Length;i++)
            {
            	if (tab_donnee[i]=="Open")
            		indices[0]=i;
            	if (tab_donnee[i]=="High")
            		indices[1]=i;
            	if (tab_donnee[i]=="Low")
            		indices[2]=i;
            	if (tab_donnee[i]=="Close")
            		indices[3]=i;
            	if (tab_donnee[i]=="Volume")
            		indices[4]=i;
            }
            
            // One column per requested name, in the caller's order. A name outside the five fixed
            // fields leaves its column at zero.
            double[,] TabFiFinal = new double[TabFi.GetLength(0),tab_donnee.Length];
            
            // With indices {1,-1,-1,0,-1}, Open (source column 0) lands in output column 1 and
            // Close (source column 3) lands in column 0.
            for (int i=0;i<TabFi.GetLength(1);i++)
            {
            	if (indices[i]>=0)
            	{
			        for(int j=0;j<TabFi.GetLength(0);j++)
			        {
			        	TabFiFinal[j,indices[i]]=TabFi[j,i];
			        }
            	}
            }

            TabFi = TabFiFinal;
        }
        
        /// <summary>
        /// Get the datas of a csv file
        /// </summary>
        /// <param name="TabDate">Dates of the history</param>
        /// <param name="TabFi">History</param>
        /// <param name="fichiercsv">csv</param>
        /// <param name="nb_champ">number of datas in the csv</param>
        public static void readcsv(out DateTime[] TabDate, out double[,] TabFi, string fichiercsv , int nb_champ=5)
        {
            // Starting at -1 discounts the header, so n ends as the number of data rows. An empty
            // file leaves -1 and is rejected below, while a header-only file gives empty arrays.
            int n = -1;
            
            try
            {
                using (StreamReader lecture = new StreamReader(fichiercsv))
                {
                    string ligne;
                    while ((ligne = lecture.ReadLine()) != null)
                    {
                        n++; 
                    }
                }
            }
            catch (Exception e)
            {
                throw e ;
            }
            
            if (n<0)
            	  throw new ArgumentNullException("fichier.csv","Wrong Period");

            TabDate = new DateTime[n];
            TabFi = new double[n, nb_champ];

            try
            {
                using (StreamReader lecture = new StreamReader(fichiercsv))
                {
                    string ligne;
                    string[] champs;
                    string valeur;
                    bool premiereligne = true;

                    // Rows fill from the last slot backwards, so array order reverses file order;
                    // a file listing newest rows first gives arrays in ascending date order.
                    int cpt = n - 1;
                    while ((ligne = lecture.ReadLine()) != null)
                    {
                        champs = ligne.Split(',');
                        if (premiereligne == true)
                        {
                            premiereligne = false;
                        }
                        else
                        {

                            TabDate[cpt] = Convertir(champs[0]);

                            // Field 0 is the date, so value i comes from field i+1. Each data row
                            // therefore needs at least nb_champ + 1 fields.
                            for (int i = 0; i < nb_champ; i++)
                            {
                                // The service writes '.' decimals whatever the caller's
                                // culture, so the text is parsed with the invariant culture.
                                valeur = champs[i + 1];
                                TabFi[cpt, i] = Double.Parse(valeur, System.Globalization.CultureInfo.InvariantCulture);
                            }

                            cpt--;
                        }
                    }
                }
            }
            catch (Exception e)
            {
            	throw e;
            }
        }



    }

#pragma warning restore 1591

}
