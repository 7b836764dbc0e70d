/*
 * Runs aprc_retornar_graf02 against a fresh SQLite file and checks the chart HTML it returns.
 * Database fills the file and points GX_CONNECTION_DEFAULT at it, so the next run reads those
 * rows. Categories and Series pull the axis labels and each area's counts out of the HTML, and
 * Points builds the expected count for each month from December 2018 through the current month.
 */
using GeneXus.Application;
using GeneXus.Programs;
using GeneXus.Reorg;
using Microsoft.Data.Sqlite;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// One class: the data store is one environment variable for the whole process.
public class ChartTests
{
	static readonly string[] Names = { "B2C", "Banca", "Comercial", "Corporativo", "Finanzas" };
	static readonly DateTime Start = new DateTime( 2018, 12, 1 );
	/// <summary>
	/// Both ends are counted. In March 2019 this gives (2019 - 2018) * 12 + 3 - 11 = 4: Dec, Jan,
	/// Feb and Mar.
	/// </summary>
	static readonly int Months = ( DateTime.Today.Year - 2018 ) * 12 + DateTime.Today.Month - 11;

	// A new database from src/ACMPROY10.sql with these rows (date, ProyTipo, ProyEstado, ProyEstReg, area), as data store Default.
	// It is not deleted: a submitted run may still be reading it.
	static void Database( params (DateTime? date, string tipo, string estado, string estReg, string area)[] rows )
	{
		string connection = "Data Source=" + Path.GetTempFileName( );
		using ( SqliteConnection db = new SqliteConnection( connection ) )
		{
			db.Open( );
			SqliteCommand command = db.CreateCommand( );
			// The script is read from the working directory, and ExecuteNonQuery runs every
			// statement in it.
			command.CommandText = File.ReadAllText( "ACMPROY10.sql" );
			command.ExecuteNonQuery( );
			foreach ( var row in rows )
			{
				command = db.CreateCommand( );
				command.CommandText = "INSERT INTO ACMPROY10 (ProyFchSol, ProyTipo, ProyEstado, ProyEstReg, ProyTipoAreaGraf) VALUES (@d, @t, @e, @r, @a)";
				// A null date has to go in as DBNull to be stored as NULL.
				command.Parameters.AddWithValue( "@d", (object)row.date ?? DBNull.Value );
				command.Parameters.AddWithValue( "@t", row.tipo );
				command.Parameters.AddWithValue( "@e", row.estado );
				command.Parameters.AddWithValue( "@r", row.estReg );
				command.Parameters.AddWithValue( "@a", row.area );
				command.ExecuteNonQuery( );
			}
		}
		// LoadDataStores turns this name into data store DEFAULT, which GetDataStore still finds
		// for Default because the dictionary ignores case.
		Environment.SetEnvironmentVariable( "GX_CONNECTION_DEFAULT", connection );
	}

	/// <summary>
	/// Labels keep their quotes, as in 'DIC 2018'.
	/// </summary>
	static string[] Categories( string html ) => Regex.Match( html, @"categories: \[([^\]]*)\]" ).Groups[1].Value.Split( ',' );

	static (string name, int[] data)[] Series( string html ) => Regex.Matches( html, @"\{name: '([^']*)',data: \[([^\]]*)\]\}" )
		.Select( m => (m.Groups[1].Value, m.Groups[2].Value.Split( ',' ).Select( int.Parse ).ToArray( )) ).ToArray( );

	/// <summary>
	/// Index 0 is December 2018, so m == 1 is January 2019.
	/// </summary>
	static int[] Points( Func<int, int> count ) => Enumerable.Range( 0, Months ).Select( count ).ToArray( );

	[Fact]
	public void ChartCountsEachAreaAndMonthByTheRules( )
	{
		Database(
			(Start.AddDays( 9 ), "N", "1", "A", "B2C"),
			(new DateTime( 2019, 1, 31 ), "N", "9", "A", "BAN"),
			(new DateTime( 2019, 2, 1 ), "N", "7", "A", "COM"),
			(new DateTime( 2019, 1, 2 ), "N", "2", "A", "COR"),
			(new DateTime( 2019, 1, 20 ), "N", "3", "A", "COR"),
			(new DateTime( 2018, 11, 30 ), "N", "1", "A", "COR"),
			(new DateTime( 2019, 1, 15 ), "T", "1", "A", "FIN"),
			(new DateTime( 2019, 1, 15 ), "N", "1", "I", "FIN"),
			(null, "N", "1", "A", "FIN"),
			(new DateTime( 1753, 1, 1 ), "N", "1", "A", "FIN"),
			(new DateTime( 2019, 3, 5 ), "N", "1", "A", "FIN") );
		var series = Series( new aprc_retornar_graf02( ).executeUdp( ) );
		Assert.Equal( Names, series.Select( s => s.name ) );
		Assert.Equal( Points( m => 1 ), series[0].data );
		Assert.Equal( Points( m => m == 1 ? 1 : 0 ), series[1].data );
		Assert.Equal( Points( m => m == 2 ? 1 : 0 ), series[2].data );
		Assert.Equal( Points( m => m >= 1 ? 2 : 0 ), series[3].data );
		Assert.Equal( Points( m => m >= 3 ? 1 : 0 ), series[4].data );
	}

	[Fact]
	public void EmptyTableGivesEveryMonthAndZeroes( )
	{
		Database( );
		GxContext context = new GxContext( );
		DataStoreUtil.LoadDataStores( context );
		string html = new aprc_retornar_graf02( context ).executeUdp( );
		string[] months = { "ENE", "FEB", "MAR", "ABR", "MAY", "JUN", "JUL", "AGO", "SEP", "OCT", "NOV", "DIC" };
		// m = 0 gives months[11] and the year 2018, 'DIC 2018'; m = 1 gives 'ENE 2019'.
		Assert.Equal( Enumerable.Range( 0, Months ).Select( m => "'" + months[( m + 11 ) % 12] + " " + Start.AddMonths( m ).Year + "'" ), Categories( html ) );
		Assert.Equal( Names.Select( n => (n, Points( m => 0 )) ), Series( html ) );
	}

	[Fact]
	public void SubmitReturnsThisInstanceValueAtOnce( )
	{
		Database( );
		new aprc_retornar_graf02( ).executeSubmit( out string html );
		// The out value comes back null, not the chart HTML.
		Assert.Null( html );
	}
}
