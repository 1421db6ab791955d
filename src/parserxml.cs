/*
 * Reads a request description from an XML file rooted at RecupData and turns it into a GoogleFI
 * plus export settings. Each element group is found with an XPath query. The Index and Param lists
 * are walked twice, once to size the array and once to fill it, while single-valued elements such
 * as the dates and the frequency keep their last match. Any failure clears the out parameters and
 * rethrows, so callers get either a full result or an exception.
 */
using System;
using System.Xml.XPath;

namespace GoogleFiMag
{
    public static class parserxml
    {
        public static GoogleFI readxml(string nomfichier, out string[] tab_champ, out string typeexport, out string nameexport,out string[] exportBDD)
        {
        	 // If DateDebut or DateFin is missing, d or f keeps the current time.
        	 DateTime d = DateTime.Now;
        	 DateTime f = DateTime.Now;
             string[] tab_index;
             int num = 1;
             try
             {
                 XPathDocument doc = new XPathDocument(nomfichier);
                 XPathNavigator nav = doc.CreateNavigator();
                 
                 // RECUPERATION DES INDEX
                 
                 int moninc = 0;
                 XPathNodeIterator ite = nav.Select("/RecupData/ListeIndex/Index");
                 while (ite.MoveNext())
                     moninc++;

                 // The repeated query restarts the iteration, because the first loop only counted
                 // the matches.
                 tab_index =new string[moninc];
                 moninc = 0;
                 ite = nav.Select("/RecupData/ListeIndex/Index");
                 while (ite.MoveNext())
                 {
                     tab_index[moninc] = ite.Current.Value.Trim();
                     moninc++;
                 }
                 
                 
                 // RECUPERATION DES PARAMETRES
                 
                 int moninc2 = 0;
                 XPathNodeIterator ite2 = nav.Select("/RecupData/Champs/Param");
                 while (ite2.MoveNext())
                 {
                 	// Adj_Close entries are dropped both when counting and when filling, so the
                 	// length of tab_champ matches the kept names exactly.
                 	if (ite2.Current.Value.Trim()!="Adj_Close")
                 		moninc2++;
                 }
                 

                 tab_champ = new string[moninc2];
                 moninc2= 0;
                 ite2 = nav.Select("/RecupData/Champs/Param");
                 while (ite2.MoveNext())
                 {
                	if (ite2.Current.Value.Trim()!="Adj_Close")
                 	{
	                	tab_champ[moninc2] = ite2.Current.Value.Trim();
	                    moninc2++;
                 	}
                 }
                 
                 
                 // RECUPERATION DE LA DATE DE DEBUT
                 
                 XPathNodeIterator ite3 = nav.Select("/RecupData/DateDebut");
                 while (ite3.MoveNext())
                 {
                     // Dates must be written as yyyy-MM-dd, e.g. 2012-01-05; any other text throws
                     // a FormatException, which the catch below rethrows.
                     d = DateTime.ParseExact(ite3.Current.Value.Trim(), "yyyy-MM-dd", null);
                 }
                 
                 // RECUPERATION DE LA DATE DE FIN
                 
                 ite3 = nav.Select("/RecupData/DateFin");
                 while (ite3.MoveNext())
                 {
                     f = DateTime.ParseExact(ite3.Current.Value.Trim(), "yyyy-MM-dd", null);
                 }
                 
                 // RECUPERATION DE LA FREQUENCE
                 
                 XPathNodeIterator ite4 = nav.Select("/RecupData/Frequence");
                 while (ite4.MoveNext())
                 {
                     string frequence = ite4.Current.Value.Trim();
                     if (frequence == "weekly")
                     {
                         // Only the exact text "weekly" sets the code to 7; "Weekly", "daily" or a
                         // missing element leave it at 1.
                         num = 7;
                     }
                 }
                 
                 typeexport=null;
                 nameexport=null;
                 exportBDD=null;
                 // Counts export elements of every kind. Since at most one is allowed, the type
                 // and name always come from a single element.
                 int nb_export = 0;

                 // RECUPERATION FORMAT EXPORT EN MDF
                 
                 XPathNodeIterator ite5 = nav.Select("/RecupData/ExportParam/Mdf");
                 while (ite5.MoveNext())
                 {
                 	nb_export++;
                     typeexport = "mdf";
                     nameexport = ite5.Current.Value.Trim();
                 }
                 
                 // RECUPERATION FORMAT EXPORT EN CSV
                 
                 ite5 = nav.Select("/RecupData/ExportParam/Csv");
                 while (ite5.MoveNext())
                 {
                 	nb_export++;
                     typeexport = "csv";
                     nameexport = ite5.Current.Value.Trim();
                 }
                 
                 // RECUPERATION FORMAT EXPORT EN XML
                 
                 ite5 = nav.Select("/RecupData/ExportParam/Xml");
                 while (ite5.MoveNext())
                 {
                 	nb_export++;
                     typeexport = "xml";
                     nameexport = ite5.Current.Value.Trim();
                 }
                 
                 // RECUPERATION FORMAT EXPORT EN BDD
                 
                 ite5 = nav.Select("/RecupData/ExportParam/BDD");
                 while (ite5.MoveNext())
                 {
                 	nb_export++;
                 	typeexport = "bdd";
                 	// A BDD export yields exportBDD = {Port, NomBDD, NomTable} and leaves
                 	// nameexport null. If a child is missing, SelectSingleNode returns null and
                 	// reading Value throws.
                 	exportBDD= new string[3];
	            	exportBDD[0] = ite5.Current.SelectSingleNode("Port").Value.Trim();
	                exportBDD[1] = ite5.Current.SelectSingleNode("NomBDD").Value.Trim();
	                exportBDD[2] = ite5.Current.SelectSingleNode("NomTable").Value.Trim();
                 }
                                 
                 if (nb_export > 1)
                 		throw new Exception("Attention, choisissez au plus un seul format d'exportation");

                 // The GoogleFI gets the indexes, both dates and the frequency code; the field
                 // list and export settings go back only through the out parameters.
                 GoogleFI mgfi = new GoogleFI(tab_index, d, f, num);
                 return mgfi;
             }
             catch(Exception t)
             {
             	 tab_champ=null;
                 typeexport =null;
                 nameexport =null;
                 exportBDD = null;
                 throw t;
             }
             
        }
        
        /// <summary>
        /// Overload that discards the field list and the export settings.
        /// </summary>
        public static GoogleFI readxml(string nomfichier)
        {
             string[] a;
             string b,c;
             string[] d;
             return readxml(nomfichier,out a, out b, out c, out d);
        }

    }
}
