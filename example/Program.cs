/*
 * Loads the request file named by the first argument into a GoogleFI, prints each index with its
 * company name and current price, then exports the requested fields in the request's format. The
 * parser returns the fields, format, file name and database target through out parameters. An
 * unknown index or a connectivity failure prints a message and returns 1; otherwise the program
 * returns 0.
 */
using System;
using GoogleFiMag;

namespace GoogleFiMagExample
{
    /// <summary>
    /// Execute le fichier de requete donne en argument : nom et cours de chaque indice, puis l'exportation demandee.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            string[] champs;            //champs a exporter
            string type;                //format d'exportation
            string nom;                 //nom du fichier exporte
            string[] bdd;               //serveur, base et table de destination
            try
            {
                GoogleFI gfi = parserxml.readxml(args[0], out champs, out type, out nom, out bdd);
                string[] tab_index = gfi.getTabIndex();
                for (int i = 0; i < tab_index.Length; i++)
                {
                    Console.Out.WriteLine(tab_index[i] + " : " + gfi.getCompName(tab_index[i]) + " " + gfi.getPriceNow(tab_index[i]));
                }
                if (type == "mdf")
                {
                    // ExportMDF returns the database file's path, which is printed.
                    Console.Out.WriteLine(gfi.ExportMDF(champs, nom, AppDomain.CurrentDomain.BaseDirectory));
                }
                else if (type == "csv")
                {
                    for (int i = 0; i < tab_index.Length; i++)
                    {
                        // CSV and XML exports take one index position at a time and return the
                        // written file's path, so each index gets its own file.
                        Console.Out.WriteLine(gfi.ExportCSV(i, champs));
                    }
                }
                else if (type == "xml")
                {
                    for (int i = 0; i < tab_index.Length; i++)
                    {
                        Console.Out.WriteLine(gfi.ExportXML(i, champs));
                    }
                }
                else if (type == "bdd")
                {
                    gfi.ExportDB(champs, bdd);
                }
                else
                {
                    // Any other type prints the chosen fields as a matrix through outputmat.
                    gfi.ExportDataFI(champs).outputmat();
                }
            }
            catch (UnknownIndexException e)
            {
                Console.Out.WriteLine(e.getError());
                return 1;
            }
            catch (ConnectivityException e)
            {
                Console.Out.WriteLine(e.Message);
                return 1;
            }
            return 0;
        }
    }
}
