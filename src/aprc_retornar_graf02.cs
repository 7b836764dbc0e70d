/*
 * Builds an HTML fragment holding a Highcharts stacked column chart, with one series for each of
 * five area codes and one column for each month from a fixed start date to the end of the current
 * month. execute must call initialize before executePrivate, because initialize creates the code
 * collection and the data store provider and sets today's date. executePrivate then loops over the
 * codes and, inside that, over the months. For each code and month it runs the helper class's
 * single COUNT cursor and appends the result to that series' data list. Month labels are collected
 * only on the first code's pass, and the finished markup is returned through the out parameter.
 */
using GeneXus.Application;
using GeneXus.Cache;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Data.NTier.ADO;
using GeneXus.Metadata;
using GeneXus.Procedure;
using GeneXus.Reorg;
using GeneXus.Resources;
using GeneXus.Utils;
using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Threading;
using GeneXus.Programs;
namespace GeneXus.Programs {
	public class aprc_retornar_graf02 : GXProcedure
	{
		public aprc_retornar_graf02( )
		{
			context = new GxContext( );
			DataStoreUtil.LoadDataStores( context);
			dsAFPrivado = context.GetDataStore("AFPrivado");
			dsDefault = context.GetDataStore("Default");
			IsMain = true;
			context.SetDefaultTheme("TemaAdminLTE");
		}

		public aprc_retornar_graf02( IGxContext context )
		{
			this.context = context;
			IsMain = false;
			dsAFPrivado = context.GetDataStore("AFPrivado");
			dsDefault = context.GetDataStore("Default");
		}

		public void release( )
		{
		}

		/// <summary>
		/// Clears the output, prepares state, runs the chart build, then copies the built HTML to
		/// the caller.
		/// </summary>
		public void execute( out string aP0_html )
		{
			this.AV10html = "" ;
			initialize();
			executePrivate();
			aP0_html=this.AV10html;
		}

		public string executeUdp( )
		{
			this.execute(out aP0_html);
			return AV10html;
		}

		/// <summary>
		/// Queues a freshly initialized instance on the thread pool and returns at once; the out
		/// value is read from this instance, not from the queued one.
		/// </summary>
		public void executeSubmit( out string aP0_html )
		{
			aprc_retornar_graf02 objaprc_retornar_graf02;
			objaprc_retornar_graf02 = new aprc_retornar_graf02();
			objaprc_retornar_graf02.AV10html = "" ;
			objaprc_retornar_graf02.context.SetSubmitInitialConfig(context);
			objaprc_retornar_graf02.initialize();
			ThreadPool.QueueUserWorkItem( PropagateCulture(new WaitCallback( executePrivateCatch )),objaprc_retornar_graf02);
			aP0_html=this.AV10html;
		}

		/// <summary>
		/// Logs any failure of the background run to the event log and then rethrows it.
		/// </summary>
		private void executePrivateCatch( object stateInfo )
		{
			try
			{
				((aprc_retornar_graf02)stateInfo).executePrivate();
			}
			catch ( Exception e )
			{
				GXUtil.SaveToEventLog( "Design", e);
				throw e ;
			}
		}

