using System;

namespace GoogleFiMag
{
    /// <summary>
    /// This class is dedicated to get historical data for a GoogleFI object.
    /// </summary>
    public class DataFI
    {
        private string[] tab_index;//list of indexes
        private DateTime[] tab_dates;//list of dates
        private string[] tab_donnee;//list of datas available for one index and one day
        /// <summary>
        /// The three dimensions match tab_index, tab_dates and tab_donnee positions, so any lookup
        /// must use the matching position from each list.
        /// </summary>
        private double[ , ,  ] mat_valeurs;//table of values [Indexes][Dates][Data]

        public DataFI()
        {
            
        }

        /// <param name="tab_ind">list of indexes</param>
        /// <param name="tab_d">list of dates</param>
        public DataFI(string[] tab_ind, DateTime[] tab_d)
        {
            tab_index = tab_ind;
            tab_donnee = new string[5];
            tab_donnee[0] ="Open";
            tab_donnee[1] ="High";
            tab_donnee[2] ="Low";
            tab_donnee[3] ="Close";
            tab_donnee[4] ="Volume";
            tab_dates = tab_d;

            // The default constructor uses the five fixed fields; the parameterless one leaves
            // every array null, so any access then throws.
            mat_valeurs = new double[tab_index.Length, tab_dates.Length, 5];
        }

        /// <param name="tab_ind">list des indexes</param>
        /// <param name="tab_d">list des dates</param>
        /// <param name="tab_donnee_in">les données que l'on veut stocker</param>
        public DataFI(string[] tab_ind, DateTime[] tab_d, string[] tab_donnee_in)
        {
            tab_index = tab_ind;
            // The field names are copied so that later changes to the caller's array do not alter
            // the column order.
            tab_donnee = new string[tab_donnee_in.Length];
            for (int i = 0; i < tab_donnee_in.Length; i++)
            {
                tab_donnee[i] = tab_donnee_in[i];
            }
            tab_dates = tab_d;

            mat_valeurs = new double[tab_index.Length, tab_dates.Length, tab_donnee_in.Length];

        }
        
        /// <summary>
        /// get the list of indexes
        /// </summary>
        public string[] getTabIndex()
        {
            return tab_index;
        }

        /// <summary>
        /// output the matrice of data corresponding to one index on index
        /// </summary>
        /// <param name="indiceIndex">the hash of the index</param>
        /// <param name="tabval">the retrieved matrice</param>
        public void putDataIn(int indiceIndex, double[,] tabval)
        {
            // Only the overlapping part is copied; dates past the end of tabval keep their earlier
            // values, which are zero on a fresh object.
            for (int j = 0; j < tab_dates.Length; j++)
            {
                for (int i = 0; i < tab_donnee.Length; i++)
                {
                    //tabval may be cropped because we don't count holidays in last query
                    if (tabval.GetLength(0) > j && tabval.GetLength(1) > i)
                    {
                        mat_valeurs[indiceIndex, j, i] = tabval[j, i];
                    }
                }
            }
        }
        
        /// <summary>
        /// Gives the hash of an index
        /// </summary>
        /// <param name="reuter">an index</param>
        /// <returns>the hash of the index</returns>
        public int Hashindex(string reuter)
        {
            // A linear search by position that returns -1 when the value is not found; using -1 as
            // an array position throws.
            for (int i = 0; i < tab_index.Length; i++)
            {
                if (tab_index[i] == reuter)
                    return i;
            }
            return -1;
        }
        
        /// <summary>
        /// Gives the hash of a date
        /// </summary>
        /// <param name="d">a date</param>
        /// <returns>the hash of the date</returns>
        public int Hashdate(DateTime d)
        {
            for (int i = 0; i < tab_dates.Length; i++)
            {
                if (tab_dates[i] == d)
                    return i;
            }
            return -1;
        }
        
        /// <summary>
        /// Gives the hash of an data available
        /// </summary>
        /// <param name="donnee">one of the datas open, high, low, close or volume</param>
        /// <returns>the hash of the data</returns>
        public int Hashdonnee(string donnee)
        {
            for (int i = 0; i < tab_donnee.Length; i++)
            {
                if (tab_donnee[i] == donnee)
                    return i;
            }
            return -1;
        }
        
        
        /// <summary>
        /// reverses a hash
        /// </summary>
        /// <param name="i">a hash of a data</param>
        /// <returns>the data</returns>
        public string ReverseHashdonnee(int i)
        {
            if (i < tab_donnee.Length && i >= 0)
            {
                return tab_donnee[i];
            }
            // "VIDE" is the sentinel that getSpecificData treats as no field given.
            return "VIDE";
        }

        /// <summary>
        /// Get one specific value
        /// </summary>
        /// <remarks>
        /// If you want to avoid hashes, use a string index of the wanted index, a data in [open, close, high, low, volume] and a DateTime.
        /// </remarks>
        public double getVal(string s, DateTime d, string donnee)
        {
            // An unknown symbol, date or field gives -1 and an IndexOutOfRangeException.
            return mat_valeurs[Hashindex(s), Hashdate(d), Hashdonnee(donnee)];
        }

