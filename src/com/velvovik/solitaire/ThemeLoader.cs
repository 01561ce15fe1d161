using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

namespace com.velvovik.solitaire {
	public class ThemeLoader {

		public delegate void OnFileLoadOk (byte[] data, string name, string md5);
		public delegate void OnFileLoadProgress (string name, float percent);
		public delegate void OnFileLoadError (string name);

		private static ThemeLoader _instance;

		public static ThemeLoader instance {
			get {
				if (_instance == null) {
					_instance = new ThemeLoader ();
				}
				return _instance;
			}
		}

		private List<data.theme.ThemeData> themes = new List<data.theme.ThemeData> ();
		public List<data.theme.ThemeData> getThemes {
			get {
				return themes;
			}
		}

		private List<data.theme.ThemeData> displayOrderThemes = new List<data.theme.ThemeData> ();
		public List<data.theme.ThemeData> getThemeByDisplayOrder {
			get {
				return displayOrderThemes;
			}
		}

		public data.theme.ThemeData curTheme;
		public int curThemeIndex;

		private ThemeLoader () {
		}

		public data.theme.ThemeData getTheme(string name){
			for(int i=0;i<themes.Count;i++){
				if(themes[i].name == name){
					return themes[i];
				}
			}
			return null;
		}

		public void loadThemes(List<data.theme.ThemeEmbed> embedThemes) {
			Debug.Log("loadThemes");
			List<object> themeConfig = data.state.ThemeConfig.themes;
			for(int i=0;i<themeConfig.Count;i++) {
				IDictionary<string, object> theme = themeConfig[i] as IDictionary<string, object>;
				string name = gs.data.Data.Opt<string>(theme, "name", null);
				bool hasEmbed = false;
				for(int em=0;em<embedThemes.Count && !hasEmbed;em++){
					data.theme.ThemeEmbed t = embedThemes[em];
					if(t != null && name == t.themeName){
						themes.Add(new data.theme.ThemeData(theme, t.selectInfo, t.themeInfo));
						hasEmbed = true;
					}
				}
				if(!hasEmbed){
					themes.Add(new data.theme.ThemeData(theme, null, null));
				}
			}
			sortThemes();
			processThemeDLC();
		}

		public void updateThemes(){
			if(!soliatire.SolitaireClient.instance.isConnected){
				return;
			}
			List<object> themeConfig = data.state.ThemeConfig.themes;
			for(int i=0;i<themeConfig.Count;i++) {
				IDictionary<string, object> theme = themeConfig[i] as IDictionary<string, object>;
				string name = gs.data.Data.Opt<string>(theme, "name", null);
				bool doUpdate = false;
				for(int t=0;t<themes.Count && !doUpdate;t++){
					data.theme.ThemeData theData = themes[t];
					if(theData != null && name == theData.name){
						doUpdate = true;
					}
				}
				if(!doUpdate){
					themes.Add(new data.theme.ThemeData(theme, null, null));
				}
			}
			sortThemes();
			processThemeDLC();
		}

		private void sortThemes(){
			displayOrderThemes = new List<data.theme.ThemeData> (themes);
			themes.Sort (delegate(data.theme.ThemeData t1, data.theme.ThemeData t2) {
				if (t1.index < t2.index) {
					return -1;
				} else if (t1.index > t2.index) {
					return 1;
				} else {
					return 0;
				}
			});
			displayOrderThemes.Sort (delegate(data.theme.ThemeData t1, data.theme.ThemeData t2) {
				if (t1.displayOrder < t2.displayOrder) {
					return -1;
				} else if (t1.displayOrder > t2.displayOrder) {
					return 1;
				} else {
					return 0;
				}
			});
		}

		private void processThemeDLC() {
			IDictionary<string, object> solitaireConfig = soliatire.SolitaireClient.instance.config;
			if (solitaireConfig.ContainsKey ("dlc")) {
				IDictionary<string, object> dlc = gs.data.Data.Opt<IDictionary<string, object>> (solitaireConfig, "dlc", null);
				if (dlc != null) {
					if (dlc.ContainsKey ("files")) {
						string baseUrl = gs.data.Data.Opt<string> (dlc, "baseUrl", null);
						List<object> files = QuameVio.PandaPop.GS2.GSDataUtils.GetArray (dlc as Dictionary<string, object>, "files", null);
						for (int i = 0; i < files.Count; i++) {
							IDictionary<string, object> fileInfo = files [i] as Dictionary<string, object>;
							if (fileInfo != null) {
								string type = gs.data.Data.Opt<string> (fileInfo, "type", null);
								if(type == "selectInfo" || type == "select"){
									loadSelectInfo(fileInfo, baseUrl);
								}else if(type == "theme"){
									loadThemeInfo(fileInfo, baseUrl);
								}
							}
						}
					}
				}
			}
		}