		void executePrivate( )
		{
			AV10html = "" ;
			AV9FechaDesde = context.localUtil.CToD( "01/12/2018", 2);
			// Gx_date was set to today in initialize, so the range ends on the last day of the
			// current month.
			AV21FechaLimite = DateTimeUtil.DateEndOfMonth( Gx_date);
			AV14categories = "" ;
			AV15Marca = 0;
			AV19series = "" ;
			// These five codes, in this order, set the series order and therefore which palette
			// color each series gets.
			AV20Col_ProyTipoAreaGraf.Add("B2C", 0);
			AV20Col_ProyTipoAreaGraf.Add("BAN", 0);
			AV20Col_ProyTipoAreaGraf.Add("COM", 0);
			AV20Col_ProyTipoAreaGraf.Add("COR", 0);
			AV20Col_ProyTipoAreaGraf.Add("FIN", 0);
			AV25GXV1 = 1;
			// The collection is read 1-based, running from 1 to Count.
			while ( AV25GXV1 <= AV20Col_ProyTipoAreaGraf.Count )
			{
				AV16ProyTipoAreaGraf = AV20Col_ProyTipoAreaGraf.Item(AV25GXV1);
				if ( StringUtil.StrCmp(AV19series, "") != 0 )
				{
					AV19series = AV19series + ",";
				}
				AV17name = gxdomaintipoareagraf.getDescription(context,AV16ProyTipoAreaGraf);
				AV18data = "" ;
				AV8FechaInicioM = AV9FechaDesde;
				// Each pass covers one calendar month; the first pass starts at the fixed start
				// date.
				while ( AV8FechaInicioM <= AV21FechaLimite )
				{
					AV12FechaFinM = DateTimeUtil.DateEndOfMonth( AV8FechaInicioM);
					if ( StringUtil.StrCmp(AV18data, "") != 0 )
					{
						AV18data = AV18data + ",";
					}
					AV11total = 0;
					/* Using cursor P005K2 */
					pr_default.execute(0, new Object[] {AV9FechaDesde, AV12FechaFinM, AV8FechaInicioM, AV16ProyTipoAreaGraf});
					cV11total = P005K2_AV11total[0];
					pr_default.close(0);
					// AV11total was just reset to 0, so it ends up equal to the cursor's count.
					AV11total = AV11total+cV11total;
					AV18data = AV18data + StringUtil.Trim( StringUtil.Str( (decimal)(AV11total), 10, 0));
					// AV15Marca is 0 only while the first code is processed, so the month labels
					// are built once and every series gets one value per label.
					if ( AV15Marca == 0 )
					{
						if ( StringUtil.StrCmp(AV14categories, "") != 0 )
						{
							AV14categories = AV14categories + ",";
						}
						AV13CMES = StringUtil.Upper( DateTimeUtil.CMonth( AV8FechaInicioM, "spa"));
						// Keeps the first three letters of the uppercased Spanish month name and
						// adds the year, so a January 2019 month becomes 'ENE 2019'.
						AV13CMES = StringUtil.Substring( AV13CMES, 1, 3) + " " + StringUtil.Trim( StringUtil.Str( (decimal)(DateTimeUtil.Year( AV8FechaInicioM)), 10, 0));
						AV14categories = AV14categories + "'" + AV13CMES + "'";
					}
					// The next month starts on the day after this month's end, which keeps the
					// steps on month boundaries even if the start date is mid-month.
					AV8FechaInicioM = DateTimeUtil.DAdd( DateTimeUtil.DateEndOfMonth( AV8FechaInicioM), 1);
				}
				AV15Marca = 1;
				// Yields entries such as {name: 'X',data: [3,5]}, separated by commas.
				AV19series = AV19series + "{name: '" + AV17name + "'" + ",data: [" + AV18data + "]}";
				AV25GXV1 = AV25GXV1+1;
			}
			// Categories stay empty only when the start date is after the limit; in that case the
			// output stays an empty string.
			if ( StringUtil.StrCmp(AV14categories, "") != 0 )
			{
				// The div id matches the Highcharts.chart target. Stacking with stackLabels shows
				// each month's total above its column, and the tooltip shows both the series value
				// and the stack total.
				AV10html = "<div id=\"graf02\" style=\"min-width: 310px; height: 400px; margin: 0 auto\"></div>" + "<script>" + "Highcharts.setOptions({" + "    colors: ['#FBCBA2','#F1F08D','#5AD5E6','#ED8A85','#8FCF91','#C1A0C5','#B1AAC5']" + "});" + "Highcharts.chart('graf02', {" + "    chart: {" + "        type: 'column'" + "    }," + "    title: {" + "        text: ''" + "    }," + "    xAxis: {" + "        categories: [" + AV14categories + "]" + "    }," + "    yAxis: {" + "        min: 0," + "        title: {" + "            text: 'Nro de proyectos'" + "        }," + "        stackLabels: {" + "            enabled: true," + "            style: {" + "                color: (" + " " + "                    Highcharts.defaultOptions.title.style &&" + "                    Highcharts.defaultOptions.title.style.color" + "                ) || 'gray'" + "            }" + "        }" + "    }," + "    legend: {" + "        backgroundColor:" + " " + "            Highcharts.defaultOptions.legend.backgroundColor || 'white'," + "        borderColor: '#CCC'," + "        borderWidth: 0," + "        shadow: false" + "    }," + "    tooltip: {" + "        headerFormat: '<b>{point.x}</b><br/>'," + "        pointFormat: '{series.name}: {point.y}<br/>Total: {point.stackTotal}'" + "    }," + "    plotOptions: {" + "        column: {" + "            stacking: 'normal'," + "            dataLabels: {" + "                enabled: true" + "            }" + "        }" + "    }," + " " + "    series: [" + AV19series + "]" + "});" + "</script>";
			}
			cleanup();
		}

		public override void cleanup( )
		{
			CloseOpenCursors();
			// Connections are closed only when this instance created its own context through the
			// parameterless constructor.
			if ( IsMain )
			{
				context.CloseConnections();
			}
			exitApplication();
		}

		protected void CloseOpenCursors( )
		{
		}