        /// <summary>
        /// Get one specific value
        /// </summary>
        /// <param name="index">the hash of an index (or the index itself)</param>
        /// <param name="date">the hash of a date</param>
        /// <param name="donnee">the hash of a data in [open, close, high, low, volume]</param>
        /// <returns>the desired value</returns>
        public double getVal(int index, int date, int donnee)
        {
            return mat_valeurs[index, date, donnee];
        }

        /// <summary>
        /// Get all data available for one index
        /// </summary>
        /// <param name="index">the hash of an index (or the index itself)</param>
        /// <returns>a matrice of all data for all dates</returns>
        public double[,] getMatOneIndex(int index)
        {
            double[,] mat = new double[tab_dates.Length, tab_donnee.Length];
            for (int j = 0; j < tab_dates.Length; j++)
            {
                for (int k = 0; k < tab_donnee.Length; k++)
                {
                    mat[j, k] = mat_valeurs[index, j, k];
                }
            }
            return mat;
        }

        /// <summary>
        /// Get all data available for one index
        /// </summary>
        /// <param name="index">any index requested</param>
        /// <returns>a matrice of all data for all dates</returns>
        public double[,] getMatOneIndex(string index)
        {
            return getMatOneIndex(Hashindex(index));
        }
        
        /// <summary>
        /// Get all dates requested
        /// </summary>
        /// <returns>the list of dates</returns>
        public DateTime[] getdates()
        {
            return tab_dates;
        }

        /// <summary>
        /// Get the list of data we can get
        /// </summary>
        /// <returns>The list of data</returns>
        public string[] getData()
        {
            return tab_donnee;
        }

        /// <summary>
        /// Dimension of the matrices tab_index, tab_dates and tab_donnee
        /// </summary>
        /// <param name="i">0, 1 or 2</param>
        /// <returns>number of elements</returns>
        public int getsizetab(int i)
        {
            return mat_valeurs.GetLength(i);
        }

        /// <summary>
        /// get one selected data for all dates and one index
        /// </summary>
        /// <param name="index">index we search datas</param>
        /// <param name="Arg1">Data Name 1</param>
        /// <param name="Arg2">Data Name 2</param>
        /// <param name="Arg3">Data Name 3</param>
        /// <param name="Arg4">Data Name 4</param>
        /// <returns>a matrix of requested Data for  the index</returns>
        public double[,] getSpecificData(string index, string Arg1, string Arg2 = "VIDE", string Arg3 = "VIDE", string Arg4 = "VIDE")
        {
            // Fields are taken in order up to the first "VIDE"; a name after a "VIDE" is ignored.
            // An unknown name, other than "VIDE", throws.
            if (Hashdonnee(Arg1) < 0)
                throw new Exception("Wrong Data Name");

            int num = 1;//The number of arguments given
            if (Hashdonnee(Arg2) < 0 && Arg2 != "VIDE")
                throw new Exception("Wrong Data Name");
            if (Hashdonnee(Arg2) >= 0)
            {
                num = 2;
                if (Hashdonnee(Arg3) < 0 && Arg3!="VIDE")
                    throw new Exception("Wrong Data Name");
                if (Hashdonnee(Arg3) >= 0)
                {
                    num = 3;
                    if (Hashdonnee(Arg4) < 0 && Arg4!="VIDE")
                        throw new Exception("Wrong Data Name");

                    if (Hashdonnee(Arg4) >= 0)
                    {
                        num = 4;
                    }
                }
            }

            int[] tab_de_hash = new int[num];
            if (num >= 1)
            {
                tab_de_hash[0] = Hashdonnee(Arg1);
                if (num >= 2)
                {
                    tab_de_hash[1] = Hashdonnee(Arg2);
                    if (num >= 3)
                    {
                        tab_de_hash[2] = Hashdonnee(Arg3);
                        if (num == 4)
                        {
                            tab_de_hash[3] = Hashdonnee(Arg4);
                        }
                    }
                }
            }

            double[,] tabres = new double[tab_dates.Length, num];

            for (int i = 0; i < tab_dates.Length; i++)
            {
                for (int j = 0; j < num; j++)
                {
                    // Hashindex is called in every iteration; an unknown symbol throws here after
                    // the field checks have passed.
                    tabres[i, j] = mat_valeurs[Hashindex(index), i, tab_de_hash[j]];
                }
            }
            return tabres;
        }

