using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.IO;

namespace GoogleFiMag
{
    /// <summary>
    /// Classe regroupant les fonction utiles a l'exportation des données de Google Finance.
    /// </summary>
    public class GoogleFI
    {
        /// <summary>
        /// Date de debut des donnees.
        /// </summary>
        private DateTime start_date;
        /// <summary>
        /// Date de fin des donnees.
        /// </summary>
        private DateTime end_date;
        /// <summary>
        /// Fréquence des données.
        /// </summary>
        private int freq;
        /// <summary>
        /// Liste des indices désirés.
        /// </summary>
        private string[] tab_index;
 
        /// <summary>
        /// Constructeur de la classe GoogleFI.
        /// </summary>
        public GoogleFI()
        {

        }

        /// <summary>
        /// Constructeur de la classe GoogleFI.
        /// </summary>
        /// <param name="index">Indice a récupérer</param>
        /// <param name="datedebut">Date de début de l'extrait</param>
        /// <param name="datefin">Date de fin de l'extrait</param>
        /// <param name="frequence">Fréquence de recuperation des données</param>
        public GoogleFI(string index, DateTime datedebut, DateTime datefin, int frequence)
        {
            // A single ticker is wrapped in a one-element array so every export method can loop
            // over tab_index the same way.
            tab_index = new string[1];
            tab_index[0] = index;
            start_date = datedebut;
            end_date = datefin;
            // Only daily (1) or weekly (7) frequency is accepted; the check runs after the other
            // fields are set, so those are already assigned when it throws.
            if (frequence != 1 && frequence != 7) throw new Exception("Frequency must be equals to 1 or 7");
            freq = frequence;
        }

        /// <summary>
        /// Constructeur de la classe GoogleFI.
        /// </summary>
        /// <param name="tab_ind">Liste des indices à récupérer.</param>
        /// <param name="datedebut">Date de début de l'extrait.</param>
        /// <param name="datefin">Date de fin de l'extrait.</param>
        /// <param name="frequence">Fréquence de recuperation des données.</param>
        public GoogleFI(string[] tab_ind, DateTime datedebut, DateTime datefin, int frequence)
        {
            tab_index = tab_ind;
            start_date = datedebut;
            end_date = datefin;
            if (frequence != 1 && frequence != 7) throw new Exception("Frequency must be equals to 1 or 7");
            freq = frequence;
        }

        /// <summary>
        /// Constructeur de la classe GoogleFI.
        /// </summary>
        /// <param name="xmlfilename">Fichier XML contenant la requete.</param>
        public GoogleFI(string xmlfilename)
        {
            // Builds a temporary instance from the XML request and copies its fields, which skips
            // the frequency check done by the other constructors.
            GoogleFI gfi = parserxml.readxml(xmlfilename);
            this.tab_index = gfi.tab_index;
            this.start_date = gfi.start_date;
            this.end_date = gfi.end_date;
            this.freq = gfi.freq;
        }

        public string[] getTabIndex()
        {
            return this.tab_index;
        }

        public DateTime getstart()
        {
            return this.start_date;
        }

        public DateTime getend()
        {
            return this.end_date;
        }

        public int getfreq()
        {
            return this.freq;
        }

        /// <summary>
        /// Resets the whole request at once; the frequency rule matches the constructors and is
        /// checked last, after the other fields are assigned.
        /// </summary>
        public void set_GoogleFI(string[] tab, DateTime datedebut, DateTime datefin, int frequence)
        {
            tab_index = tab;
            start_date = datedebut;
            end_date = datefin;
            if (frequence != 1 && frequence != 7) throw new Exception("Frequency must be equals to 1 or 7");
            freq = frequence;
        }

