// Stand-in for SQL Server and its client System.Data.SqlClient: each database is one SQLite file,
// reached through Microsoft.Data.Sqlite. Only the members that GoogleFiMag calls are here.
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public class SqlConnectionStringBuilder : DbConnectionStringBuilder
    {
        public string DataSource { set { this["Data Source"] = value; } }
        public string InitialCatalog { set { this["Initial Catalog"] = value; } }
        public bool IntegratedSecurity { set { this["Integrated Security"] = value; } }
        public bool Pooling { set { this["Pooling"] = value; } }
        public int ConnectTimeout { set { this["Connect Timeout"] = value; } }
    }

    /// <summary>
    /// A connection to the SQLite file of the database: AttachDbFilename with |DataDirectory| replaced
    /// as text, or else Initial Catalog + ".mdf" in the current directory.
    /// </summary>
    public class SqlConnection
    {
        private readonly string catalog = "";
        internal readonly string File;
        internal readonly SqliteConnection Sqlite;

        public SqlConnection(string connectionString)
        {
            ConnectionString = connectionString;
            DbConnectionStringBuilder csb = new DbConnectionStringBuilder { ConnectionString = connectionString };
            if (csb.TryGetValue("Initial Catalog", out object name)) catalog = (string)name;
            if (csb.TryGetValue("AttachDbFilename", out object attached))
                File = ((string)attached).Replace("|DataDirectory|", AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppContext.BaseDirectory);
            else
                File = catalog + ".mdf";
            Sqlite = new SqliteConnection(SqliteString(File));
        }

        public string ConnectionString { get; }

        public string Database => catalog != "" ? catalog : File;

        public void Open() => Sqlite.Open();

        public void Close() => Sqlite.Close();

        public SqlCommand CreateCommand() => new SqlCommand("", this);

        private static string SqliteString(string file) => new SqliteConnectionStringBuilder { DataSource = file }.ToString();

        /// <summary>sp_detach_db: closes this connection and every pooled one on the database's file.</summary>
        internal void Detach(string database)
        {
            Close();
            SqliteConnection.ClearPool(new SqliteConnection(SqliteString(database == Database ? File : database + ".mdf")));
        }
    }

    public class SqlParameter
    {
        /// <summary>
        /// This stub ignores dbType and size. SqlClient's SqlParameter keeps both and uses them to
        /// type and size the value it sends.
        /// </summary>
        public SqlParameter(string parameterName, SqlDbType dbType, int size, string sourceColumn)
        {
            ParameterName = parameterName;
            SourceColumn = sourceColumn;
        }

        public string ParameterName { get; }
        public string SourceColumn { get; }
        public object Value { get; set; }
    }

    public class SqlParameterCollection : Collections.Generic.List<SqlParameter>
    {
        public SqlParameter AddWithValue(string parameterName, object value)
        {
            SqlParameter parameter = new SqlParameter(parameterName, SqlDbType.Variant, 0, null) { Value = value };
            Add(parameter);
            return parameter;
        }
    }

    public class SqlDataReader
    {
        private readonly SqliteDataReader reader;

        internal SqlDataReader(SqliteDataReader reader) { this.reader = reader; }

        public void Close() => reader?.Close();
    }

    /// <summary>
    /// Runs its text on SQLite, which reads [names], VARCHAR(50), Datetime and FLOAT; the schema dbo is the
    /// database itself. "USE ..." does nothing and "EXEC sp_detach_db @name" releases the database's file.
    /// </summary>
    public class SqlCommand
    {
        public SqlCommand(string cmdText, SqlConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
        }

        public string CommandText { get; set; }
        public SqlConnection Connection { get; }
        public SqlParameterCollection Parameters { get; } = new SqlParameterCollection();

        public int ExecuteNonQuery()
        {
            using (SqliteCommand command = ToSqlite())
                return command == null ? -1 : command.ExecuteNonQuery();
        }

        public SqlDataReader ExecuteReader() => new SqlDataReader(ToSqlite()?.ExecuteReader());

        /// <summary>The SQLite command, or null once a command of the stand-in's own is carried out.</summary>
        internal SqliteCommand ToSqlite()
        {
            if (Regex.IsMatch(CommandText, @"^\s*USE\s", RegexOptions.IgnoreCase)) return null;
            Match detach = Regex.Match(CommandText, @"^\s*EXEC\s+sp_detach_db\s+(@\w+)", RegexOptions.IgnoreCase);
            if (detach.Success)
            {
                Connection.Detach((string)Parameters.Find(p => p.ParameterName == detach.Groups[1].Value).Value);
                return null;
            }
            SqliteCommand command = Connection.Sqlite.CreateCommand();
            command.CommandText = Regex.Replace(CommandText, @"\[dbo\]\.|\bdbo\.", "", RegexOptions.IgnoreCase);
            foreach (SqlParameter parameter in Parameters)
                command.Parameters.AddWithValue(parameter.ParameterName, parameter.Value);
            return command;
        }
    }

    public class SqlDataAdapter
    {
        private readonly SqlCommand selectCommand;

        public SqlDataAdapter(string selectCommandText, SqlConnection selectConnection)
        {
            selectCommand = new SqlCommand(selectCommandText, selectConnection);
        }

        public SqlCommand InsertCommand { get; set; }

        /// <summary>Loads the rows into the table, its columns typed as SQL Server types them.</summary>
        public int Fill(DataSet dataSet, string srcTable)
        {
            DataTable table = dataSet.Tables[srcTable] ?? dataSet.Tables.Add(srcTable);
            // The select runs straight on the SQLite connection, so that connection must already
            // be open. SqlClient's Fill opens a closed connection itself and closes it again
            // afterwards.
            using (SqliteDataReader reader = selectCommand.ToSqlite().ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                    if (!table.Columns.Contains(reader.GetName(i)))
                        table.Columns.Add(reader.GetName(i), ClrType(reader.GetDataTypeName(i)));
                int rows = 0;
                for (; reader.Read(); rows++)
                {
                    DataRow row = table.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                        if (!reader.IsDBNull(i))
                            row[reader.GetName(i)] = Convert.ChangeType(reader.GetValue(i), table.Columns[reader.GetName(i)].DataType, CultureInfo.InvariantCulture);
                    table.Rows.Add(row);
                }
                table.AcceptChanges();
                return rows;
            }
        }

        /// <summary>Inserts each added row with InsertCommand, each parameter taking its SourceColumn.</summary>
        public int Update(DataSet dataSet, string srcTable)
        {
            DataTable table = dataSet.Tables[srcTable];
            int rows = 0;
            foreach (DataRow row in table.Rows)
            {
                // Only added rows are sent. SqlClient's Update also applies modified and deleted
                // rows through UpdateCommand and DeleteCommand.
                if (row.RowState != DataRowState.Added) continue;
                foreach (SqlParameter parameter in InsertCommand.Parameters)
                    parameter.Value = row[parameter.SourceColumn];
                rows += InsertCommand.ExecuteNonQuery();
            }
            table.AcceptChanges();
            return rows;
        }

        /// <summary>
        /// Any declared type without DATE, FLOAT or REAL maps to string, so an INT column comes
        /// back as text here, where SqlClient types it Int32.
        /// </summary>
        private static Type ClrType(string declared)
        {
            declared = declared.ToUpperInvariant();
            if (declared.Contains("DATE")) return typeof(DateTime);
            if (declared.Contains("FLOAT") || declared.Contains("REAL")) return typeof(double);
            return typeof(string);
        }
    }
}
