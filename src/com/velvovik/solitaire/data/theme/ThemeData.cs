/*
 * Wraps one theme's config dictionary and, once they are loaded, its two Unity asset bundles: a
 * select bundle that supplies ThemeSelectInfo and a theme bundle that supplies ThemeInfo. Either
 * bundle is fetched with a WWW coroutine or a BestHTTP request. Its bytes are stored in
 * CacheManager under a name and version, and MainGame turns the cached bundle into a GameObject so
 * the component can be read from it. The select bundle is loaded as soon as its bytes are cached,
 * while the theme bundle waits for a separate loadThemeAssetPack call and is released by
 * unloadTheme. The accessor sections forward to those two components, and the unlock queries match
 * the config's unlock list against the stored unlock record for this theme's name.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using com.velvovik.solitaire.data.state;
using QuameVio.PandaPop.GS2;
using com.velvovik.solitaire.utils;
using gs.data;

namespace com.velvovik.solitaire.data.theme
{
	public class ThemeData
	{
		/// <summary>
		/// Set either by the constructor or by loading the matching bundle. The Select and Theme
		/// accessors dereference these without a null check, so check hasSelectInfo or hasThemeInfo
		/// before using them.
		/// </summary>
		private ThemeSelectInfo	selectInfo						= null;
		private ThemeInfo		themeInfo						= null;
		private IDictionary<string, object> configInfo			= null;
		private GameObject gameObject							= null;
		private GameObject themeGameObject						= null;
		
		/// <summary>
		/// These are set when the info arrives through the constructor or its bundle is cached.
		/// They are never cleared, so they stay true after unloadTheme, unlike hasThemeInfo.
		/// </summary>
		public bool	hasThemeInfoPack							= false;
		public bool	hasSelectInfoPack							= false;
		
		/// <summary>
		/// The select and theme downloads have separate busy flags, so one of each can be tracked
		/// at the same time.
		/// </summary>
		public bool	isLoading       							= false;
		public bool	isThemeLoading       						= false;
		
		/// <summary>
		/// The select and theme downloads both write this one field, through OnDownloadProgress or
		/// ShowProgress, so it only means something while a single download is running.
		/// </summary>
		public float progression									= 0f;
		
		/// <summary>
		/// This pair is the cache key for the select bundle and is set by loadSelectFile or
		/// loadSelectFileWWW before the download starts.
		/// </summary>
		public string selectBundleName       						= string.Empty;
		public string selectBundleVersion       					= string.Empty;
		
		/// <summary>
		/// No method in this class sets these fields, so the caller must fill them in before
		/// calling loadThemeFile, loadThemeFileWWW or loadThemeAssetPack.
		/// </summary>
		public string themeBundleUrl       							= string.Empty;
		public string themeBundleName       						= string.Empty;
		public string themeBundleVersion       						= string.Empty;
		
		public ThemeData( IDictionary<string, object> config , ThemeSelectInfo selectInfo = null , ThemeInfo info = null)
		{
			configInfo = config;
			themeInfo = info;
			this.selectInfo = selectInfo;
			
			if( this.selectInfo != null )
			{
				hasSelectInfoPack = true;
			}
			
			if( themeInfo != null )
			{
				hasThemeInfoPack = true;
			}
		}
		
		public bool hasThemeInfo 
		{
			// Uses UnityEngine.Object's bool conversion, which is false for a null reference and
			// also for a destroyed component.
			get { return themeInfo ? true : false; }
		}
		
		public bool hasSelectInfo
		{
			get { return selectInfo ? true : false; }
		}
		
		public string name
		{
			get { return Data.Opt<string>(configInfo, "name", null); }
		}
		
		public string description
		{
			// The config value, or the fixed default when it is absent, is passed as a key to
			// GameDictionary, so the property returns whatever getKey gives for that key.
			get { return GameDictionary.instance.getKey (Data.Opt<string> (configInfo, "description", "Unlocked an Theme")); }
		}
		
		public int index
		{
			get { return Data.Opt<int>(configInfo, "index", 0); }
		}

		public float displayOrder
		{
			get { return Data.Opt<float>(configInfo, "displayOrder", 0.0f); }
		}
		
		public string title
		{
			// There is no default here, so a config without "title" passes null to getKey.
			get { return GameDictionary.instance.getKey (Data.Opt<string>(configInfo, "title", null)); }
		}
		
		public int cost
		{
			get { return Data.Opt<int>(configInfo, "cost", 0); }
		}
		
		public bool isNew
		{
			get { return Data.Opt<bool>(configInfo, "new", false ); }
		}
		
		public List<object> getUnlocks()
		{
			// The as cast yields null unless configInfo really is a Dictionary<string,object>
			// rather than some other IDictionary.
			return GSDataUtils.GetArray(configInfo as Dictionary<string,object>, "unlocks", null);
		}

		public void onFileLoadOk(byte[] data)
		{
			this.progression = 0f;
			// addFile's result decides whether the bundle is loaded at all. If the cache refuses
			// the bytes, no asset pack is built.
			if (CacheManager.instance.addFile(selectBundleName, data , selectBundleVersion))
			{
				isLoading = false;
				Debug.Log("onFileLoadOk: " + selectBundleName );
				loadSelectAssetPack();
			}
		}
		
		public void loadSelectAssetPack()
		{
			// Set before the bundle is read, so it becomes true even when loadAssetBundle returns
			// nothing.
			hasSelectInfoPack = true;
			
			AssetBundle bundle = CacheManager.instance.getBundle(this.selectBundleName , this.selectBundleVersion);
			
			// Passes this ThemeData along with the bundle, and the returned GameObject is where
			// the ThemeSelectInfo component is read from.
			gameObject = MainGame.instance.loadAssetBundle(this , bundle );
			
			if (gameObject) 
			{
				// If the GameObject has no ThemeSelectInfo, selectInfo becomes null and
				// hasSelectInfo reads false.
				selectInfo = gameObject.GetComponent<ThemeSelectInfo>();
			}
		}

		public void onFileLoadError(string name)
		{
			isLoading = false;
		}
		
		void OnDownloadProgress(HTTPRequest request, long downloaded, long length)
		{			
			// downloaded is cast to float before the division, so 512 of 2048 bytes gives 0.25
			// rather than 0. A length of zero gives Infinity, or NaN when nothing has arrived,
			// instead of throwing.
			progression = (float)downloaded/length;
		}

		IEnumerator ShowProgress ( WWW www )
		{
		    while (!www.isDone) 
			{
				progression = www.progress;
		        yield return new WaitForSeconds(0.1f);
		    }
		}

		/// <summary>
		/// Being an iterator, nothing here runs, not even setting isLoading, until a MonoBehaviour
		/// starts it with StartCoroutine.
		/// </summary>
		public IEnumerator loadSelectFileWWW( string url ,string name ,string version )
		{
			isLoading = true;
			
			// The name and version are stored first because onFileLoadOk uses them as the cache
			// key once the bytes arrive.
			this.selectBundleName = name;
			this.selectBundleVersion = version;
			
			this.progression = 0f;
			
			WWW www = new WWW(url);
			// ThemeData is not a MonoBehaviour, so coroutines have to be started on
			// MainGame.instance.
			MainGame.instance.StartCoroutine(this.ShowProgress(www));
			// Yielding the WWW suspends this coroutine until the download finishes.
			yield return www;
			
			if (www.error != null)
			{
				this.onFileLoadError(name);
			}
			else
			{
				this.onFileLoadOk( www.bytes );
			}   
		}
		
		public void loadSelectFile(string url ,string name ,string version )
		{
			isLoading = true;
			
			this.selectBundleName = name;
			this.selectBundleVersion = version;
			this.progression = 0f;

			ThemeData themeData = this;
	        Debug.Log("loadSelectFile: " + this.selectBundleName + " - "  + url);
            // System.Uri throws for a null or malformed url, and by then isLoading and the bundle
            // name are already set.
            System.Uri uri = new System.Uri(url);
            HTTPRequest request = new HTTPRequest(uri, (req, resp) =>
            { 
            	// Processing is ignored and states not listed change nothing, so isLoading is
            	// cleared only by the cache accepting the data, by an error status or by one of
            	// the three failure states.
            	switch (req.State)
			    {
			        case HTTPRequestStates.Processing:
			            break;	
			        case HTTPRequestStates.Finished:
			            byte[] data = (resp.Data);
			            if (resp.IsSuccess)
			                themeData.onFileLoadOk(data);
			            else
			                themeData.onFileLoadError(name);
			            break;
			        case HTTPRequestStates.Error:
			        case HTTPRequestStates.ConnectionTimedOut:
			        case HTTPRequestStates.TimedOut:
			            themeData.onFileLoadError(name);
			            break;
			    }
            } );
            // Progress goes through OnDownloadProgress into the same progression field the WWW
            // path uses.
            request.OnProgress += OnDownloadProgress;
            request.Send();
            
		}

		/// <summary>
		/// Only caches the bytes; loadThemeAssetPack must still be called to get themeInfo. The
		/// load ends either way, so a file the cache refuses can be downloaded again.
		/// </summary>
		public void onThemeFileLoadOk(byte[] data)
		{
			this.progression = 0f;
			isThemeLoading = false;
			
			if (CacheManager.instance.addFile(themeBundleName, data, themeBundleVersion))
			{
				hasThemeInfoPack = true;
				Debug.Log("onThemeFileLoadOk: " + themeBundleName );
			}
		}
		
		public bool loadThemeAssetPack()
		{
			// Reads the bundle cached by onThemeFileLoadOk using the same name and version pair.
			AssetBundle bundle = CacheManager.instance.getBundle(this.themeBundleName, this.themeBundleVersion);
			
			// Any earlier themeGameObject is overwritten here without being passed to killAsset;
			// unloadTheme is what releases it.
			themeGameObject = MainGame.instance.loadAssetBundle(this, bundle);
			
			if (themeGameObject) 
			{
				// If the object exists but has no ThemeInfo, themeInfo becomes null and the method
				// returns false. If no object was created, the previous themeInfo is left in
				// place.
				themeInfo = themeGameObject.GetComponent<ThemeInfo>();

				if(themeInfo != null )
				{
					return true;
				}
			}
			
			return false;
		}

		public void unloadTheme()
		{
			// Checks with Unity's bool conversion, so an object that is already destroyed is not
			// passed to killAsset again.
			if(themeGameObject )
			{
				MainGame.instance.killAsset( themeGameObject );
				themeGameObject = null;
			}
			
			// Clearing themeInfo makes hasThemeInfo false and makes the Theme accessors throw. The
			// cached bundle and hasThemeInfoPack remain, so loadThemeAssetPack can rebuild the
			// theme without downloading it again.
			themeInfo = null;
		}

		public void onThemeFileLoadError(string name)
		{
			isThemeLoading = false;
		}

		public IEnumerator loadThemeFileWWW( )
		{
			// Starts the same way as loadSelectFileWWW but is driven entirely by the themeBundle*
			// fields, so it takes no arguments.
			this.progression = 0f;
			
			isThemeLoading = true;
			
			Debug.Log("loadThemeFile: " + this.themeBundleName + " - "  + this.themeBundleUrl);
			WWW www = new WWW(this.themeBundleUrl);
			MainGame.instance.StartCoroutine(this.ShowProgress(www));
			yield return www;
			
			if (www.error != null)
			{
				// There is no name parameter in this method, so name here is the theme's config
				// name property.
				this.onThemeFileLoadError(name);
			}
			else
			{
				this.onThemeFileLoadOk( www.bytes );
			}   
		}
		
		public void loadThemeFile( )
		{
			// Unlike the WWW path, progression is not reset here before the request starts.
			isThemeLoading = true;
			
			ThemeData themeData = this;
            System.Uri uri = new System.Uri(this.themeBundleUrl);
            HTTPRequest request = new HTTPRequest(uri, (req, resp) =>
            { 
            	switch (req.State)
			    {
			        case HTTPRequestStates.Processing:
			            break;	
			        case HTTPRequestStates.Finished:
			            byte[] data = (resp.Data);
			            if (resp.IsSuccess)
			                themeData.onThemeFileLoadOk(data);
			            else
			                themeData.onThemeFileLoadError(name);
			            break;
			        case HTTPRequestStates.Error:
			        case HTTPRequestStates.ConnectionTimedOut:
			        case HTTPRequestStates.TimedOut:
						// A failed request may have no response at all, so the status code is
						// logged only when one exists.
						if (resp != null)
							Debug.Log(resp.StatusCode);
			            themeData.onThemeFileLoadError(name);
			            break;
			    }
            } );
            request.OnProgress += OnDownloadProgress;
            request.Send();
		}

////////////////////////////
///
///  Select Accessor
///
////////////////////////////
		public Sprite cover
		{
			// Each property in this section reads selectInfo directly and throws
			// NullReferenceException when no select info is loaded.
			get { return selectInfo.cover; }
		}
		
		public bool logo
		{
			get { return selectInfo.logo; }
		}
		
		public Sprite mainIcon
		{
			get { return selectInfo.mainIcon; }
		}

		public Sprite lockedIcon
		{
			get { return selectInfo.lockedIcon; }
		}

		public Sprite challengeIcon
		{
			get { return selectInfo.challengeIcon; }
		}

		public Sprite animationIcon
		{
			get { return selectInfo.animationIcon; }
		}
		
		public Sprite stickerIcon
		{
			get { return selectInfo.stickerIcon; }
		}
		
		public Sprite winIcon
		{
			get { return selectInfo.winIcon; }
		}
		
		public Sprite soundIcon
		{
			get { return selectInfo.soundIcon; }
		}

		public Sprite[] cardBackIcons
		{
			get { return  selectInfo.cardBackIcons; }
		}
		
		public Sprite[] backgroundIcons
		{
			get { return  selectInfo.backgroundIcons; }
		}
		
		public Color uiTextColor
		{
			get { return  selectInfo.uiTextColor; }
		}

////////////////////////////
///
///  Theme Accessor
///
////////////////////////////
		public AudioClip music
		{
			// Each member in this section reads themeInfo directly, so it throws after unloadTheme
			// or before loadThemeAssetPack has succeeded.
			get { return themeInfo.music; }
		}
		public AudioClip winSnd
		{
			get { return themeInfo.winSnd; }
		}
		public AudioClip undoSnd
		{
			get { return themeInfo.undoSnd; }
		}
		public AudioClip loseSnd
		{
			get { return themeInfo.loseSnd; }
		}
		public TextAsset[] stickerData
		{
			get { return themeInfo.stickerData; }
		}
		public GameObject[] animations
		{
			get { return themeInfo.animations; }
		}
		public Sprite pileSpace
		{
			get { return themeInfo.pileSpace; }
		}
		public Sprite refresh
		{
			get { return themeInfo.refresh; }
		}
		public Sprite noTurnsLeft
		{
			get { return themeInfo.noTurnsLeft; }
		}
		public bool backgroundAnchorTop
		{
			get { return themeInfo.backgroundAnchorTop; }
		}
		public Sprite getCardBase(Card card)
		{
			return themeInfo.getCardBase(card);
		}
		public Color getCardColor(Card card)
		{
			return themeInfo.getCardColor(card);
		}
		public Sprite getCardValue(Card card)
		{
			return themeInfo.getCardValue(card);
		}
		public Sprite getCardBack(int index=0)
		{
			return themeInfo.getCardBack(index);
		}
		public Sprite getBackground(int index=0)
		{
			return themeInfo.getBackground(index);
		}
		public Sprite getBackgroundLandscape(int index=0)
		{
			return themeInfo.getBackgroundLandscape(index);
		}

		public IDictionary<string , object > winAnimsUnlocked()
		{
			// Matches the config's unlock entries against the ids in the stored unlock record for
			// this theme's name, and returns the first config entry of type "winAnims" whose id is
			// in that record. For example, config unlocks
			// [{type:"sounds",id:1},{type:"winAnims",id:2}] and a stored list [2] return the id 2
			// entry. Without a record or a stored list, the result is null.
			List<object> unlocks = getUnlocks();
			
			IDictionary<string,object> unlock = ThemeUnlockState.getThemeUnlock(name);
			
			if( unlock != null )
			{
				List<object> unlocksUnlocked = GSDataUtils.GetArray(unlock as Dictionary<string,object>, "unlocks", null);
				
				if( unlocksUnlocked != null  )
				{
					for( int j =0; j < unlocks.Count; j++ )
					{
						IDictionary<string, object> unlockObj = unlocks[j] as Dictionary<string, object>;
						string type = Data.Opt<string>(unlockObj, "type", null);
						
						if( type == "winAnims" ) 
						{
							for( int k=0; k < unlocksUnlocked.Count;k ++ )
							{
								// Convert.ToInt32 lets the stored ids be any numeric type the
								// deserializer produced. A config entry that has no id is treated
								// as 0.
								if ( Convert.ToInt32( unlocksUnlocked[k] ) == Data.Opt<int>(unlockObj, "id" ,0 ) )
								{
									return unlockObj;
								}
							}
						}
					}
				}
			}
			
			return null;
		}

		public IDictionary<string , object > soundsUnlocked()
		{
			// Uses the same scan as winAnimsUnlocked, but looks for entries of type "sounds".
			List<object> unlocks = getUnlocks();
			
			IDictionary<string,object> unlock = ThemeUnlockState.getThemeUnlock(name);
			
			if( unlock != null )
			{
				List<object> unlocksUnlocked = GSDataUtils.GetArray(unlock as Dictionary<string,object>, "unlocks", null);
				
				if( unlocksUnlocked != null  )
				{
					for( int j =0; j < unlocks.Count; j++ )
					{
						IDictionary<string, object> unlockObj = unlocks[j] as Dictionary<string, object>;
						string type = Data.Opt<string>(unlockObj, "type", null);
						
						if( type == "sounds" ) 
						{
							for( int k=0; k < unlocksUnlocked.Count;k ++ )
							{
								if ( Convert.ToInt32( unlocksUnlocked[k] ) == Data.Opt<int>(unlockObj, "id" ,0 ) )
								{
									return unlockObj;
								}
							}
						}
					}
				}
			}
			
			return null;
		}

		public IDictionary<string , object > challengesUnlocked()
		{
			// Uses the same scan as winAnimsUnlocked, but looks for entries of type "challenges".
			List<object> unlocks = getUnlocks();
			
			IDictionary<string,object> unlock = ThemeUnlockState.getThemeUnlock(name);
			
			if( unlock != null )
			{
				List<object> unlocksUnlocked = GSDataUtils.GetArray(unlock as Dictionary<string,object>, "unlocks", null);
				
				if( unlocksUnlocked != null  )
				{
					for( int j =0; j < unlocks.Count; j++ )
					{
						IDictionary<string, object> unlockObj = unlocks[j] as Dictionary<string, object>;
						string type = Data.Opt<string>(unlockObj, "type", null);
						
						if( type == "challenges" ) 
						{
							for( int k=0; k < unlocksUnlocked.Count;k ++ )
							{
								if ( Convert.ToInt32( unlocksUnlocked[k] ) == Data.Opt<int>(unlockObj, "id" ,0 ) )
								{
									return unlockObj;
								}
							}
						}
					}
				}
			}
			
			return null;
		}
		
		public IDictionary<string , object > stickersUnlocked()
		{
			// Uses the same scan as winAnimsUnlocked, but looks for entries of type "stickers".
			List<object> unlocks = getUnlocks();
			
			IDictionary<string,object> unlock = ThemeUnlockState.getThemeUnlock(name);
			
			if( unlock != null )
			{
				List<object> unlocksUnlocked = GSDataUtils.GetArray(unlock as Dictionary<string,object>, "unlocks", null);
				
				if( unlocksUnlocked != null  )
				{
					for( int j =0; j < unlocks.Count; j++ )
					{
						IDictionary<string, object> unlockObj = unlocks[j] as Dictionary<string, object>;
						string type = Data.Opt<string>(unlockObj, "type", null);
						
						if( type == "stickers" ) 
						{
							for( int k=0; k < unlocksUnlocked.Count;k ++ )
							{
								if ( Convert.ToInt32( unlocksUnlocked[k] ) == Data.Opt<int>(unlockObj, "id" ,0 ) )
								{
									return unlockObj;
								}
							}
						}
					}
				}
			}
			
			return null;
		}

		public IDictionary<string , object > animationsUnlocked()
		{
			// Uses the same scan as winAnimsUnlocked, but looks for entries of type "animations".
			List<object> unlocks = getUnlocks();
			
			IDictionary<string,object> unlock = ThemeUnlockState.getThemeUnlock(name);
			
			if( unlock != null )
			{
				List<object> unlocksUnlocked = GSDataUtils.GetArray(unlock as Dictionary<string,object>, "unlocks", null);
				
				if( unlocksUnlocked != null  )
				{
					for( int j =0; j < unlocks.Count; j++ )
					{
						IDictionary<string, object> unlockObj = unlocks[j] as Dictionary<string, object>;
						string type = Data.Opt<string>(unlockObj, "type", null);
						
						if( type == "animations" ) 
						{
							for( int k=0; k < unlocksUnlocked.Count;k ++ )
							{
								if ( Convert.ToInt32( unlocksUnlocked[k] ) == Data.Opt<int>(unlockObj, "id" ,0 ) )
								{
									return unlockObj;
								}
							}
						}
					}
				}
			}
			
			return null;
		}

		public IDictionary<string , object > getChallengeData()
		{
			// The challenge data is looked up by the config name, just as the unlock records are.
			return ThemeChallenges.getChallengeData( name );
		}
		
	}
}