        /// <summary>
        /// Retourne les donnees obtenues par l'objet GoogleFI.
        /// </summary>
        /// <returns>Objet dataFI contenant les donnees voulues.</returns>
        public DataFI ExportDataFI()
        {
            DateTime[] dates;               //liste des dates
            // The first ticker is fetched on its own because its dates size the DataFI object; the
            // other tickers are added to that layout later.
            string path = Requete.getCSV(tab_index[0], start_date, end_date, freq);     //chemin du fichier csv
            double[,] tab_d;            //double[data,donnee]
            // Reads five value columns per row into tab_d; dates comes back in the same row order.
            parser.readcsv(out dates, out tab_d, path, 5); //on recupere les donnees et les dates present dans les fichiers
            DataFI data = new DataFI(tab_index, dates);     // creation de l'objet contenant les données
            // The downloaded file and temporary folder are removed before the data is stored, so
            // each ticker downloads into a fresh temporary folder.
            File.Delete(path);          //Destruction du fichier csv
            delTempFile();              //Destruction du repertoire temporaire
            data.putDataIn(0, tab_d);       //ajout des données dans l'objet dataFI
            if (tab_index.Length > 1)
            {
                for (int i = 1; i < tab_index.Length; i++)
                {
                    path = Requete.getCSV(tab_index[i], start_date, end_date, freq);     //chemin du fichier csv
                    // Only the first ticker's dates are kept: each row of a later ticker goes to
                    // its own date in that list, and a date that this ticker lacks stays at zero.
                    parser.readcsv(out dates, out tab_d, path, 5); //on recupere les donnees et les dates present dans les fichiers
                    File.Delete(path);          //Destruction du fichier csv
                    delTempFile();              //Destruction du repertoire temporaire
                    data.putDataIn(i, alignDates(data, dates, tab_d));       //ajout des données dans l'objet dataFI
                }
            }
            return data;                        //retourne l'objet contenant les données
        }

        /// <summary>
        /// Retourne les donnees contenues dans le tableau donne en parametre.
        /// </summary>
        /// <param name="tab_donnee">Liste des donnees a exporter.</param>
        /// <returns>Un objet DataFI contenant les donnees demandees.</returns>
        public DataFI ExportDataFI(string[] tab_donnee)
        {
            DateTime[] dates;               //liste des dates
            string path = Requete.getCSV(tab_index[0], start_date, end_date, freq);     //chemin du fichier csv
            double[,] tab_d;            //double[data,donnee]
            // Same flow as the overload above, but only the named fields are read, so the second
            // dimension of tab_d follows the order of tab_donnee.
            parser.readcsv(out dates, out tab_d, path, tab_donnee);                 //on recupere les donnees et les dates present dans les fichiers
            DataFI data = new DataFI(tab_index, dates, tab_donnee);     // creation de l'objet contenant les données
            File.Delete(path);          //Destruction du fichier csv
            delTempFile();              //Destruction du repertoire temporaire
            data.putDataIn(0, tab_d);       //ajout des données dans l'objet dataFI
            if (tab_index.Length > 1)
            {
                for (int i = 1; i < tab_index.Length; i++)
                {
                    path = Requete.getCSV(tab_index[i], start_date, end_date, freq);     //chemin du fichier csv
                    parser.readcsv(out dates, out tab_d, path, tab_donnee); //on recupere les donnees et les dates present dans les fichiers
                    File.Delete(path);          //Destruction du fichier csv
                    delTempFile();              //Destruction du repertoire temporaire
                    data.putDataIn(i, alignDates(data, dates, tab_d));       //ajout des données dans l'objet dataFI
                }
            }
            return data;                        //retourne l'objet contenant les données
        }

        /// <summary>
        /// Place chaque ligne de tab_d a la position de sa date dans les dates de data.
        /// </summary>
        private static double[,] alignDates(DataFI data, DateTime[] dates, double[,] tab_d)
        {
            double[,] tab_a = new double[data.getdates().Length, tab_d.GetLength(1)];
            for (int j = 0; j < dates.Length; j++)
            {
                int position = data.Hashdate(dates[j]);
                for (int k = 0; k < tab_d.GetLength(1) && position >= 0; k++)
                {
                    tab_a[position, k] = tab_d[j, k];
                }
            }
            return tab_a;
        }

