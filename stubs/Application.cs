// Stand-in for the GeneXus .NET runtime: the context of a run and the procedure's base class.
using GeneXus.Data;
using GeneXus.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace GeneXus.Application
{
	public interface IGxContext
	{
		IDictionary<string, IGxDataStore> DataStores { get; }
		string Theme { get; }
		LocalUtil localUtil { get; }
		short Gx_err { get; set; }
		IGxDataStore GetDataStore( string name );
		void SetDefaultTheme( string theme );
		void SetSubmitInitialConfig( IGxContext context );
		void CloseConnections( );
	}

	public class GxContext : IGxContext
	{
		public IDictionary<string, IGxDataStore> DataStores { get; } = new Dictionary<string, IGxDataStore>( StringComparer.OrdinalIgnoreCase );
		public string Theme { get; private set; }
		public LocalUtil localUtil { get; } = new LocalUtil( );
		public short Gx_err { get; set; }

		public IGxDataStore GetDataStore( string name ) => DataStores.TryGetValue( name, out IGxDataStore dataStore ) ? dataStore : null;

		public void SetDefaultTheme( string theme ) => Theme = theme;

		// A submitted run starts from the data stores and theme of the submitting context, with connections of its own.
		public void SetSubmitInitialConfig( IGxContext context )
		{
			DataStores.Clear( );
			foreach ( KeyValuePair<string, IGxDataStore> dataStore in context.DataStores )
			{
				DataStores[dataStore.Key] = new GxDataStore( dataStore.Value.ConnectionString );
			}
			Theme = context.Theme;
		}

		public void CloseConnections( )
		{
			foreach ( IGxDataStore dataStore in DataStores.Values )
			{
				dataStore.Close( );
			}
		}
	}
}

namespace GeneXus.Procedure
{
	using GeneXus.Application;

	public abstract class GXProcedure
	{
		protected IGxContext context;
		protected bool IsMain;

		public virtual void initialize( )
		{
		}

		public virtual void cleanup( )
		{
		}

		// The page that called the procedure goes on: there is no application to end here.
		protected void exitApplication( )
		{
		}

		protected WaitCallback PropagateCulture( WaitCallback callback )
		{
			CultureInfo culture = CultureInfo.CurrentCulture, uiCulture = CultureInfo.CurrentUICulture;
			return state =>
			{
				CultureInfo.CurrentCulture = culture;
				CultureInfo.CurrentUICulture = uiCulture;
				callback( state );
			};
		}
	}
}

namespace GeneXus.Reorg
{
	using GeneXus.Application;
	using System.Collections;

	public static class DataStoreUtil
	{
		// The connection string of data store NAME is the environment variable GX_CONNECTION_NAME.
		public static void LoadDataStores( IGxContext context )
		{
			foreach ( DictionaryEntry variable in Environment.GetEnvironmentVariables( ) )
			{
				string name = (string)variable.Key;
				if ( name.StartsWith( "GX_CONNECTION_" ) )
				{
					context.DataStores[name.Substring( 14 )] = new GxDataStore( (string)variable.Value );
				}
			}
		}
	}
}

namespace GeneXus.Resources
{
	public class LocalUtil
	{
		// Format 2 reads day/month/year, the one format that the procedures here use.
		public DateTime CToD( string value, int format ) => format == 2 ? DateTime.ParseExact( value, "d/M/yyyy", CultureInfo.InvariantCulture ) : throw new NotSupportedException( "date format " + format );
	}
}
