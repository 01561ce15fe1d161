/*
 * Keeps game statistics and achievement levels inside the "achievements" dictionary of
 * SolitaireClient.instance.state, creating that dictionary on first access. For each game type, a
 * nested dictionary holds played and won counts plus the last stored time and moves. A separate
 * "gained" dictionary holds achievement levels, either directly or nested by type. Every setter
 * writes its value and then calls save, and readers that have to create a missing dictionary also
 * save.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using gs.data;
using com.velvovik.soliatire;

namespace com.velvovik.solitaire.data.state
{
	public class AchievementState
	{
		public AchievementState() {
		}

		/// <summary>
		/// false asks the client to begin an update through startUpdate; true calls doUpdate
		/// instead.
		/// </summary>
		private static void save( bool forceUpdate = false ) {
			if( !forceUpdate )
			{
				SolitaireClient.instance.startUpdate();
			}
			else
			{
				SolitaireClient.instance.doUpdate();
			}
		}

		/// <summary>
		/// A missing section is created and saved on first read, so callers do not see it absent.
		/// If the stored value is not a dictionary, the as cast returns null.
		/// </summary>
		public static IDictionary<string, object> achievements {
			get {
				var state = SolitaireClient.instance.state;

				if( !state.ContainsKey( "achievements" ) )
				{
					state[ "achievements" ] = new Dictionary<string, object>();
					save();
				}

				return state[ "achievements" ] as IDictionary<string, object>;
			}
		}

		/// <summary>
		/// Reads default to 0 when the key is missing.
		/// </summary>
		public static int adverts {
			get {
				return achievements.Opt( "advertsWatched", 0 );
			}
			set {
				achievements.Set( "advertsWatched", value );
				save();
			}
		}

		public static int trophies {
			get {
				return achievements.Opt( "trophies", 0 );
			}
			set {
				achievements.Set( "trophies", value );
				save();
			}
		}

		public static int coinsSpent {

			get { 
				return achievements.Opt( "coinsSpent", 0 );
			}
			set {
				achievements.Set( "coinsSpent", value );
				save();
			}
		}

		public static int coins {

			get { 
				return achievements.Opt( "coins", 0 );
			}
			set {
				achievements.Set( "coins", value );
				save();
			}
		}

		/// <summary>
		/// Creates the type's dictionary if needed, then increments its played count; for example,
		/// a stored 4 becomes 5. A newly created dictionary is persisted by the save at the end.
		/// </summary>
		public static void played( string type ) {

			var curTypeDict = achievements;

			if( !achievements.ContainsKey( type ) )
			{
				achievements[ type ] = new Dictionary<string,object>();
			}

			curTypeDict = achievements[ type ] as IDictionary<string, object>;
				
			var played = curTypeDict.Opt( "played", 0 );
			curTypeDict.Set( "played", ++played );
			save();
		}

		/// <summary>
		/// Reading an unknown type creates and saves an empty dictionary for it, then returns 0.
		/// </summary>
		public static int getPlayed( string type ) {

			var curTypeDict = achievements;

			if( !achievements.ContainsKey( type ) )
			{
				achievements[ type ] = new Dictionary<string,object>();
				save();
			}

			curTypeDict = achievements[ type ] as IDictionary<string, object>;

			return curTypeDict.Opt( "played", 0 );

		}

		public static void won( string type ) {

			var curTypeDict = achievements;

			if( !achievements.ContainsKey( type ) )
			{
				achievements[ type ] = new Dictionary<string,object>();
			}

			curTypeDict = achievements[ type ] as IDictionary<string, object>;

			var won = curTypeDict.Opt( "won", 0 );
			curTypeDict.Set( "won", ++won );
			save();
		}

		public static int getWon( string type ) {

			var curTypeDict = achievements;

			if( !achievements.ContainsKey( type ) )
			{
				achievements[ type ] = new Dictionary<string,object>();
				save();
			}

			curTypeDict = achievements[ type ] as IDictionary<string, object>;

			return curTypeDict.Opt( "won", 0 );

		}

		/// <summary>
		/// Overwrites the stored time for the type; no comparison with the earlier value is made.
		/// </summary>
		public static void time( string type, int time ) {

			var curTypeDict = achievements;

			if( !achievements.ContainsKey( type ) )
			{
				achievements[ type ] = new Dictionary<string,object>();
			}

			curTypeDict = achievements[ type ] as IDictionary<string, object>;

			curTypeDict.Set( "time", time );
			save();
		}

		public static int getTime( string type ) {

			var curTypeDict = achievements;

			if( !achievements.ContainsKey( type ) )
			{
				achievements[ type ] = new Dictionary<string,object>();
				save();
			}

			curTypeDict = achievements[ type ] as IDictionary<string, object>;

			return curTypeDict.Opt( "time", 0 );

		}

		/// <summary>
		/// Overwrites the stored move count rather than adding to it.
		/// </summary>
		public static void moves( string type, int moves ) {

			var curTypeDict = achievements;

			if( !achievements.ContainsKey( type ) )
			{
				achievements[ type ] = new Dictionary<string,object>();
			}

			curTypeDict = achievements[ type ] as IDictionary<string, object>;

			curTypeDict.Set( "moves", moves );
			save();
		}

		public static int getMoves( string type ) {

			var curTypeDict = achievements;

			if( !achievements.ContainsKey( type ) )
			{
				achievements[ type ] = new Dictionary<string,object>();
				save();
			}

			curTypeDict = achievements[ type ] as IDictionary<string, object>;

			return curTypeDict.Opt( "moves", 0 );

		}

		/// <summary>
		/// Looks up key under "gained", or under "gained"[type] when type is given. Missing entries
		/// give 0, and any missing dictionary along the way is created and saved.
		/// </summary>
		public static int getAchievement( string key, string type = null ) {
			var curTypeDict = achievements;

			var gainedDict = achievements;

			if( !achievements.ContainsKey( "gained" ) )
			{
				achievements[ "gained" ] = new Dictionary<string,object>();
				save();
			}

			gainedDict = achievements[ "gained" ] as IDictionary<string,object>;

			if( !string.IsNullOrEmpty( type ) )
			{

				if( !gainedDict.ContainsKey( type ) )
				{
					gainedDict[ type ] = new Dictionary<string,object>();
					save();
				}

				curTypeDict = gainedDict[ type ] as IDictionary<string, object>;

				return curTypeDict.Opt( key, 0 );
			}

			return gainedDict.Opt( key, 0 );
		}

		/// <summary>
		/// Writes level under "gained" or "gained"[type], creating dictionaries as needed, and
		/// saves once at the end.
		/// </summary>
		public static void setAchievement( string key, int level, string type = null ) {

			var curTypeDict = achievements;
			var gainedDict = achievements;

			if( !achievements.ContainsKey( "gained" ) )
			{
				achievements[ "gained" ] = new Dictionary<string,object>();
			}

			gainedDict = achievements[ "gained" ] as IDictionary<string,object>;

			if( !string.IsNullOrEmpty( type ) )
			{
				if( !gainedDict.ContainsKey( type ) )
				{
					gainedDict[ type ] = new Dictionary<string, object>();
				}

				curTypeDict = gainedDict[ type ] as IDictionary<string, object>;

				curTypeDict.Set( key, level );
			}
			else
			{
				gainedDict.Set( key, level );
			}
		
			save();
		}
	}
}
