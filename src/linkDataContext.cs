/*
 * LINQ to SQL data context mapped by attributes to the database named export. It exposes one typed
 * table, historique, through which rows are queried and submitted.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.Linq.Expressions;

namespace GoogleFiMag
{
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="export")]
	public class linkDataContext : System.Data.Linq.DataContext
	{
		/// <summary>
		/// One static mapping source is shared by every instance created through the first three
		/// constructors.
		/// </summary>
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
		/// <summary>
		/// Takes its connection string from the settings entry exportConnectionString. The other
		/// constructors accept an explicit connection or mapping source.
		/// </summary>
		public linkDataContext() : 
				base(global::GoogleFiMag.Properties.Settings.Default.exportConnectionString, mappingSource)
		{
		}
		
		public linkDataContext(string connection) : 
				base(connection, mappingSource)
		{
		}
		
		public linkDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
		}
		
		public linkDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
		public linkDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
		public System.Data.Linq.Table<historique> historique
		{
			get
			{
				return this.GetTable<historique>();
			}
		}
	}
}
