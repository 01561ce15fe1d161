// The host's part of Unity for this game: the scene that Unity would load, built in code with blank art.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using com.velvovik.solitaire;
using com.velvovik.solitaire.data;
using com.velvovik.solitaire.data.state;
using com.velvovik.solitaire.data.theme;
using com.velvovik.solitaire.ui;
using com.velvovik.solitaire.utils;

namespace Example
{
	public static class Scene
	{
		public static GameObject root;
		public static MainGame game;
		public static UIGameBoard board;
		public static UICardManager cardPool;
		public static UITutorialManager tutorial;
		public static PurchaseManager purchaseManager;

		// The game's components whose empty inspector fields fill() is still to fill.
		static readonly Queue<Component> toFill = new Queue<Component>();

		// Fields the code sets itself at run time stay empty, and the waste has no pile space (the
		// board fades in only the others' and the code checks for none).
		static readonly HashSet<string> emptyFields = new HashSet<string> { "themeAnimation", "themeAnimationLooped", "owner", "oldParent", "Waste.pileSpace" };

		// A 1x1 GIF, the sticker art of an embedded theme.
		static readonly byte[] gif = Convert.FromBase64String( "R0lGODlhAQABAIAAAP///wAAACH5BAAAAAAALAAAAAABAAEAAAICRAEAOw==" );

		// Builds the scene inactive and loads it at the start of the next frame, as Unity loads its
		// first scene: Awake, Start and the first Update all run in that frame. Returns after it.
		public static MainGame Build( string dataPath )
		{
			Application.persistentDataPath = dataPath;

			root = new GameObject( "Scene" );
			root.SetActive( false );
			game = Comp<MainGame>( root );
			purchaseManager = Add<PurchaseManager>( root, "PurchaseManager" );
			Add<SoomlaManager>( root, "SoomlaManager" );
			game.facebookConnect = Add<FacebookConnect>( root, "FacebookConnect" );
			game.soundManager = Add<SoundManager>( root, "SoundManager" );

			game.mainCanvasScaler = canvas( "MainCanvas" );
			game.mainCanvas = game.mainCanvasScaler.GetComponent<Canvas>();
			game.toolTipCanvasScaler = canvas( "ToolTipCanvas" );
			CanvasScaler tutorialScaler = canvas( "TutorialCanvas" );
			tutorial = Add<UITutorialManager>( tutorialScaler.gameObject, "Tutorial" );
			tutorial.tutorialCanvasScaler = tutorialScaler;

			game.mainScreen = Child( game.mainCanvas.gameObject, "MainScreen" );
			board = Add<UIGameBoard>( game.mainScreen, "GameBoard" );
			game.gameBoard = board;
			// The script execution order: the bottom panel's Update (Back opens the quit dialog
			// while no panel shows) runs before the panels' own (Back closes them).
			board.bottomPanel = Add<UIBottomPanel>( board.gameObject, "bottomPanel" );
			buildPiles();
			board.toolTip = Add<UIToolTip>( game.toolTipCanvasScaler.gameObject, "ToolTip" );
			board.themeChallengePanel = Add<UIThemeChallenge>( board.gameObject, "themeChallengePanel" );
			board.themeChallengePanel.challengeItem = new UIThemeChallengeItem[5];
			for( int i = 0; i < 5; i++ ) {
				board.themeChallengePanel.challengeItem[i] = Add<UIThemeChallengeItem>( board.themeChallengePanel.gameObject, "challengeItem" + i );
			}
			game.loading = Child( game.mainCanvas.gameObject, "Loading" );
			game.dealLocation = Child( game.mainCanvas.gameObject, "DealLocation", 0f, -500f );

			cardPool = Add<UICardManager>( root, "CardPool" );
			cardPool.cardPrefab = cardPrefab();

			GameObject themes = Child( root, "Themes" );
			foreach( string name in configuredThemes() ) {
				game.embedThemes.Add( theme( themes, name ) );
			}

			UIStoreItem storeItem = prefab<UIStoreItem>( "prefabs/StoreItem" );
			UILanguageElement language = prefab<UILanguageElement>( "prefabs/Language" );
			UIThemeIcon themeIcon = prefab<UIThemeIcon>( "prefabs/ThemeItem" );
			prefab<UIAchievementItem>( "prefabs/achievement" );
			prefab<UIThemeSelectBrn>( "prefabs/ThemeButton" );
			prefab<Image>( "prefabs/CoinCanvasAnim" );

			while( toFill.Count > 0 ) {
				fill( toFill.Dequeue() );
			}

			// What the code finds beside a field's own component.
			board.coinStorePanel.storeItemPrefab = storeItem.gameObject;
			storeItem.removeAdsIcon.AddComponent<Image>();
			language.imgBG1.AddComponent<Button>();
			language.imgBG2.AddComponent<Button>();
			themeIcon.use.gameObject.AddComponent<Button>();
			board.gotchaPanel.gotcha.AddComponent<AnimationGotcha>().gotchaPanel = board.gotchaPanel;

			// What starts hidden: the popups that open themselves, the shields and the remove-ads offer's panel.
			foreach( MonoBehaviour popup in new MonoBehaviour[] { board.toolTip, board.yesNoPanel, board.quitAppPanel, board.rateUsPanel,
				board.coinStorePanel, board.settingsPanel.errorDialog, board.removeAdsPanel.errorDialog } ) {
				popup.gameObject.SetActive( false );
			}
			foreach( GameObject hidden in new GameObject[] { game.adShield, board.cardLayerShield, board.crmShield.gameObject, board.sticker.gameObject,
				board.bottomPanel.hintText.gameObject, board.removeAdsPanel.panel, board.removeAdsPanel.adShiled, board.settingsPanel.adShield } ) {
				hidden.SetActive( false );
			}

			// The board's own clicks, as the inspector wires them.
			board.uiDeck.gameObject.AddComponent<Button>().onClick.AddListener( board.uiDeck.OnClicked );

			Host.NextFrame( () => root.SetActive( true ) );
			Host.Step();
			return game;
		}