		public override void initialize( )
		{
			AV9FechaDesde = DateTime.MinValue;
			AV21FechaLimite = DateTime.MinValue;
			Gx_date = DateTime.MinValue;
			AV14categories = "";
			AV19series = "";
			AV20Col_ProyTipoAreaGraf = new GxSimpleCollection<string>();
			AV16ProyTipoAreaGraf = "";
			AV17name = "";
			AV18data = "";
			AV8FechaInicioM = DateTime.MinValue;
			AV12FechaFinM = DateTime.MinValue;
			P005K2_AV11total = new long[1] ;
			AV13CMES = "";
			// Binds cursor 0's result row into P005K2_AV11total, which getResults fills and
			// executePrivate reads at index 0.
			pr_default = new DataStoreProvider(context, new aprc_retornar_graf02__default(),
				new Object[][] {
					new Object[] {
					P005K2_AV11total
					}
				}
			);
			// Fixes "today" once per run, so every month limit uses the same date.
			Gx_date = DateTimeUtil.Today( context);
			context.Gx_err = 0;
		}

		private short AV15Marca ;
		private int AV25GXV1 ;
		private long AV11total ;
		private long cV11total ;
		private DateTime AV9FechaDesde ;
		private DateTime AV21FechaLimite ;
		private DateTime Gx_date ;
		private DateTime AV8FechaInicioM ;
		private DateTime AV12FechaFinM ;
		private String AV10html ;
		private String AV14categories ;
		private String AV19series ;
		private String AV16ProyTipoAreaGraf ;
		private String AV17name ;
		private String AV18data ;
		private String AV13CMES ;
		private IDataStoreProvider pr_default ;
		private long[] P005K2_AV11total ;
		private String aP0_html ;
		private GxSimpleCollection<String> AV20Col_ProyTipoAreaGraf ;
		private IGxDataStore dsAFPrivado ;
		private IGxDataStore dsDefault ;
	}

	public class aprc_retornar_graf02__default : DataStoreHelperBase, IDataStoreHelper
	{
		public ICursor[] getCursors( )
		{
			cursorDefinitions();
			return new Cursor[] {
				new ForEachCursor(def[0])
			};
		}

		/// <summary>
		/// Static, so the cursor definitions are built lazily on first use and then shared by all
		/// instances.
		/// </summary>
		private static CursorDef[] def;
		private void cursorDefinitions( )
		{
			if ( def == null )
			{
				Object[] prmP005K2 ;
				prmP005K2 = new Object[] {
					new Object[] {"@AV9FechaDesde",SqlDbType.DateTime,8,0} ,
					new Object[] {"@AV12FechaFinM",SqlDbType.DateTime,8,0} ,
					new Object[] {"@AV8FechaInicioM",SqlDbType.DateTime,8,0} ,
					new Object[] {"@AV16ProyTipoAreaGraf",SqlDbType.NVarChar,40,0}
				};
				// Counts projects of one area that are active ('A'), not of type 'T', and have a
				// request date that is not null and not the fixed literal date. The date must lie
				// between the start and the month end, and projects dated before the month also
				// need a state other than '9' and '7'.
				def = new CursorDef[] {
					new CursorDef("P005K2", "SELECT COUNT(*) FROM [ACMPROY10] WHERE (Not [ProyFchSol] IS NULL) AND (Not ([ProyFchSol] = convert( DATETIME, '17530101', 112 ))) AND ([ProyFchSol] >= @AV9FechaDesde) AND ([ProyFchSol] <= @AV12FechaFinM) AND ([ProyTipo] <> 'T') AND (( ( [ProyEstado] <> '9' and [ProyEstado] <> '7' and [ProyFchSol] < @AV8FechaInicioM) or [ProyFchSol] >= @AV8FechaInicioM)) AND ([ProyEstReg] = 'A') AND ([ProyTipoAreaGraf] = @AV16ProyTipoAreaGraf) ", false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this, prmP005K2, 1, GxCacheFrequency.OFF, true, false)
				};
			}
		}

		public void getResults( int cursor ,
                                IFieldGetter rslt ,
                                Object[] buf )
		{
			switch ( cursor )
			{
				case 0 :
					((long[]) buf[0])[0] = rslt.getLong(1);
					return;
			}
		}

		public void setParameters( int cursor ,
                                   IFieldSetter stmt ,
                                   Object[] parms )
		{
			switch ( cursor )
			{
				case 0 :
					// Values bind in the order executePrivate passes them; @AV8FechaInicioM
					// appears twice in the SQL but is bound once.
					stmt.SetParameter(1, (DateTime)parms[0]);
					stmt.SetParameter(2, (DateTime)parms[1]);
					stmt.SetParameter(3, (DateTime)parms[2]);
					stmt.SetParameter(4, (String)parms[3]);
					return;
			}
		}
	}

}