        /// <summary>
        /// Permet d'exporter toutes les donnees associees a un indice donne en parametre et
        /// retourne un tableau a double entree comprenant les donnees voulues.
        /// </summary>
        /// <param name="index">Indice a exporter sous forme d'int</param>
        /// <returns>Tableau a double entree contenant les donnees exportees.</returns>
        public double[,] ExportDouble(int index)
        {
            // Every ExportDouble and ExportDoubleOneData overload downloads all tickers again,
            // even when only one ticker or one field is returned.
            DataFI data = ExportDataFI();
            return data.getMatOneIndex(index);
        }

        /// <summary>
        /// Permet d'exporter toutes les donnees associees a un indice donne en parametre et
        /// retourne un tableau a double entree comprenant les donnees voulues.
        /// </summary>
        /// <param name="index">Indice a exporter sous forme de string</param>
        /// <returns>Tableau a double entree contenant les donnees exportees.</returns>
        public double[,] ExportDouble(string index)
        {
            DataFI data = ExportDataFI();
            return data.getMatOneIndex(index);
        }

        /// <summary>
        /// Permet d'exporter les donnees associees a un indice et a une liste de donnees donnes en parametre et
        /// retourne un tableau a double entree comprenant les donnees voulues.
        /// </summary>
        /// <param name="index">Indice a exporter sous forme de string.</param>
        /// <param name="Arg1">Nom d'une donnee.</param>
        /// <param name="Arg2">Nom d'une donnee.</param>
        /// <param name="Arg3">Nom d'une donnee.</param>
        /// <param name="Arg4">Nom d'une donnee.</param>
        /// <returns>Tableau a double entree contenant les donnees exportees.</returns>
        public double[,] ExportDouble(string index, string Arg1, string Arg2 = "VIDE", string Arg3 = "VIDE", string Arg4 = "VIDE")
        {

            // "VIDE" marks an unused field-name slot, so up to four named fields can be asked for.
            DataFI data = ExportDataFI();
            return data.getSpecificData(index, Arg1, Arg2, Arg3, Arg4);
        }

        /// <summary>
        /// Permet d'exporter les donnees associees a un indice et a une liste de donnees donnes en parametre et
        /// retourne un tableau a double entree comprenant les donnees voulues.
        /// </summary>
        /// <param name="index">Indice a exporter sous forme d'int.</param>
        /// <param name="Arg1">Nom d'une donnee.</param>
        /// <param name="Arg2">Nom d'une donnee.</param>
        /// <param name="Arg3">Nom d'une donnee.</param>
        /// <param name="Arg4">Nom d'une donnee.</param>
        /// <returns>Tableau a double entree contenant les donnees exportees.</returns>
        public double[,] ExportDouble(int index, string Arg1, string Arg2 = "VIDE", string Arg3 = "VIDE", string Arg4 = "VIDE")
        {
            DataFI data = ExportDataFI();
            return data.getSpecificData(index, Arg1, Arg2, Arg3, Arg4);

        }

        /// <summary>
        /// Permet d'exporter les donnees associees a un indice et a une liste de donnees donnes en parametre et
        /// retourne un tableau a double entree comprenant les donnees voulues.
        /// </summary>
        /// <param name="index">Indice a exporter sous forme d'int.</param>
        /// <param name="Arg1">Numero de la donnee a recuperer.</param>
        /// <param name="Arg2">Numero de la donnee a recuperer.</param>
        /// <param name="Arg3">Numero de la donnee a recuperer.</param>
        /// <param name="Arg4">Numero de la donnee a recuperer.</param>
        /// <returns>Tableau a double entree contenant les donnees exportees.</returns>
        public double[,] ExportDouble(int index, int Arg1, int Arg2 = -1, int Arg3 = -1, int Arg4 = -1)
        {
            // -1 marks an unused field-number slot.
            DataFI data = ExportDataFI();
            return data.getSpecificData(index, Arg1, Arg2, Arg3, Arg4);
        }