		private void loadThemeInfo(IDictionary<string, object> fileInfo, string baseUrl) {
			for(int i=0;i<themes.Count;i++){
				data.theme.ThemeData theme = themes [i];
				if (theme.name != "main") {
					string fileName = gs.data.Data.Opt<string> (fileInfo, "name", null);
					string fileVersion = gs.data.Data.Opt<string> (fileInfo, "version", null);

					if (gs.data.Data.Opt<string> (fileInfo, "theme", null) == theme.name) {
						string fileUrl = baseUrl + "/";
						#if UNITY_EDITOR
						string platForm    = "Editor";
						#elif UNITY_IPHONE
						string platForm   = "iOS";
						fileUrl = fileUrl + "ios/themes/";
						#elif UNITY_ANDROID
						string platForm  = "Android";
						fileUrl = fileUrl + "android/themes/";
						#elif UNITY_WP8
						string platForm = "WP8";
						#endif
						fileUrl = fileUrl + fileVersion + "/" + fileName;
						if (fileInfo.ContainsKey ("md5")) {
							IDictionary<string, object> fileMd5 = gs.data.Data.Opt<IDictionary<string, object>> (fileInfo, "md5", null);
							if (fileMd5 != null) {
								if (fileMd5.ContainsKey (platForm)) {
									fileVersion = gs.data.Data.Opt<string> (fileMd5, platForm, null);
								}
							}
						}

						theme.themeBundleUrl = fileUrl;
						theme.themeBundleName = fileName;
						theme.themeBundleVersion = fileVersion;

						if (CacheManager.instance.hasFile (fileName, fileVersion)) {
							theme.hasThemeInfoPack = true;
						}
					}
				}
			}
		}

		private void loadSelectInfo(IDictionary<string, object> fileInfo, string baseUrl){
			for(int i=0;i<themes.Count;i++){
				data.theme.ThemeData theme = themes [i];
				if (!theme.hasSelectInfo) {
					string fileName = gs.data.Data.Opt<string> (fileInfo, "name", null);
					string fileVersion = gs.data.Data.Opt<string> (fileInfo, "version", null);

					if (gs.data.Data.Opt<string> (fileInfo, "theme", null) == theme.name) {
						string fileUrl = baseUrl + "/";
						#if UNITY_EDITOR
						string platForm    = "Editor";
						#elif UNITY_IPHONE
						string platForm   = "iOS";
						fileUrl = fileUrl + "ios/themes/";
						#elif UNITY_ANDROID
						string platForm  = "Android";
						fileUrl = fileUrl + "android/themes/";
						#elif UNITY_WP8
						string platForm = "WP8";
						#endif
						fileUrl = fileUrl + fileVersion + "/" + fileName;
						if (fileInfo.ContainsKey ("md5")) {
							IDictionary<string, object> fileMd5 = gs.data.Data.Opt<IDictionary<string, object>> (fileInfo, "md5", null);
							if (fileMd5 != null) {
								if (fileMd5.ContainsKey (platForm)) {
									fileVersion = gs.data.Data.Opt<string> (fileMd5, platForm, null);
								}
							}
						}

						if (soliatire.SolitaireClient.instance.isConnected && !CacheManager.instance.hasFile (fileName, fileVersion)) {
							theme.loadSelectFile (fileUrl, fileName, fileVersion);
						} else {
							theme.selectBundleName = fileName;
							theme.selectBundleVersion = fileVersion;
							theme.loadSelectAssetPack ();
						}
					}
				}
			}
		}

		public bool isThemeEmbed(string name){
			for (int i = 0; i < MainGame.instance.embedThemes.Count; i++) {
				data.theme.ThemeEmbed themeEmb = MainGame.instance.embedThemes [i];
				if (themeEmb != null && name == themeEmb.themeName && themeEmb.themeInfo != null) {
					return true;
				}
			}
			return false;
		}