        /// <summary>
        /// get one selected data for all dates and one index
        /// </summary>
        /// <param name="index">index we search datas</param>
        /// <param name="Arg1">Data Name 1</param>
        /// <param name="Arg2">Data Name 2</param>
        /// <param name="Arg3">Data Name 3</param>
        /// <param name="Arg4">Data Name 4</param>
        /// <returns>a matrix of requested Data for  the index</returns>
        public double[,] getSpecificData(int index, int Arg1, int Arg2 = -1, int Arg3 = -1, int Arg4 = -1)
        {
        	// A hash of -1 becomes "VIDE", so omitted int arguments count as absent.
        	return getSpecificData(tab_index[index],ReverseHashdonnee(Arg1),ReverseHashdonnee(Arg2),ReverseHashdonnee(Arg3),ReverseHashdonnee(Arg4));
        }

        /// <summary>
        /// get one selected data for all dates and one index
        /// </summary>
        /// <param name="index">hash of the index we search datas</param>
        /// <param name="Arg1">Data Name 1</param>
        /// <param name="Arg2">Data Name 2</param>
        /// <param name="Arg3">Data Name 3</param>
        /// <param name="Arg4">Data Name 4</param>
        /// <returns>a matrix of requested Data for  the index</returns>
        public double[,] getSpecificData(int index, string Arg1, string Arg2 = "VIDE", string Arg3 = "VIDE", string Arg4 = "VIDE")
        {
            return getSpecificData(tab_index[index],Arg1,Arg2,Arg3,Arg4);
        }

        /// <summary>
        /// get one selected data for all dates and one index
        /// </summary>
        /// <param name="index">index we search datas</param>
        /// <param name="Arg1">Data Name array containing up to 4 ellements</param>
        /// <returns>a matrix of requested Data for  the index</returns>
        public double[,] getSpecificData(string index, string[] Arg1)
        {
            // Only 1 to 4 names are accepted; an empty or larger array throws.
            if (Arg1.Length == 1)
            {
                return getSpecificData(index, Arg1[0]);
            }
            else if (Arg1.Length == 2)
            {
                return getSpecificData(index, Arg1[0], Arg1[1]);
            }
            else if (Arg1.Length == 3)
            {
                return getSpecificData(index, Arg1[0], Arg1[1], Arg1[2]);
            }
            else if (Arg1.Length == 4)
            {
                return getSpecificData(index, Arg1[0], Arg1[1], Arg1[2], Arg1[3]);
            }
            throw new Exception("Erreur dans le et spécifique data");
        }

        /// <summary>
        /// get one selected data for all dates and indexes
        /// </summary>
        /// <param name="data">the hash of the desired data</param>
        /// <returns>a matrix of requested Data for all index</returns>
        public double[,] getMatOneData(int data)
        {
            return getMatOneData(tab_donnee[data]);
        }
        
        /// <summary>
        /// get one selected data for all dates and indexes
        /// </summary>
        /// <param name="data">the desired data : Open, High, Low, Close or Volume</param>
        /// <returns>a matrix of requested Data for all index</returns>
        public double[,] getMatOneData(string data)
        {
            double[,] mat = new double[tab_index.Length, tab_dates.Length];
            for (int i = 0; i < tab_index.Length; i++)
            {
                for (int j = 0; j < tab_dates.Length; j++)
                {
                    mat[i, j] = mat_valeurs[i, j, Hashdonnee(data)];
                }
            }
            return mat;
        }

        public void outputmat()
        {
            for (int i = 0; i < tab_index.Length; i++)
            {
                Console.Out.WriteLine(" ");
                Console.Out.WriteLine("Index :" + tab_index[i]);
                Console.Out.WriteLine(" ");
                Console.Out.Write("Date ");
                for (int j = 0; j < tab_donnee.Length; j++)
                {
                    Console.Out.Write(tab_donnee[j]+ " ");
                }
                Console.Out.WriteLine(" ");
                for (int j = 0; j < tab_dates.Length; j++)
                {
                    Console.Out.Write(tab_dates[j].Day + "/" + tab_dates[j].Month + "/" + tab_dates[j].Year + " ");
                    for (int k = 0; k < tab_donnee.Length; k++)
                    {
                        Console.Out.Write(mat_valeurs[i, j, k]);
                        Console.Out.Write(" ");
                    }
                    Console.Out.WriteLine(" ");
                }
            }
        }

        /// <param name="index">Index to output</param>
        public void outputmat(int index)
        {
            Console.Out.WriteLine(" ");
            Console.Out.WriteLine("Index :" + tab_index[index]);
            Console.Out.WriteLine(" ");
            Console.Out.Write("Date ");
            for (int j = 0; j < tab_donnee.Length; j++)
            {
                Console.Out.Write(tab_donnee[j]+ " ");
            }
            Console.Out.WriteLine(" ");
            for (int j = 0; j < tab_dates.Length; j++)
            {
                Console.Out.Write(tab_dates[j].Day + "/" + tab_dates[j].Month + "/" + tab_dates[j].Year + " ");
                for (int k = 0; k < tab_donnee.Length; k++)
                {
                    Console.Out.Write(mat_valeurs[index, j, k]);
                    Console.Out.Write(" ");
                }
                Console.Out.WriteLine(" ");
            }
        }
    }
}