        /// <summary>
        /// Permet d'exporter toutes les donnees (tout indice confondus) associees a une donnee 
        /// donnee en parametre et retourne un tableau a double entree comprenant les donnees voulues.
        /// </summary>
        /// <param name="dataname">Numero de la donnee a exporter.</param>
        /// <returns>Tableau a double entree contenant les donnees exportees.</returns>
        public double[,] ExportDoubleOneData(int dataname)
        {
            DataFI data = ExportDataFI();
            return data.getMatOneData(dataname);
        }

        /// <summary>
        /// Permet d'exporter toutes les donnees (tout indice confondus) associees a une donnee 
        /// donnee en parametre et retourne un tableau a double entree comprenant les donnees voulues.
        /// </summary>
        /// <param name="dataname">Nom de la donnee a exporter.</param>
        /// <returns>Tableau a double entree contenant les donnees exportees.</returns>
        public double[,] ExportDoubleOneData(string dataname)
        {
            DataFI data = ExportDataFI();
            return data.getMatOneData(dataname);
        }

        /// <summary>
        /// Exporte les donnees necessaire a un indice et les exporte dans un fichier xml.
        /// Retourne le nom du fichier xml.
        /// </summary>
        /// <param name="index">Indice a exporter.</param>
        /// <returns>Nom du fichier xml.</returns>
        public string ExportXML(int index)
        {
            return ExportXML(tab_index[index]);
        }

        /// <summary>
        /// Exporte les donnees necessaire a un indice et les exporte dans un fichier xml.
        /// Retourne le nom du fichier xml.
        /// </summary>
        /// <param name="index">Indice a exporter.</param>
        /// <returns>Nom du fichier xml.</returns>
        public string ExportXML(string index)
        {
            string finalPath;                 //chemin du fichier csv telecharge
            finalPath = Requete.getCSV(index, start_date, end_date, freq);     //chemin du fichier csv
            // The output name is the two parts of a "market:symbol" ticker joined, e.g.
            // "NASDAQ:GOOG" gives "NASDAQGOOG.xml"; a ticker with no colon throws
            // IndexOutOfRangeException.
            string dest = index.Split(':')[0] + index.Split(':')[1] + ".xml";
            parseCsvToXml converter = new parseCsvToXml();
            converter.convert(finalPath, dest);
            File.Delete(finalPath);          //Destruction du fichier csv
            delTempFile();              //Destruction du repertoire temporaire
            return dest;

        }

        /// <summary>
        /// Exporte les donnees necessaire a un indice contenu dans une liste passé en parametre
        /// et les exporte dans un fichier xml. Retourne le nom du fichier xml.
        /// </summary>
        /// <param name="index">Indice a exporter.</param>
        /// <param name="tab_donnee">Donnees a exporter.</param>
        /// <returns>Nom du fichier xml.</returns>
        public string ExportXML(int index, string[] tab_donnee)
        {
            return ExportXML(tab_index[index], tab_donnee);
        }

        /// <summary>
        /// Exporte les donnees necessaire a un indice contenu dans une liste passé en parametre
        /// et les exporte dans un fichier xml. Retourne le nom du fichier xml.
        /// </summary>
        /// <param name="index">Indice a exporter.</param>
        /// <param name="tab_donnee">Donnees a exporter.</param>
        /// <returns>Nom du fichier xml.</returns>
        public string ExportXML(string index, string[] tab_donnee)
        {
         
            // Goes through a CSV of just the chosen fields, then deletes that CSV once it has been
            // converted.
            string destcsv = ExportCSV(index, tab_donnee);
            string dest = index.Split(':')[0] + index.Split(':')[1] + ".xml";
            parseCsvToXml converter = new parseCsvToXml();
            converter.convert(destcsv,dest);
            File.Delete(destcsv);          //Destruction du fichier csv
            delTempFile();              //Destruction du repertoire temporaire
            return dest;
        }