		// A child object with a RectTransform and component T.
		public static T Add<T>( GameObject parent, string name ) where T : Component
		{
			return (T)Add( typeof( T ), parent, name );
		}

		static Component Add( Type type, GameObject parent, string name )
		{
			GameObject go = Child( parent, name );
			// A label's text and a button's image sit on the same object.
			if( type == typeof( GameString ) ) {
				go.AddComponent<Text>();
			} else if( typeof( Selectable ).IsAssignableFrom( type ) ) {
				go.AddComponent<Image>();
			}
			Component c = Comp( go, type );
			// A sound source holds its clip as the inspector sets it: a one-second blank one.
			if( c is AudioSource ) {
				( (AudioSource)c ).clip = AudioClip.Create( name, 44100, 1, 44100, false );
			}
			return c;
		}

		static T Comp<T>( GameObject go ) where T : Component
		{
			return (T)Comp( go, typeof( T ) );
		}

		static Component Comp( GameObject go, Type type )
		{
			Component c = go.AddComponent( type );
			if( type.Assembly == typeof( MainGame ).Assembly ) {
				toFill.Enqueue( c );
			}
			return c;
		}

		// A canvas with its scaler; its origin is the screen's centre, so positions read as pixels.
		static CanvasScaler canvas( string name )
		{
			Canvas c = Add<Canvas>( root, name );
			c.transform.localPosition = new Vector3( Screen.width / 2f, Screen.height / 2f, 0f );
			return c.gameObject.AddComponent<CanvasScaler>();
		}

		static GameObject Child( GameObject parent, string name, float x = 0f, float y = 0f )
		{
			GameObject go = new GameObject( name );
			go.transform.SetParent( parent.transform, false );
			go.AddComponent<RectTransform>();
			go.transform.localPosition = new Vector3( x, y, 0f );
			return go;
		}