		public void changeTheme(int theme){
			MainGame.instance.killWinAnimations ();
			if (curTheme != null && !isThemeEmbed(curTheme.name)) {
				curTheme.unloadTheme ();
			}
			if (theme >= themes.Count) {
				data.state.ThemeState.curTheme = 0;
			} else {
				data.state.ThemeState.curTheme = theme;
			}
			curThemeIndex = data.state.ThemeState.curTheme;
			curTheme = themes [data.state.ThemeState.curTheme];
			if (!isThemeEmbed (curTheme.name)) {
				if (!curTheme.loadThemeAssetPack ()) {
					curTheme.unloadTheme ();
					data.state.ThemeState.curTheme = 0;
					curThemeIndex = data.state.ThemeState.curTheme;
					curTheme = themes [data.state.ThemeState.curTheme];
				}
			}
			MainGame.instance.gameBoard.bindUI (true);
			utils.GameDictionary.instance.updateText ();
			MainGame.instance.stopMusic ();
			changeThemeMusic ();
			MainGame.instance.startAnimations ();
		}

		public void changeThemeMusic(){
			if (data.state.ThemeState.curTheme != 0 &&
				curTheme.soundsUnlocked ()!= null) {
				MainGame.instance.soundManager.winSound.clip = curTheme.winSnd;
				MainGame.instance.soundManager.loseSound.clip = curTheme.loseSnd;
				MainGame.instance.soundManager.undoSound.clip = curTheme.undoSnd;
			} else {
				MainGame.instance.soundManager.winSound.clip = MainGame.instance.soundManager.winClip;
				MainGame.instance.soundManager.loseSound.clip = MainGame.instance.soundManager.loseClip;
				MainGame.instance.soundManager.undoSound.clip = MainGame.instance.soundManager.undoClip;
			}
			MainGame.instance.playMusic ();
		}

		public bool checkUnlocks() {
			data.theme.ThemeData theme;
			List<object> newUnlocks = new List<object> ();
			for (int t = 0; t < themes.Count; t++) {
				theme = themes [t];
				if (theme.name != "main" && theme.hasSelectInfo) {
					IDictionary<string, object> themeUnlock = data.state.ThemeUnlockState.getThemeUnlock (theme.name);
					if (themeUnlock != null) {
						List<object> unlockedItems = QuameVio.PandaPop.GS2.GSDataUtils.GetArray (themeUnlock as Dictionary<string, object>, "unlocks", null);
						List<object> unlocks = theme.getUnlocks ();
						int itemsLeft = 0;
						if (unlockedItems != null) {
							for (int i = 0; i < unlocks.Count; i++) {
								bool isAvailable = false;
								if (gs.data.Data.Opt<bool> (unlocks [i], "available", false)) {
									isAvailable = true;
								} else if (unlockedItems != null) {
									for (int j = 0; j < unlockedItems.Count; j++) {
										if (System.Convert.ToInt32 (unlockedItems [j]) == i) {
											isAvailable = true;
										}
									}
								}
								if (!isAvailable) {
									itemsLeft++;
								}
							}
						}

						if (unlockedItems == null || itemsLeft > 0) {
							newUnlocks.Add (theme);
						}

					} else {
						newUnlocks.Add (theme);
					}
				}
			}
			if (newUnlocks.Count > 0) {
				return true;
			}
			return false;
		}

