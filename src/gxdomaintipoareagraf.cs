using GeneXus.Application;
using System;
using System.Collections.Generic;
namespace GeneXus.Programs {
	// Domain TipoAreaGraf: the area that a project is counted under in the charts.
	public class gxdomaintipoareagraf
	{
		private static Dictionary<String, String> domain = new Dictionary<String, String>() {
			{"B2C", "B2C"},
			{"BAN", "Banca"},
			{"COM", "Comercial"},
			{"COR", "Corporativo"},
			{"FIN", "Finanzas"}
		};

		public static String getDescription( IGxContext context ,
		                                     String key )
		{
			String value ;
			return domain.TryGetValue( key, out value) ? value : "" ;
		}
	}

}
