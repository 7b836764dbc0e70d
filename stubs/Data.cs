// Stand-in for the GeneXus .NET runtime's data access: data stores are SQLite databases, and cursors run their SQL as it is written.
using GeneXus.Application;
using GeneXus.Data.NTier.ADO;
using GeneXus.Metadata;
using Microsoft.Data.Sqlite;
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace GeneXus.Data
{
	public interface IGxDataStore
	{
		string ConnectionString { get; }
		SqliteCommand CreateCommand( string sql );
		void Close( );
	}

	public class GxDataStore : IGxDataStore
	{
		private SqliteConnection connection;

		public GxDataStore( string connectionString ) => ConnectionString = connectionString;

		public string ConnectionString { get; }

		// Opens the connection on first use. SQLite lacks SQL Server's CONVERT( type, text, style ): the type
		// is passed on as a string to a function of that name.
		public SqliteCommand CreateCommand( string sql )
		{
			if ( connection == null )
			{
				connection = new SqliteConnection( ConnectionString );
				connection.CreateFunction( "convert", ( string type, string text, long style ) => Convert( type, text, style ) );
				connection.Open( );
			}
			SqliteCommand command = connection.CreateCommand( );
			command.CommandText = Regex.Replace( sql, @"convert\(\s*(\w+)\s*,", "convert( '$1',", RegexOptions.IgnoreCase );
			return command;
		}

		// Style 112 is yyyymmdd. The DateTime comes back in the text form of a bound DateTime.
		private static DateTime Convert( string type, string text, long style )
		{
			if ( !type.Equals( "DATETIME", StringComparison.OrdinalIgnoreCase ) || style != 112 )
			{
				throw new NotSupportedException( "convert( " + type + ", ..., " + style + " )" );
			}
			return DateTime.ParseExact( text, "yyyyMMdd", CultureInfo.InvariantCulture );
		}

		public void Close( )
		{
			connection?.Dispose( );
			connection = null;
		}
	}
}

namespace GeneXus.Cache
{
	public enum GxCacheFrequency
	{
		OFF
	}
}

namespace GeneXus.Metadata
{
	using GeneXus.Cache;
	using GeneXus.Data.NTier;

	public class CursorDef
	{
		public readonly string Stmt;
		public readonly Object[] Parms;

		public CursorDef( string name, string stmt, bool current, GxErrorMask errorMask, bool hold, IDataStoreHelper parent, Object[] parms, int blockSize, GxCacheFrequency cacheFrequency, bool cacheable, bool updates )
		{
			Stmt = stmt;
			Parms = parms;
		}
	}
}

namespace GeneXus.Data.NTier
{
	[Flags]
	public enum GxErrorMask
	{
		GX_NOMASK = 0,
		GX_MASKLOOPLOCK = 1
	}

	public interface IDataStoreHelper
	{
		string DataStoreName { get; }
		ICursor[] getCursors( );
		void getResults( int cursor, IFieldGetter rslt, Object[] buf );
		void setParameters( int cursor, IFieldSetter stmt, Object[] parms );
	}

	public class DataStoreHelperBase
	{
		public virtual string DataStoreName => "Default";
	}

	public interface ICursor
	{
		void execute( IGxDataStore dataStore, IDataStoreHelper helper, int cursor, Object[] parms, Object[] buf );
		void close( );
	}

	public abstract class Cursor : ICursor
	{
		protected readonly CursorDef def;
		protected SqliteCommand command;
		protected SqliteDataReader reader;

		protected Cursor( CursorDef def ) => this.def = def;

		public abstract void execute( IGxDataStore dataStore, IDataStoreHelper helper, int cursor, Object[] parms, Object[] buf );

		public void close( )
		{
			reader?.Dispose( );
			command?.Dispose( );
			reader = null;
			command = null;
		}
	}

	// A cursor that reads rows: execute copies the first one into the cursor's buffer.
	public class ForEachCursor : Cursor
	{
		public ForEachCursor( CursorDef def ) : base( def )
		{
		}

		public override void execute( IGxDataStore dataStore, IDataStoreHelper helper, int cursor, Object[] parms, Object[] buf )
		{
			command = dataStore.CreateCommand( def.Stmt );
			helper.setParameters( cursor, new FieldSetter( command, def.Parms ), parms );
			reader = command.ExecuteReader( );
			// Only the first row reaches the buffer. In GeneXus itself, a for-each fetches its
			// later rows through the provider's readNext, and this stub has no such call.
			if ( reader.Read( ) )
			{
				helper.getResults( cursor, new FieldGetter( reader ), buf );
			}
		}
	}

	public interface IDataStoreProvider
	{
		void execute( int cursor, Object[] parms );
		void close( int cursor );
	}

	public class DataStoreProvider : IDataStoreProvider
	{
		private readonly IGxContext context;
		private readonly IDataStoreHelper helper;
		private readonly ICursor[] cursors;
		private readonly Object[][] buffers;

		public DataStoreProvider( IGxContext context, IDataStoreHelper helper, Object[][] buffers )
		{
			this.context = context;
			this.helper = helper;
			this.buffers = buffers;
			cursors = helper.getCursors( );
		}

		public void execute( int cursor, Object[] parms )
		{
			IGxDataStore dataStore = context.GetDataStore( helper.DataStoreName ) ?? throw new InvalidOperationException( "Data store " + helper.DataStoreName + " has no connection: set GX_CONNECTION_" + helper.DataStoreName.ToUpperInvariant( ) );
			cursors[cursor].execute( dataStore, helper, cursor, parms, buffers[cursor] );
		}

		public void close( int cursor ) => cursors[cursor].close( );
	}
}

namespace GeneXus.Data.NTier.ADO
{
	public interface IFieldGetter
	{
		long getLong( int column );
	}

	public interface IFieldSetter
	{
		void SetParameter( int index, DateTime value );
		void SetParameter( int index, string value );
	}

	public class FieldGetter : IFieldGetter
	{
		private readonly SqliteDataReader reader;

		public FieldGetter( SqliteDataReader reader ) => this.reader = reader;

		public long getLong( int column ) => reader.GetInt64( column - 1 );
	}

	// Parameter i binds the i-th name of the cursor's parameter list, wherever the SQL names it.
	public class FieldSetter : IFieldSetter
	{
		private readonly SqliteCommand command;
		private readonly Object[] parms;

		public FieldSetter( SqliteCommand command, Object[] parms )
		{
			this.command = command;
			this.parms = parms;
		}

		public void SetParameter( int index, DateTime value ) => Bind( index, value );

		public void SetParameter( int index, string value ) => Bind( index, value );

		private void Bind( int index, object value ) => command.Parameters.AddWithValue( (string)((Object[])parms[index - 1])[0], value );
	}
}