        /// <summary>
        /// Exporte les donnees necessaire à un indice et les exporte dans un fichier CSV.
        /// Retourne le nom du fichier CSV obtenu.
        /// </summary>
        /// <param name="index">Indice a exporter.</param>
        public string ExportCSV(int index)
        {
            return ExportCSV(tab_index[index]);
        }

        /// <summary>
        /// Returns the raw downloaded file path; the caller must delete it, since it is not removed
        /// here.
        /// </summary>
        public string ExportCSV(string index)
        {
            return Requete.getCSV(index, start_date, end_date, freq);     //chemin du fichier csv             
        }

        public string ExportCSV(string index, string[] tab_donnee)
        {
            string finalPath;
            DataFI datafi = ExportDataFI(tab_donnee);
            DateTime[] dates = datafi.getdates();
            // One header line plus one line per date, e.g. 20 dates give 21 lines.
            string[] export = new string[dates.Length + 1];
            export[0] = "Date";
            for (int i = 0; i < tab_donnee.Length; i++)
            {
                export[0] += "," + tab_donnee[i];
            }
            //on remplit le tableau des dates
            for (int i = 1; i < export.Length; i++)
            {
                // The rows use the first ticker's date list for every ticker, as stored by
                // ExportDataFI.
                export[i] = Requete.convertDtimeStringGoogle(dates[i - 1],true);
                for (int j = 0; j < tab_donnee.Length; j++)
                {
                    // Decimal commas from the current culture become dots so they are not read as
                    // CSV separators, e.g. "12,5" becomes "12.5".
                    string valeur=datafi.getVal(datafi.Hashindex(index), (i - 1), j).ToString();
                    export[i] += "," + valeur.Replace(",", ".");
                }
            }
            // The "2" suffix sets this filtered file apart from the raw download and shares the
            // colon-split rule used for XML names.
            finalPath = index.Split(':')[0] +  index.Split(':')[1] +"2.csv";
            File.WriteAllLines(finalPath, export);
            return finalPath;
        }

        public string ExportCSV(int index, string[] tab_donnee)
        {
            return ExportCSV(tab_index[index], tab_donnee);
        }

             
  

