// Stand-in for the GeneXus .NET runtime's utilities that the procedures here call.
using GeneXus.Application;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GeneXus.Utils
{
	public static class StringUtil
	{
		public static int StrCmp( string left, string right ) => string.CompareOrdinal( left, right );

		public static string Trim( string text ) => text.Trim( );

		// The number right-aligned in length characters, with that many decimals.
		public static string Str( decimal value, int length, int decimals ) => Math.Round( value, decimals ).ToString( "F" + decimals, CultureInfo.InvariantCulture ).PadLeft( length );

		public static string Upper( string text ) => text.ToUpperInvariant( );

		// Start is 1-based; the length is cut at the end of the text.
		public static string Substring( string text, int start, int length ) => text.Substring( start - 1, Math.Min( length, text.Length - start + 1 ) );
	}

	public static class DateTimeUtil
	{
		public static DateTime Today( IGxContext context ) => DateTime.Today;

		public static DateTime DateEndOfMonth( DateTime date ) => new DateTime( date.Year, date.Month, DateTime.DaysInMonth( date.Year, date.Month ) );

		public static DateTime DAdd( DateTime date, int days ) => date.AddDays( days );

		public static int Year( DateTime date ) => date.Year;

		// The month's name in a language such as "spa".
		public static string CMonth( DateTime date, string language ) => CultureInfo.GetCultureInfo( language ).DateTimeFormat.GetMonthName( date.Month );
	}

	public class GxSimpleCollection<T>
	{
		private readonly List<T> items = new List<T>( );

		public int Count => items.Count;

		// Index 0 appends; another puts the item at that 1-based place.
		public void Add( T item, int index )
		{
			if ( index == 0 )
			{
				items.Add( item );
			}
			else
			{
				items.Insert( index - 1, item );
			}
		}

		public T Item( int index ) => items[index - 1];
	}

	public static class GXUtil
	{
		public static void SaveToEventLog( string source, Exception exception ) => Console.Error.WriteLine( source + ": " + exception );
	}
}
