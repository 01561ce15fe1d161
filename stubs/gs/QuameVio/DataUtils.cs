// Stand-in for QuameVio.PandaPop.GS2.DataUtils (the gs client's helpers; server not rebuilt): dates as whole
// days or seconds since 1970-01-01.
using System;

namespace QuameVio.PandaPop.GS2 {
	public static class DataUtils {
		static readonly DateTime epoch = new DateTime( 1970, 1, 1 );

		// The calendar day of the date as given (local dates keep their local day).
		public static int ToEpochDays( this DateTime d ) {
			return ( d.Date - epoch ).Days;
		}

		public static DateTime FromEpochDays( int days ) {
			return epoch.AddDays( days );
		}

		// Unix time: a local date is taken to UTC first.
		public static int ToEpochSeconds( this DateTime d ) {
			if( d.Kind == DateTimeKind.Local )
				d = d.ToUniversalTime();
			return (int)Math.Floor( ( d - epoch ).TotalSeconds );
		}
	}
}