        /// <summary>
        /// Retourne le fichier mdf généré avec les indices voulus, les champs voulus au lieux de l'emplacement original.
        /// </summary>
        /// <param name="tab_donnee">Champs a exporter.</param>
        /// <param name="cur_dir">Repertoire de travail.</param>
        public string ExportMDF(string[] tab_donnee, string cur_dir)
        {
            byte[] my_file;
            my_file = GoogleFiMag.Properties.Resources.export;
            // Files left by an earlier run are cleared first so the copy of the bundled database
            // does not clash with them.
            File.Delete(cur_dir + "\\export.mdf");
            File.Delete(cur_dir + "\\DataBase.mdf");
            File.Delete(cur_dir + "\\DataBase_log.ldf");
            File.Delete(cur_dir + "\\export_log.ldf");
            // The bundled empty database from the resources becomes export.mdf, which the data
            // context opens through |DataDirectory|, pointed at cur_dir.
            File.WriteAllBytes(cur_dir + "\\export.mdf", my_file);          //cree le fichier mdf a partir de l'octet contenu dans le fichier "export.mdf"
            AppDomain.CurrentDomain.SetData("DataDirectory", cur_dir);
            linkDataContext dtc = new linkDataContext();
            DataFI datafi = ExportDataFI(tab_donnee);
            DateTime[] dates = datafi.getdates();
            for (int i = 0; i < tab_index.Length; i++)
            {
                for (int j = 0; j < datafi.getsizetab(1); j++)
                {
                    // One row per ticker and date; fields not in tab_donnee stay null.
                    historique hist = new historique();
                    hist.Indice = tab_index[i];
                    hist.Date = dates[j];
                    for (int k = 0; k < tab_donnee.Length; k++)
                    {
                        if (tab_donnee[k] == "Open")
                        {
                            hist.PriceOpen = datafi.getVal(i, j, datafi.Hashdonnee("Open"));
                        }
                        else if (tab_donnee[k] == "High")
                        {
                            hist.High = datafi.getVal(i, j, datafi.Hashdonnee("High"));
                        }
                        else if (tab_donnee[k] == "Low")
                        {
                            hist.Low = datafi.getVal(i, j, datafi.Hashdonnee("Low"));
                        }
                        else if (tab_donnee[k] == "Close")
                        {
                            hist.PriceClose = datafi.getVal(i, j, datafi.Hashdonnee("Close"));
                        }
                        else if (tab_donnee[k] == "Volume")
                        {
                            hist.Volume = datafi.getVal(i, j, datafi.Hashdonnee("Volume"));
                        }
                    }
                    dtc.historique.InsertOnSubmit(hist);
                }
            }
            // All rows go in one SubmitChanges; a duplicate ticker and date breaks the composite
            // key and the submit fails.
            dtc.SubmitChanges();
            //Detacher la base de données
            SqlConnection sqlConn = new SqlConnection(dtc.Connection.ConnectionString);
            sqlConn.Open();
            SqlCommand deconncmd;
            SqlDataReader dr;
            string db = sqlConn.Database;
            deconncmd = sqlConn.CreateCommand();
            // The context's database cannot be detached while in use, so the session switches to
            // master first.
            deconncmd.CommandText = "USE MASTER";
            dr = deconncmd.ExecuteReader(); dr.Close();
            deconncmd.CommandText = "EXEC sp_detach_db @dbname";
            deconncmd.Parameters.AddWithValue("@dbname", db);
            dr = deconncmd.ExecuteReader(); dr.Close();
            sqlConn.Close();

            // The detached file is copied as DataBase.mdf and the working files are removed, so
            // only the returned path is left.
            File.Copy(cur_dir + "\\export.mdf", cur_dir + "\\DataBase.mdf", true);
            File.Delete(cur_dir + "\\export_log.ldf");
            File.Delete(cur_dir + "\\export.mdf");
            return (cur_dir + "\\DataBase.mdf");
        }

        public string ExportMDF(string cur_dir)
        {
            // Default field set: all five quote values, in file order.
            string[] res = { "Open", "High", "Low", "Close", "Volume" };
            return ExportMDF(res,cur_dir);
        }

        public string ExportMDF(string[] tab_donnee,string dir_file,string cur_dir)
        {
            string resultat = ExportMDF(tab_donnee, cur_dir);
            // The result is moved to dir_file, overwriting any file already there.
            File.Copy(resultat, dir_file, true);     //on copie le fichier exporté a l'endroit voulu.
            File.Delete(resultat);
            delTempFile();
            return dir_file;
        }

