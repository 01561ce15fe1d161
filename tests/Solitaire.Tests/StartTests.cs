/*
 * Checks what the shared fixture recorded during start-up (loading screen, theme and the first
 * deal) and that starting the client again keeps it started with the same id.
 */
using com.velvovik.soliatire;
using Xunit;

namespace Solitaire.Tests {
	[Collection( "game" )]
	public class StartTests {
		readonly GameFixture start;

		public StartTests( GameFixture fixture ) {
			start = fixture;
		}

		[Fact]
		public void StartHidesLoadingAndDealsTheFirstGame() {
			Assert.True( start.loadingShownAtStart );
			Assert.False( start.loadingShownAfterDeal );
			Assert.Equal( "main", start.themeAfterStart );
			// Pile i holds i + 1 cards with only its top face up; 1 + … + 7 = 28, and 24 in the
			// stock make 52.
			for( int i = 0; i < 7; i++ ) {
				Assert.Equal( i + 1, start.pileCounts[i] );
				Assert.Equal( 1, start.pileFaceUp[i] );
				Assert.True( start.pileTopUp[i] );
			}
			Assert.Equal( 24, start.stockAfterDeal );

			// A second start of the client (a scene reload) leaves it started.
			string id = SolitaireClient.instance.ClientId;
			SolitaireClient.instance.initClient( null, "{}", "{}" );
			Assert.True( SolitaireClient.instance.Inited );
			Assert.Equal( id, SolitaireClient.instance.ClientId );
		}
	}
}
