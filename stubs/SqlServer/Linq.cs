// Stand-in for LINQ to SQL (System.Data.Linq), over the SQL Server stand-in: SubmitChanges inserts the
// pending rows, mapped by [Table] and [Column], in one transaction. Only the members that GoogleFiMag calls are here.
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace System.Data.Linq
{
    public class DataContext
    {
        private readonly List<object> pending = new List<object>();

        /// <summary>
        /// The mapping source is ignored. LINQ to SQL builds its model from it, whereas this stub
        /// reads the attributes again at each SubmitChanges.
        /// </summary>
        public DataContext(string fileOrServerOrConnection, MappingSource mapping)
        {
            Connection = new SqlConnection(fileOrServerOrConnection);
        }

        public DataContext(IDbConnection connection, MappingSource mapping) : this(connection.ConnectionString, mapping)
        {
        }

        public SqlConnection Connection { get; }

        public Table<TEntity> GetTable<TEntity>() where TEntity : class => new Table<TEntity>(pending);

        /// <summary>One parameterised INSERT per pending row; any failure rolls them all back.</summary>
        public void SubmitChanges()
        {
            Connection.Open();
            try
            {
                Run("BEGIN");
                foreach (object entity in pending)
                {
                    // Only properties marked [Column] are inserted, each named after the property.
                    // LINQ to SQL also maps fields and honours a column Name, which this stub's
                    // attribute has no property for.
                    PropertyInfo[] columns = entity.GetType().GetProperties().Where(p => p.IsDefined(typeof(ColumnAttribute))).ToArray();
                    SqlCommand insert = new SqlCommand("INSERT INTO " + entity.GetType().GetCustomAttribute<TableAttribute>().Name
                        + " (" + string.Join(", ", columns.Select(c => "[" + c.Name + "]"))
                        + ") VALUES (" + string.Join(", ", columns.Select(c => "@" + c.Name)) + ")", Connection);
                    foreach (PropertyInfo column in columns)
                        insert.Parameters.AddWithValue("@" + column.Name, column.GetValue(entity) ?? DBNull.Value);
                    insert.ExecuteNonQuery();
                }
                Run("COMMIT");
                pending.Clear();
            }
            catch
            {
                Run("ROLLBACK");
                throw;
            }
            finally
            {
                Connection.Close();
            }
        }

        private void Run(string sql) => new SqlCommand(sql, Connection).ExecuteNonQuery();
    }

    public sealed class Table<TEntity> where TEntity : class
    {
        private readonly List<object> pending;

        internal Table(List<object> pending) { this.pending = pending; }

        public void InsertOnSubmit(TEntity entity) => pending.Add(entity);
    }
}

namespace System.Data.Linq.Mapping
{
    public abstract class MappingSource
    {
    }

    public sealed class AttributeMappingSource : MappingSource
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DatabaseAttribute : Attribute
    {
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TableAttribute : Attribute
    {
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class ColumnAttribute : Attribute
    {
        public string Storage { get; set; }
        public string DbType { get; set; }
        public bool CanBeNull { get; set; } = true;
        public bool IsPrimaryKey { get; set; }
    }
}