        /// <summary>
        /// Exporte la base de donnée a l'endroit voulu et avec les champs voulus.
        /// </summary>
        /// <param name="tab_champ">Champs a exporter.</param>
        /// <param name="exportBDD">Serveur, base et table de destination.</param>
        public void ExportDB(string[] tab_champ, string[] exportBDD)
        {
            SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();
            // exportBDD holds server, database and table in that order; null parts become empty
            // strings.
            csb.DataSource = exportBDD[0] ?? "";
            csb.InitialCatalog = exportBDD[1] ?? "";
            // Uses Windows authentication with no pooling and a 5 second connect timeout, so a
            // server that cannot be reached fails fast.
            csb.IntegratedSecurity = true;
            csb.Pooling = false;
            csb.ConnectTimeout = 5;
            SqlConnection MyConnection = new SqlConnection(csb.ConnectionString);
            try
            {
                MyConnection.Open();
                // The table name is bracket-quoted because it is put into the SQL text and cannot
                // be passed as a parameter.
                string table = QuoteTable(exportBDD[2]);
                // The target table is always dropped and rebuilt, so any earlier contents are
                // lost.
                string supprim="DROP TABLE "+table;                
                try
                {
                    // définit la requête
                    SqlCommand cSQL = new SqlCommand(supprim, MyConnection);
                    // exécute la requête
                    cSQL.ExecuteNonQuery();
                }
                catch
                {
                    //Si elle n'existe pas ne pas la supprimer
                }
                string create;
                // The table columns follow the order of tab_champ, and names not in the five known
                // fields are skipped.
                create = "CREATE TABLE "+table+"( Indice VARCHAR(50) NOT NULL, Date Datetime NOT NULL";
                // creer la table avec l'attribut nom(de type varchar(50) )
                string insert_0;
                string insert_1;
                // Column and parameter lists are built in the same loop so they stay in step.
                insert_0 = "INSERT INTO " + table + " ( [Indice],[Date]";
                insert_1 = " VALUES (@indice, @date";
                for (int i = 0; i < tab_champ.Length; i++)
                {
                    if (tab_champ[i] == "Open")
                    {
                        create += ", PriceOpen FLOAT";
                        insert_0 += ",[PriceOpen]"; 
                        insert_1 += ", @open";
                    }
                    else if (tab_champ[i] == "High")
                    {
                        create += ", High FLOAT";
                        insert_0 += ",[High]";
                        insert_1 += ", @high";   
                    }
                    else if (tab_champ[i] == "Low")
                    {
                        create += ", Low FLOAT";
                        insert_0 += ",[Low]";
                        insert_1 += ", @low";   
                    }
                    else if (tab_champ[i] == "Close")
                    {
                        create += ", PriceClose FLOAT";
                        insert_0 += ",[PriceClose]";
                        insert_1 += ", @close";   
                    }
                    else if (tab_champ[i] == "Volume")
                    {
                        create += ", Volume FLOAT";
                        insert_0 += ",[Volume]";
                        insert_1 += ", @volume";   
                    }
                }
                create += ")";
                insert_0 += ")";
                insert_1 += ")";
                string insert_2 = insert_0 + insert_1;
                SqlCommand CommandSQLInsert = new SqlCommand(create, MyConnection);
                //J'execute la creation de la table
                CommandSQLInsert.ExecuteNonQuery();
                DataFI data = ExportDataFI(tab_champ);
                DateTime[] dates = data.getdates();
                // Filling from the new empty table gives the DataSet the right schema for NewRow.
                string selectSql = "SELECT * FROM " + table;
                SqlDataAdapter adapter = new SqlDataAdapter(selectSql, MyConnection);
                DataSet ds = new DataSet(exportBDD[2]);
                DataRow dr; 
                adapter.Fill(ds,exportBDD[2]);
                for(int i=0;i<tab_index.Length;i++)
                {
                    for (int j = 0; j < data.getsizetab(1); j++)
                    {
                        // Création du sqlAdapter pour créer la requete d'insertion
                        adapter.InsertCommand = new SqlCommand(insert_2, MyConnection);
                        adapter.InsertCommand.Parameters.Add(new SqlParameter("@indice", SqlDbType.NVarChar, 50, "Indice"));
                        adapter.InsertCommand.Parameters.Add(new SqlParameter("@date", SqlDbType.DateTime, 1, "Date"));
                        dr = ds.Tables[exportBDD[2]].NewRow();
                        dr["Indice"] = tab_index[i];
                        dr["Date"] = dates[j];
                        for (int k = 0; k < tab_champ.Length; k++)
                        {
                            if (tab_champ[k] == "Open")
                            {
                                // Creations des parametres de la requete et precision de lendroit ou les trouver dans le datarow
                                adapter.InsertCommand.Parameters.Add(new SqlParameter("@open", SqlDbType.Float, 10, "PriceOpen"));
                                // Value k is the position of the field in tab_champ, matching the
                                // layout built by ExportDataFI(tab_champ).
                                dr["PriceOpen"] = data.getVal(i, j, k);

                            }
                            else if (tab_champ[k] == "High")
                            {
                                adapter.InsertCommand.Parameters.Add(new SqlParameter("@high", SqlDbType.Float, 10, "High"));
                                dr["High"] = data.getVal(i, j, k);
                            }
                            else if (tab_champ[k] == "Low")
                            {
                                adapter.InsertCommand.Parameters.Add(new SqlParameter("@low", SqlDbType.Float, 10, "Low"));
                                dr["Low"] = data.getVal(i, j, k);
                            }
                            else if (tab_champ[k] == "Close")
                            {
                                adapter.InsertCommand.Parameters.Add(new SqlParameter("@close", SqlDbType.Float, 10, "PriceClose"));
                                dr["PriceClose"] = data.getVal(i, j, k);
                            }
                            else if (tab_champ[k] == "Volume")
                            {
                                adapter.InsertCommand.Parameters.Add(new SqlParameter("@volume", SqlDbType.Float, 10, "Volume"));
                                dr["Volume"] = data.getVal(i, j, k);
                                
                            }
                        }
                        ds.Tables[exportBDD[2]].Rows.Add(dr);
                    }
                }
                // Sends every added row with the insert command, one statement per row.
                adapter.Update(ds,exportBDD[2]);
                ds.Clear();
                MyConnection.Close();
            }
            catch (Exception erreur)
            {
                // s'il y a eu une erreur, on la relance
                MyConnection.Close();
                throw erreur;                        
            }
        }
        public void ExportDB(string[] exportBDD)
        {
            string[] res = { "Open", "High", "Low", "Close", "Volume" };
            ExportDB(res, exportBDD);
        }