		public IDictionary<string, object> getUnlockedItem(out data.theme.ThemeData itemTheme) {
			bool isAvailable = false;
			data.theme.ThemeData theme;
			List<data.theme.ThemeData> newUnlocks = new List<data.theme.ThemeData>();
			List<int> weights = new List<int>();
			itemTheme = null;

			int totalWeight = 0;
			for (int t = 0; t < themes.Count; t++) {
				theme = themes [t];
				if (theme.name != "main" && theme.hasSelectInfo) {
					IDictionary<string, object> themeUnlock = data.state.ThemeUnlockState.getThemeUnlock (theme.name);
					if (themeUnlock != null) {
						List<object> unlocks = theme.getUnlocks ();
						List<object> unlockedItems = QuameVio.PandaPop.GS2.GSDataUtils.GetArray (themeUnlock as Dictionary<string, object>, "unlocks", null);
						int itemsLeft = 0;
						if (unlockedItems != null) {
							for (int i = 0; i < unlocks.Count; i++) {
								isAvailable = false;
								if (gs.data.Data.Opt<bool> (unlocks [i], "available", false)) {
									isAvailable = true;
								} else if (unlockedItems != null) {
									for (int j = 0; j < unlockedItems.Count; j++) {
										if (System.Convert.ToInt32 (unlockedItems [j]) == i) {
											isAvailable = true;
										}
									}
								}
								if (!isAvailable) {
									itemsLeft++;
								}
							}
						}

						if (unlockedItems == null || itemsLeft > 0) {
							newUnlocks.Add (theme);
							totalWeight += data.state.CoinRewardsConfig.themeWeight;
							weights.Add (data.state.CoinRewardsConfig.themeWeight);
						}

					} else {
						weights.Add (1);
						newUnlocks.Add (theme);
						totalWeight += 1;
					}
				}
			}

			if (newUnlocks.Count > 0) {
				int randomWeight = Random.Range (0, totalWeight);
				while (randomWeight >= weights[0] && weights.Count > 1) {
					randomWeight -= weights [0];
					weights.RemoveAt (0);
					newUnlocks.RemoveAt (0);
				}

				itemTheme = theme = newUnlocks [0];
				List<object> unlocks = theme.getUnlocks ();
				IDictionary<string, object> themeUnlockState = data.state.ThemeUnlockState.getThemeUnlock (theme.name);
				if (themeUnlockState == null) {
					themeUnlockState = new Dictionary<string, object> ();
					gs.data.Data.Set<bool> (themeUnlockState, "unlocked", true);
					gs.data.Data.Set<List<object>> (themeUnlockState, "unlocks", new List<object> ());
					gs.data.Data.Set<IDictionary<string, object>> (data.state.ThemeUnlockState.themeState, theme.name, themeUnlockState);
					data.state.ThemeUnlockState.save(false);
					Dictionary<string, object> optionList=     new Dictionary<string, object> ();
					optionList["item_id"]=                     "THEME_UNLOCKED_"+theme.name;
					optionList["room_id"] = data.state.UserState.boxesOpened;
					optionList["level_cd"] = instance.curTheme.index;
					soliatire.SolitaireClient.instance.TrackEvent ("APP_ITEM_CLICKED", optionList);
					MainGame.instance.saveUnlockedStickerInfo();
					return null;
				} else {
					List<object> unlockedItems = QuameVio.PandaPop.GS2.GSDataUtils.GetArray (themeUnlockState as Dictionary<string, object>, "unlocks", null);
					if (unlockedItems == null) {
						unlockedItems = new List<object> ();
						gs.data.Data.Set<List<object>> (themeUnlockState, "unlocks", unlockedItems);
					}

					List<int> itemsLeft = new List<int>();
					for (int i = 0; i < unlocks.Count; i++) {
						isAvailable = false;
						if (gs.data.Data.Opt<bool> (unlocks [i], "available", false)) {
							isAvailable = true;
						} else if (unlockedItems != null) {
							for (int j = 0; j < unlockedItems.Count; j++) {
								if (System.Convert.ToInt32 (unlockedItems [j]) == i) {
									isAvailable = true;
								}
							}
						}
						if (!isAvailable) {
							itemsLeft.Add(i);
						}
					}

					int newItemInd = Random.Range (0, itemsLeft.Count);
					int newItem = itemsLeft [newItemInd];
					unlockedItems.Add (newItem);
					data.state.ThemeUnlockState.save (false);
					IDictionary<string, object> unlockItem = unlocks [newItem] as Dictionary<string, object>;
					Dictionary<string, object> optionList=     new Dictionary<string, object> ();
					optionList["item_id"]=                     "ITEM_UNLOCKED_"+gs.data.Data.Opt<string>(unlockItem,"type",null)+"_"+gs.data.Data.Opt<string>(unlockItem,"name",null);
					optionList["room_id"] = data.state.UserState.boxesOpened;
					optionList["level_cd"] = instance.curTheme.index;
					soliatire.SolitaireClient.instance.TrackEvent ("APP_ITEM_CLICKED", optionList);
					MainGame.instance.saveUnlockedStickerInfo();
					return unlockItem;
				}
			}
			return null;
		}

	}
}