		// The tableau, foundations, waste and deck, with the phone's left- and right-hand anchors
		// and the landscape ones.
		static void buildPiles()
		{
			GameObject b = board.gameObject;
			board.tableauCards = new UICardCollection[7];
			board.baseTableauCards = new GameObject[7];
			board.landscapeLeftTableauCards = new GameObject[7];
			board.landscapeRightTableauCards = new GameObject[7];
			for( int i = 0; i < 7; i++ ) {
				float x = -273f + 91f * i;
				board.tableauCards[i] = Add<UICardCollection>( b, "Tableau" + i );
				// Column ids count from 1: a saved undo step finds its pile by id - 1.
				board.tableauCards[i].columnId = i + 1;
				board.tableauCards[i].transform.localPosition = new Vector3( x, 250f, 0f );
				board.baseTableauCards[i] = Child( b, "BaseTableau" + i, x, 250f );
				board.landscapeLeftTableauCards[i] = Child( b, "LandscapeLeftTableau" + i, -210f + 70f * i, 100f );
				board.landscapeRightTableauCards[i] = Child( b, "LandscapeRightTableau" + i, -210f + 70f * i, 100f );
			}
			board.foundationCards = new UICardCollection[4];
			board.leftfoundationCards = new GameObject[4];
			board.rightfoundationCards = new GameObject[4];
			board.landscapeLeftFoundationCards = new GameObject[4];
			board.landscapeRightFoundationCards = new GameObject[4];
			for( int i = 0; i < 4; i++ ) {
				board.foundationCards[i] = Add<UICardCollection>( b, "Foundation" + i );
				board.foundationCards[i].columnId = i + 1;
				board.leftfoundationCards[i] = Child( b, "LeftFoundation" + i, 0f + 91f * i, 420f );
				board.rightfoundationCards[i] = Child( b, "RightFoundation" + i, -273f + 91f * i, 420f );
				board.landscapeLeftFoundationCards[i] = Child( b, "LandscapeLeftFoundation" + i, 0f, 200f - 140f * i );
				board.landscapeRightFoundationCards[i] = Child( b, "LandscapeRightFoundation" + i, 0f, 200f - 140f * i );
			}
			board.wasteCards = Add<UICardCollection>( b, "Waste" );
			board.uiDeck = Add<UIDeck>( b, "Deck" );
			board.leftDeck = Child( b, "LeftDeck", -273f, 420f );
			board.rightDeck = Child( b, "RightDeck", 273f, 420f );
			board.leftWaste = Child( b, "LeftWaste", -182f, 420f );
			board.rightWaste = Child( b, "RightWaste", 182f, 420f );
			board.leftWaste3Card = Child( b, "LeftWaste3Card", -182f, 420f );
			board.rightWaste3Card = Child( b, "RightWaste3Card", 112f, 420f );
			board.landscapeLeftDeck = Child( b, "LandscapeLeftDeck", 0f, 200f );
			board.landscapeRightDeck = Child( b, "LandscapeRightDeck", 0f, 200f );
			board.landscapeLeftWasteCards = Child( b, "LandscapeLeftWaste", 0f, 60f );
			board.landscapeRightWasteCards = Child( b, "LandscapeRightWaste", 0f, 60f );
			// Cards fly above the piles.
			board.cardLayer = Child( b, "CardLayer" );
			board.cardLayerShield = Child( b, "CardLayerShield" );
		}

		// The card the pool instantiates: a base image, the value and the back, faded as a group.
		static GameObject cardPrefab()
		{
			GameObject card = Host.CreatePrefab( "prefabs/Card", "Card" );
			( (RectTransform)card.AddComponent<RectTransform>() ).sizeDelta = new Vector2( 88f, 134f );
			UICard uiCard = Comp<UICard>( card );
			uiCard.group = card.AddComponent<CanvasGroup>();
			uiCard.image = Add<Image>( card, "image" );
			uiCard.value = Add<Image>( card, "value" );
			uiCard.back = Add<Image>( card, "back" );
			card.AddComponent<Button>().onClick.AddListener( uiCard.OnClicked );
			return card;
		}

		static T prefab<T>( string path ) where T : Component
		{
			GameObject go = Host.CreatePrefab( path );
			go.AddComponent<RectTransform>();
			return Comp<T>( go );
		}

		// The theme names in the shipped config, main first.
		static List<string> configuredThemes()
		{
			List<string> names = new List<string>();
			using( JsonDocument config = JsonDocument.Parse( Resources.Load<TextAsset>( "config" ).text ) ) {
				foreach( JsonElement t in config.RootElement.GetProperty( "themes" ).EnumerateArray() ) {
					names.Add( t.GetProperty( "name" ).GetString() );
				}
			}
			return names;
		}

		// An embedded theme: its art and sounds blank, two backgrounds and card backs, one theme
		// animation and one sticker.
		static ThemeEmbed theme( GameObject parent, string name )
		{
			GameObject go = Child( parent, "Theme_" + name );
			ThemeEmbed embed = Comp<ThemeEmbed>( go );
			embed.themeName = name;
			embed.selectInfo = Comp<ThemeSelectInfo>( go );
			embed.selectInfo.cardBackIcons = sprites( name + "/cardBackIcon", 2, 88, 134 );
			embed.selectInfo.backgroundIcons = sprites( name + "/backgroundIcon", 2, 88, 134 );
			ThemeInfo info = embed.themeInfo = Comp<ThemeInfo>( go );
			info.themeSelectInfo = embed.selectInfo;
			info.background = sprites( name + "/background", 2, 640, 1138 );
			info.backgroundLandscape = sprites( name + "/backgroundLandscape", 2, 1138, 640 );
			info.cardBack = sprites( name + "/cardBack", 2, 176, 268 );
			info.cardClub = sprites( name + "/club", 5, 176, 268 );
			info.cardDiamond = sprites( name + "/diamond", 5, 176, 268 );
			info.cardHeart = sprites( name + "/heart", 5, 176, 268 );
			info.cardSpade = sprites( name + "/spade", 5, 176, 268 );
			info.valueImages.AddRange( sprites( name + "/value", 13, 60, 60 ) );
			info.pileSpace = sprite( name + "/pileSpace", 176, 268 );
			info.music = AudioClip.Create( name + "/music", 44100 * 60, 1, 44100, false );
			info.stickerData = new TextAsset[] { new TextAsset( gif ) { name = name + "/sticker" } };
			GameObject animation = Host.CreatePrefab( "themes/" + name + "/animation" );
			animation.AddComponent<RectTransform>();
			animation.AddComponent<Animator>();
			Comp<AnimationController>( animation );
			info.animations = new GameObject[] { animation };
			return embed;
		}