        /// <summary>
        /// Protege le nom de table (eventuellement prefixe du schema) pour la requete SQL.
        /// </summary>
        private static string QuoteTable(string name)
        {
            // Null or empty names are returned unchanged.
            if (string.IsNullOrEmpty(name)) return name;
            string[] parts = name.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i].Trim();
                // A part already in brackets is unwrapped so it is not quoted twice, e.g. "[x]"
                // stays "[x]".
                if (part.Length >= 2 && part.StartsWith("[") && part.EndsWith("]")) part = part.Substring(1, part.Length - 2);
                // Closing brackets are doubled inside the name, e.g. dbo.my]t becomes
                // [dbo].[my]]t].
                parts[i] = "[" + part.Replace("]", "]]") + "]";
            }
            return string.Join(".", parts);
        }

        public bool testIndex(int index)
        {
            return Requete.testUrl(tab_index[index], start_date, end_date, freq);
        }
        public string getCompName(string str)
        {
            return Requete.getCompanyName(str);
        }

        public double getPriceNow(string str)
        {
            string contenu = Requete.getPriceNow(str);
            string sortie = "";
            // Commas are stripped, so a thousands separator goes away, e.g. "1,234.5" becomes
            // "1234.5".
            for (int i = 0; i < contenu.Split(',').Length; i++)
            {
                sortie += contenu.Split(',')[i];
            }
            if (sortie != "")
            {
                // The service writes '.' decimals, so the text is converted with the invariant
                // culture whatever the caller's; an empty answer returns 0.
                return System.Convert.ToDouble(sortie, System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                return 0;
            }
        }

        public void delTempFile()
        {
            // Fixed temporary folder on drive C, deleted with everything inside it.
            string path = "c:\\GoogleFiTemp";
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

    }
}