		static Sprite sprite( string name, int width, int height )
		{
			Sprite s = Sprite.Create( new Texture2D( width, height ), new Rect( 0f, 0f, width, height ), new Vector2( 0.5f, 0.5f ) );
			s.name = name;
			return s;
		}

		static Sprite[] sprites( string name, int count, int width, int height )
		{
			Sprite[] all = new Sprite[count];
			for( int i = 0; i < count; i++ ) {
				all[i] = sprite( name + i, width, height );
			}
			return all;
		}

		// An inspector field of the game's component that is still empty gets a child object with
		// that component (filled in its turn), a blank sprite or a one-second blank clip.
		static void fill( Component c )
		{
			for( Type t = c.GetType(); t != typeof( MonoBehaviour ); t = t.BaseType ) {
				foreach( FieldInfo f in t.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly ) ) {
					if( f.IsInitOnly || emptyFields.Contains( f.Name ) || emptyFields.Contains( c.name + "." + f.Name ) || ( f.GetValue( c ) as UnityEngine.Object ) ) {
						continue;
					}
					if( f.FieldType == typeof( GameObject ) ) {
						f.SetValue( c, Child( c.gameObject, f.Name ) );
					} else if( typeof( Component ).IsAssignableFrom( f.FieldType ) ) {
						f.SetValue( c, Add( f.FieldType, c.gameObject, f.Name ) );
					} else if( f.FieldType == typeof( Sprite ) ) {
						f.SetValue( c, sprite( f.Name, 64, 64 ) );
					} else if( f.FieldType == typeof( AudioClip ) ) {
						f.SetValue( c, AudioClip.Create( f.Name, 44100, 1, 44100, false ) );
					}
				}
			}
		}

		// What the screen shows, in a few lines: the bottom panel's texts, the piles, the open panels.
		public static string Describe()
		{
			StringBuilder s = new StringBuilder();
			UIBottomPanel bottom = board.bottomPanel;
			GameData data = game.gameData;
			s.AppendLine( string.Format( "frame {0}, {1:0.0} s: {2} | {3} | {4} | coins {5} | theme {6}", Host.frame, Time.time,
				bottom.score.text, bottom.moves.text, bottom.time.text, UserState.coins,
				ThemeLoader.instance.curTheme != null ? ThemeLoader.instance.curTheme.name : "-" ) );
			StringBuilder piles = new StringBuilder( "tableau" );
			foreach( UICardCollection pile in board.tableauCards ) {
				piles.Append( " " + pile.uiCards.Count + "(" + pile.uiCards.FindAll( card => card.card != null && card.card.visible ).Count + " up)" );
			}
			piles.Append( " | stock " + ( data.deck != null ? data.deck.getSize() : 0 ) + " | waste " + board.wasteCards.uiCards.Count + " | foundations" );
			foreach( UICardCollection pile in board.foundationCards ) {
				piles.Append( " " + pile.uiCards.Count );
			}
			s.AppendLine( piles.ToString() );
			List<string> open = new List<string>();
			if( game.loading.activeInHierarchy ) {
				open.Add( "loading" );
			}
			foreach( FieldInfo f in typeof( UIGameBoard ).GetFields() ) {
				MonoBehaviour panel = f.GetValue( board ) as MonoBehaviour;
				if( panel && panel.GetType().Assembly == typeof( MainGame ).Assembly && !( panel is UIDeck || panel is UICardCollection || panel is UIRemoveAds ) && panel.gameObject.activeInHierarchy ) {
					open.Add( f.Name );
				}
			}
			if( board.removeAdsPanel.panel.activeInHierarchy ) {
				open.Add( "removeAds" );
			}
			if( tutorial.gameObject.activeInHierarchy ) {
				open.Add( "tutorial \"" + tutorial.bubbleText.text + "\"" );
			}
			s.Append( "showing: " + string.Join( ", ", open ) );
			return s.ToString();
		}
	}
}
