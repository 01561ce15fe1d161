/*
 * Drives a theme browser screen that shows one theme at a time and rebuilds its item icons
 * whenever the shown theme, its unlock state or the active theme changes. The button handlers for
 * navigation, unlock, download, use and per-item buy, info and use each change state held in
 * ThemeState, ThemeUnlockState or UserState, then call updateImages. updateImages clears and
 * re-creates the icons, picks one status block and refreshes the buy-all button. While
 * isDownloading is set, Update polls the shown theme and calls updateImages once its info pack
 * arrives, which clears the flag. open activates the screen and sets curTheme; close hides it and
 * destroys the icons.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

using gs;
using gs.data;

using QuameVio.PandaPop.GS2;

using GameAnalyticsSDK;

using com.velvovik.soliatire;
using com.velvovik.solitaire.data.state;
using com.velvovik.solitaire.data.theme;
using com.velvovik.solitaire.utils;

namespace com.velvovik.solitaire.ui {

        /// <summary>
        /// Theme browser screen: shows one theme at a time (curTheme indexes
        /// ThemeLoader.instance.getThemes), rebuilds its item icons on every change, and handles
        /// unlock, download, use and item purchases.
        /// </summary>
        public class UIThemeSelect : MonoBehaviour {

                private const int TEMP_THEME_PRICE = 850;

                /// <summary>
                /// Also gates the Escape shortcut in Update, which acts only while this button is
                /// active in the hierarchy; OnClose makes it non-interactable and open turns it
                /// back on.
                /// </summary>
                public Button closeBtn;
                /// <summary>
                /// panel is the main content, scaled and fitted in Start on tablets and moved down
                /// on tall phones; ad is scaled only horizontally on tablets.
                /// </summary>
                public GameObject panel, ad;

                /// <summary>
                /// Reset to the top (1.0) by open and by every theme change; open may move it to
                /// the bottom (0.0) so a rewarded item is visible.
                /// </summary>
                public ScrollRect scrollRect;

                public Text themeName;

                /// <summary>
                /// locked, download and inUse are status blocks, of which updateImages turns on at
                /// most one, with useTheme as the fourth; downloadProgress shows the theme's
                /// progression as its fillAmount; leftBtn and rightBtn are tinted with the theme's
                /// text colour.
                /// </summary>
                public Image themeBack, download, downloadProgress, locked, inUse, leftBtn, rightBtn;
                public Text lockedText, inUseText, useText;

                /// <summary>
                /// useTheme is the status block for a downloaded theme that is not the active one,
                /// and its child transforms are what tweenSelectButton pulses.
                /// </summary>
                public Button downloadBtn, useTheme, useThemeHidden;

                /// <summary>
                /// Parent of every ThemeItem instance created in updateImages.
                /// </summary>
                public GameObject container;

                /// <summary>
                /// Holds the icons in display order, one per entry of the theme's unlocks.
                /// clearIcons empties it before each rebuild, so index i in updateImages always
                /// refers to the i-th sorted item.
                /// </summary>
                private List<UIThemeIcon> icons = new List<UIThemeIcon>();

                /// <summary>
                /// Index into ThemeLoader.instance.getThemes of the theme being shown. It can
                /// differ from ThemeState.curTheme, the theme in use, and comparing the two decides
                /// between use and in-use and whether items can be used.
                /// </summary>
                public int curTheme = 0;

                /// <summary>
                /// True while Update should poll the shown theme's download. OnDownload sets it,
                /// and so does updateImages when the theme is already loading; every updateImages
                /// call clears it first.
                /// </summary>
                public bool isDownloading = false;

                /// <summary>
                /// Shows theme.cost, the whole-theme price that OnBuyTheme charges.
                /// </summary>
                public Text cost;

                /// <summary>
                /// Visible only while AllThemeElementsPurchased returns false; see
                /// UpdateBuyAllState.
                /// </summary>
                public GameObject buttonBuyAll;
                
                /// <summary>
                /// The four status blocks, slid 150 units left while the buy-all button shows and
                /// returned to their origin when it hides.
                /// </summary>
                public RectTransform _contentActiveThemePosition;
                public RectTransform _contentUseThemePosition;
                public RectTransform _contentDownloadPosition;
                public RectTransform _contentThemeLockedPosition;

                /// <summary>
                /// Tablet layout: scales the panel and ad, then fits the panel between a top offset
                /// and a 120-unit bottom margin.
                /// </summary>
                private void Start() {
                        // The two branches test Utils.isPhone in opposite ways, so exactly one
                        // layout adjustment applies on a device.
                        if(!Utils.isPhone) {
                                RectTransform panelTransform = panel.GetComponent<RectTransform>();                                
                                panel.transform.localScale = MainGame.UIScale;

                                ad.transform.localScale = new Vector3 (MainGame.UIScale.x, 1, 1);
                                // The ad strip gets a fixed 640 by 90 size, and only its x scale
                                // follows MainGame.UIScale.
                                ad.GetComponent<RectTransform> ().sizeDelta = new Vector2 (640, 90);
                                
                                // A fixed content height, used only to derive the top offset
                                // below.
                                float contentHeight = 413;
                                // With a 413 content height: (320 - 206.5 - 90) / 0.7 = 33.57
                                // units top offset.
                                float screen_offset = (320 - contentHeight / 2.0f - 90.0f) / 0.7f;

                                float bottom_margin = 120;

                                // Only the y components of the offsets change; the panel keeps its
                                // horizontal offsets.
                                panelTransform.offsetMax = new Vector2(panelTransform.offsetMax.x, screen_offset);
                                panelTransform.offsetMin = new Vector2(panelTransform.offsetMin.x, -bottom_margin);
                        }
                        
                        if(Utils.isPhone)
                        {
							// Multiplying by 1d makes the division floating-point. For example, a
							// 1080 by 2400 screen gives 2.22, which is above the 2.1 threshold. A
							// 1080 by 1920 screen gives 1.78 and keeps the default layout.
							double screenRatio = ((1d * Screen.height) / (1d * Screen.width));
							Debug.Log ("screenRatio: " + screenRatio);
							// Phones taller than 2.1 times their width move the panel down 100
							// units and drop its bottom inset.
							if (screenRatio > 2.1){

								Debug.Log("adjust position");
                                Vector3 panelPos = panel.transform.localPosition;
                                panelPos.y = -100;
                                panel.transform.localPosition = panelPos;

                                RectTransform panelTransform = panel.GetComponent<RectTransform>();

                                // Runs after the position change and puts the panel's bottom edge
                                // on its bottom anchor.
                                panelTransform.offsetMin = new Vector2(panelTransform.offsetMin.x, 0.0f);
							}                     
                        }
                }

                /// <summary>
                /// Runs every frame. It handles the Escape key and, while isDownloading is set,
                /// mirrors the shown theme's load state in the download block.
                /// </summary>
                private void Update() {
                        // Escape behaves like pressing the close button, including hiding the
                        // tutorial and showing the board's theme panel.
                        if(closeBtn.gameObject.activeInHierarchy && Input.GetKeyUp(KeyCode.Escape)) {
                                OnClose();
                        }

                        if(isDownloading) {
                                // Polls the download every frame; once the info pack is present
                                // the whole screen is rebuilt.
                                ThemeData theme = ThemeLoader.instance.getThemes[curTheme];

                                // This branch reads isThemeLoading, while updateImages reads
                                // isLoading when it decides whether to resume polling.
                                if(!theme.hasThemeInfoPack) {
                                        download.gameObject.SetActive(true);
                                        downloadBtn.gameObject.SetActive(false);
                                        downloadProgress.gameObject.SetActive(false);

                                        // Shows progress while the file loads and the retry button
                                        // once loading has stopped without a pack.
                                        if(theme.isThemeLoading) {
                                                downloadProgress.gameObject.SetActive(true);
                                                downloadProgress.fillAmount = theme.progression;
                                        } else {
                                                downloadBtn.gameObject.SetActive(true);
                                        }
                                } else {
                                        // updateImages resets isDownloading to false and, now that
                                        // the pack is present, shows use or in-use instead of the
                                        // download block, so polling ends with this frame.
                                        updateImages();
                                }
                        }

                }

                /// <summary>
                /// Opens the screen on a theme. A reward with an "id" and "type" pulses that item's
                /// icon; otherwise the use button is pulsed and the tutorial step shown.
                /// </summary>
                public void open(int themeId, IDictionary<string, object> reward = null) {
                        gameObject.SetActive(true);

                        // Re-enables the close button that OnClose made non-interactable.
                        closeBtn.interactable = true;

                        // themeId must be a valid index into getThemes, because updateImages
                        // indexes the list with it directly.
                        curTheme = themeId;

                        
                        updateImages();

                        // Runs after updateImages, so the freshly built icons start scrolled to
                        // the top.
                        scrollRect.verticalNormalizedPosition = 1.0f;
                        
						if (reward != null) {
							Transform target = null;
							// The code below treats -1 and an empty string as absent values. If
							// either one is absent, the icon search is skipped and
							// tweenSelectButton runs instead.
							int id = Data.Opt (reward, "id", -1);
							string type = Data.Opt (reward, "type", string.Empty);
							if (id != -1 && type != string.Empty) {
								// Matches on the "id" stored in each icon's data. Icons are in
								// sorted display order, and the first match wins.
								for (int i = 0; i < icons.Count; i++) {
									if (Data.Opt(icons[i].data, "id", -1) == id) {
										target = icons [i].icon.transform;
										break;
									}							
								}
							}
							// With a reward but no matching icon, the use button is pulsed
							// instead. When open is called without any reward, nothing is pulsed
							// and no tutorial step is shown.
							if (target != null) {
								// Items below the top of the list scroll the view to the bottom so
								// the pulsed icon is visible.
								if(target.parent.localPosition.y < 0) {
									scrollRect.verticalNormalizedPosition = 0.0f;
								}
								tweenGameObject (target);
							} else {
								tweenSelectButton ();
							}
						}
                }

                /// <summary>
                /// Shows the THEME_SELECT tutorial step and pulses each direct child of the use
                /// button, not the button itself.
                /// </summary>
                private void tweenSelectButton() {
                        // TUTORIAL 
                        UITutorialManager.instance.showStep("THEME_SELECT");

						foreach (Transform t in useTheme.gameObject.transform) {
							tweenGameObject (t);
                        }
                }

                /// <summary>
                /// Scales to 1.5 times and back over 0.25 s each way; cancelling earlier tweens
                /// first keeps a repeated pulse from leaving the object scaled up.
                /// </summary>
                private void tweenGameObject(Transform tweeny) {
                        if(tweeny == null)
                                return;
                                                                        
                        float fDuration = .25f;
                        // Cancels every LeanTween running on this object before starting,
                        // including the pending return half of an earlier pulse.
                        LeanTween.cancel (tweeny.gameObject);
                        
                        // The start scale is captured before the tween so the return goes to it.
                        Vector3 scaleCur = tweeny.localScale;
                        // For example, a start scale of (1, 1, 1) gives a target of (1.5, 1.5,
                        // 1.5), and the second tween brings it back to (1, 1, 1).
                        Vector3 newScale = new Vector3 (scaleCur.x * 1.5f, scaleCur.y * 1.5f, scaleCur.z * 1.5f);
                        
                        // The shrink tween starts from the completion callback, so a full pulse
                        // lasts 0.5 s.
                        LeanTween.scale (tweeny.gameObject, newScale, fDuration).setEase (LeanTweenType.linear).setOnComplete (() => {
                                LeanTween.scale (tweeny.gameObject, scaleCur, fDuration).setEase (LeanTweenType.linear);
                        });
                }

                /// <summary>
                /// Hides the screen and destroys its icons. Unlike OnClose, it leaves the tutorial,
                /// the close button and the board's theme panel as they are.
                /// </summary>
                public void close() {
                        gameObject.SetActive(false);
                        clearIcons();
                }

                /// <summary>
                /// Destroys every created icon so updateImages can rebuild the list from index 0.
                /// </summary>
                private void clearIcons() {
                        // Removes the icons from the front and destroys each GameObject. Unity's
                        // Destroy takes effect at the end of the frame, but the list is empty as
                        // soon as this loop ends.
                        while(icons.Count > 0) {
                                UIThemeIcon icon = icons[0];
                                icons.RemoveAt(0);
                                Destroy(icon.gameObject);
                                icon = null;
                        }
                }

                /// <summary>
                /// Handler for the close button and the Escape key: it hides the tutorial, disables
                /// the close button, closes the screen, shows the board's theme panel again and
                /// plays a click.
                /// </summary>
                public void OnClose() {
                        UITutorialManager.instance.hide();

                        // Disabling the button also turns off the Escape path in Update until open
                        // re-enables it.
                        closeBtn.interactable = false;
                        close();

                        MainGame.instance.gameBoard.showAllThemePanel(true);

                        MainGame.instance.gameData.playClick();
                }

                /// <summary>
                /// Makes the shown theme the active one, but only if it has an unlock state.
                /// </summary>
                public void OnUse() {
                        UITutorialManager.instance.hide();

                        // The unlock state is looked up by theme name here, by list index in
                        // OnBuyItem and updateImages.
                        ThemeData theme = ThemeLoader.instance.getThemes[curTheme];

                        // A theme with no unlock state is locked; only a tooltip is shown.
                        if(ThemeUnlockState.getThemeUnlock(theme.name) == null) {
                                MainGame.instance.gameBoard.showToopTip(GameDictionary.instance.getKey(theme.title), GameDictionary.instance.getKey("TOOLTIP_THEME_LOCKED"));
                        } else {
                                // Switching theme resets the background and card back to the
                                // theme's defaults (index 0).
                                ThemeState.cardback = 0;
                                ThemeState.background = 0;

                                // changeTheme receives the list index. useTheme is hidden, and
                                // updateImages then picks the status block for the new state.
                                ThemeLoader.instance.changeTheme(curTheme);
                                useTheme.gameObject.SetActive(false);

                                updateImages();

                                if(theme != null) {
                                        Dictionary<string, object> gameDict = new Dictionary<string, object>();
                                        // For example, theme 3 named forest gives the item id
                                        // USE_THEME_3_forest.
                                        gameDict["item_id"] = "USE_THEME_" + curTheme + "_" + theme.name;
                                        gameDict["room_id"] = 0;
                                        gameDict["level_cd"] = 0;
                                        SolitaireClient.instance.TrackEvent("APP_ITEM_CLICKED", gameDict);
                                }

                                MainGame.instance.gameBoard.showUseTheme();
                        }
                }

                /// <summary>
                /// Starts loading the shown theme's file when the player is online and the theme is
                /// unlocked.
                /// </summary>
                public void OnDownload() {
                        // Without a connection, nothing is hidden and no download starts.
                        if(!SolitaireClient.instance.isConnected) {
                                MainGame.instance.gameBoard.showToopTip(string.Empty, GameDictionary.instance.getKey("TEXT_CONNECT_TO_WIFI"));
                                return;
                        }
                        
                        // The tutorial is hidden only once the connection check has passed.
                        UITutorialManager.instance.hide();

                        ThemeData theme = ThemeLoader.instance.getThemes[curTheme];

                        if(ThemeUnlockState.getThemeUnlock(theme.name) == null) {
                                MainGame.instance.gameBoard.showToopTip(GameDictionary.instance.getKey(theme.title), GameDictionary.instance.getKey("TOOLTIP_THEME_LOCKED"));
                        } else {
                                // Setting isDownloading hands progress display over to Update.
                                isDownloading = true;
                                downloadBtn.gameObject.SetActive(false);
                                // The load starts after isDownloading is set, so from the next
                                // frame Update shows its progress or, once loading stops without a
                                // pack, the retry button.
                                theme.loadThemeFile();
                        }
                }

                /// <summary>
                /// Buys the whole shown theme for theme.cost coins and marks every one of its items
                /// as owned.
                /// </summary>
                public void OnBuyTheme() {
                        ThemeData theme = ThemeLoader.instance.getThemes[curTheme];

                        // Not enough coins sends the player to the coin store; nothing is charged.
                        if(UserState.coins < theme.cost) {
                                MainGame.instance.gameBoard.profilePanel.OnCoinStore();
                        } else {
                                // Coins are deducted before the unlock state is written.
                                UserState.coins -= theme.cost;

                                #region v405 DataWrangling
                                // Buying the whole theme replaces any earlier "unlocks" list with
                                // a fresh one filled with every item id, so items bought one by
                                // one are kept only through this rebuild.
                                IDictionary<string, object> unlockState = ThemeUnlockState.getThemeUnlock(theme.name);
                                if (unlockState == null)
                                        unlockState = new Dictionary<string, object>();
                                // "unlocked" is set to true whether the state is new or already
                                // existed.
                                Data.Set(unlockState, "unlocked", true);
                                List<object> unlockArray = new List<object>();
                                Data.Set(unlockState, "unlocks", unlockArray);
                                // Stores the state under the theme's name in
                                // ThemeUnlockState.themeState.
                                Data.Set(ThemeUnlockState.themeState, theme.name, unlockState);
                                // Reads the list back from the state after it is stored, so the
                                // ids below go into the list the state holds.
                                unlockArray = GSDataUtils.GetArray(unlockState as Dictionary<string, object>, "unlocks");
                                List<object> themeUnlocks = theme.getUnlocks();
                                // Adds each item's "id", or 0 when it is missing, which is the
                                // value updateImages and AllThemeElementsPurchased search for. For
                                // example, a theme with five items ends with five ids in the list.
                                for (int i = 0; i < themeUnlocks.Count; i++)
                                        unlockArray.Add(Data.Opt(themeUnlocks[i], "id", 0));
                                #endregion

                                // After the save, updateImages finds every id, so the item icons
                                // show as owned and the buy-all button hides.
                                ThemeUnlockState.save(false);
                                updateImages();
                        }
                }

                /// <summary>
                /// Buys a single item. index is used as a position in theme.getUnlocks(), the
                /// unsorted list, not in the sorted icon order.
                /// </summary>
                public void OnBuyItem(int index) {
                        UITutorialManager.instance.hide();

                        ThemeData theme = ThemeLoader.instance.getThemes[curTheme];
                        List<object> unlocks = theme.getUnlocks();

                        #region v405 DataWrangling
                        IDictionary<string, object> unlockState = ThemeUnlockState.getThemeUnlock(curTheme);
                        IDictionary<string, object> newUnlock = unlocks[index] as Dictionary<string, object>;
                        // Reads the stored "unlocks" array; the null check further down handles a
                        // state that has none.
                        List<object> unlocked = GSDataUtils.GetArray(unlockState as Dictionary<string, object>, "unlocks");
                        #endregion

                        // For example, an item costing 200 with 150 coins in hand makes hasCoins
                        // false, and the tooltip branch runs.
                        int cost = Data.Opt(newUnlock, "cost", 0);
                        // A missing "cost" reads as 0, so such items are always affordable.
                        bool hasCoins = UserState.coins >= cost;

                        if(hasCoins) {

                                #region v405 DataWrangling
                                // A theme unlock state without an "unlocks" array gets an empty
                                // one attached before the ownership check.
                                if (unlocked == null) {
                                        unlocked = new List<object>();
                                        Data.Set(unlockState, "unlocks", unlocked);
                                }
                                #endregion

                                bool alreadyUnlocked = false;
                                if (unlocked != null) {
                                        for(int i = 0; i < unlocked.Count; i++) {
                                                // This compares stored entries with the item's
                                                // position in the theme's unlock list, while
                                                // updateImages and AllThemeElementsPurchased match
                                                // stored entries against the item's "id".
                                                if(Convert.ToInt32(unlocked[i]) == index) {
                                                        alreadyUnlocked = true;
                                                }
                                        }
                                }
                                
                                if(!alreadyUnlocked) {
                                        // The position is stored before saving and before the
                                        // coins are taken off.
                                        unlocked.Add(index);

                                        ThemeUnlockState.save(false);

                                        UserState.coins -= cost;
                                        // The achievement manager and both analytics events get
                                        // the same cost that was just deducted.
                                        AchievementManager.instance.spendCoins(cost);

                                        // For example, theme forest with a cardback item of index
                                        // 2 gives forest_cardback_2; a missing type leaves an
                                        // empty middle part, because C# joins a null string as
                                        // empty.
                                        string product = theme.name + "_" + Data.Opt(unlocks[index], "type", ( string ) null) + "_" + Data.Opt(unlocks[index], "index", 0);
                                        Dictionary<string, object> gameDict = new Dictionary<string, object>();
                                        // hc_bal is read after the deduction, so it reports the
                                        // new balance.
                                        gameDict["hc_bal"] = UserState.coins;
                                        gameDict["item_id"] = product;
                                        gameDict["amount"] = cost;
                                        gameDict["currency_cd"] = "coins";
                                        gameDict["item_qty"] = 1;
                                        gameDict["level_cd"] = 0;
                                        gameDict["round_id"] = UserState.gamesPlayed;
                                        SolitaireClient.instance.TrackEvent("GAME_ITEMBUY", gameDict);
                                        // Records the coins as a sink in GameAnalytics, with item
                                        // type theme and the product string as item id.
                                        GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "coins", cost, "theme", product);
                                }
                        } else {
                                // The not-enough-coins path reuses the mystery box title and
                                // message keys.
                                MainGame.instance.gameBoard.showToopTip(GameDictionary.instance.getKey("TOOLTIP_MYSTERYBOX_TITLE"), GameDictionary.instance.getKey("TOOLTIP_MYSTERYBOX_FULL"));
                        }

                        // Runs on every path, including a refused purchase and an item that was
                        // already owned.
                        updateImages();
                }

                /// <summary>
                /// Shows a tooltip with the item's localized name and a description chosen by its
                /// type. The item comes from ThemeConfig.getTheme, not from ThemeData.getUnlocks.
                /// </summary>
                public void OnInfoItem(int index) {
                        UITutorialManager.instance.hide();

                        #region v405 DataWrangling
                        IDictionary<string, object> theme = ThemeConfig.getTheme(curTheme);
                        List<object> unlocks = GSDataUtils.GetArray(theme as Dictionary<string, object>, "unlocks");
                        IDictionary<string, object> unlock = unlocks[index] as Dictionary<string, object>;
                        #endregion

                        // Only seven types are handled; any other type, or a missing one, shows no
                        // tooltip.
                        switch (Data.Opt(unlock, "type", ( string ) null)) {
                                case "background":
                                        MainGame.instance.gameBoard.showToopTip(GameDictionary.instance.getKey(Data.Opt(unlock, "name", ( string ) null)), GameDictionary.instance.getKey("TOOLTOP_ALT_BACKGROUND"));
                                        break;
                                case "cardback":
                                        MainGame.instance.gameBoard.showToopTip(GameDictionary.instance.getKey(Data.Opt(unlock, "name", ( string ) null)), GameDictionary.instance.getKey("TOOLTIP_ALT_CARDBACK"));
                                        break;
                                case "sounds":
                                        MainGame.instance.gameBoard.showToopTip(GameDictionary.instance.getKey(Data.Opt(unlock, "name", ( string ) null)), GameDictionary.instance.getKey("TOOLTIP_SOUNDS"));
                                        break;
                                case "animations":
                                        MainGame.instance.gameBoard.showToopTip(GameDictionary.instance.getKey(Data.Opt(unlock, "name", ( string ) null)), GameDictionary.instance.getKey("TOOLTIP_FX"));
                                        break;
                                case "stickers":
                                        MainGame.instance.gameBoard.showToopTip(GameDictionary.instance.getKey(Data.Opt(unlock, "name", ( string ) null)), GameDictionary.instance.getKey("TOOLTIP_STICKERS"));
                                        break;
                                case "winAnims":
                                        MainGame.instance.gameBoard.showToopTip(GameDictionary.instance.getKey(Data.Opt(unlock, "name", ( string ) null)), GameDictionary.instance.getKey("TOOLTIP_WIN_ANIM"));
                                        break;
                                case "challenges":
                                        MainGame.instance.gameBoard.showToopTip(GameDictionary.instance.getKey(Data.Opt(unlock, "name", ( string ) null)), GameDictionary.instance.getKey("TOOLTIP_THEME_CHALLENGE"));
                                        break;
                        }
                }

                /// <summary>
                /// Switches the background or card back to the chosen item on the active theme.
                /// </summary>
                public void OnUseItem(int index) {
                        UITutorialManager.instance.hide();

                        // Items can only be used on the theme that is active.
                        if(ThemeState.curTheme != curTheme) {
                                return;
                        }

                        ThemeData theme = ThemeLoader.instance.getThemes[curTheme];

                        List<object> unlocks = theme.getUnlocks();

                        IDictionary<string, object> unlockState = ThemeUnlockState.getThemeUnlock(curTheme);
                        IDictionary<string, object> unlock = unlocks[index] as Dictionary<string, object>;
                        // An item without "index" reads as 0, the default. Using it always ends
                        // with 0, because both branches below then set 0.
                        int unlockIndex = Data.Opt(unlock, "index", 0);
                        // Other types, such as sounds, change nothing here, but the icons are
                        // still rebuilt.
                        switch (Data.Opt(unlock, "type", ( string ) null)) {
                                case "background":
                                        // Picking the item already in use turns it back to the
                                        // default (index 0).
                                        if(unlockIndex != ThemeState.background) {
                                                // For example, with background 2 in use, the item
                                                // with index 3 selects 3, and using the index-2 item
                                                // again returns to 0.
                                                ThemeState.background = unlockIndex;
                                        } else {
                                                ThemeState.background = 0;
                                        }
                                        break;
                                case "cardback":
                                        if(unlockIndex != ThemeState.cardback) {
                                                ThemeState.cardback = unlockIndex;
                                        } else {
                                                ThemeState.cardback = 0;
                                        }
                                        break;
                        }

                        updateImages();

                        MainGame.instance.gameBoard.bindUI(true);
                }

                public void OnLeft() {
                        UITutorialManager.instance.hide();

                        // Wraps around the list; themes without select info are skipped by
                        // recursing, so a list where no theme has select info never returns.
                        curTheme--;

                        // For example, with 4 themes and curTheme 0, the decrement gives -1, which
                        // wraps to 3.
                        if(curTheme < 0)
                                curTheme = ThemeLoader.instance.getThemes.Count - 1;

                        ThemeData theme = ThemeLoader.instance.getThemes[curTheme];

                        if(!theme.hasSelectInfo) {
                                // The recursive call hides the tutorial again and keeps stepping
                                // left from the skipped index.
                                OnLeft();
                                return;
                        }

                        updateImages();

                        // Forces layout of the rebuilt icons before resetting the scroll, so the
                        // reset applies to the new content size.
                        Canvas.ForceUpdateCanvases();

                        scrollRect.verticalNormalizedPosition = 1.0f;
                }

                public void OnRight() {
                        UITutorialManager.instance.hide();

                        // Wraps to the first theme past the end; skips themes without select info
                        // as OnLeft does.
                        curTheme++;

                        // For example, with 4 themes and curTheme 3, the increment gives 4, which
                        // wraps to 0.
                        if(curTheme >= ThemeLoader.instance.getThemes.Count)
                                curTheme = 0;

                        ThemeData theme = ThemeLoader.instance.getThemes[curTheme];

                        if(!theme.hasSelectInfo) {
                                // Keeps stepping right from the skipped theme, with the same risk
                                // of endless recursion as OnLeft.
                                OnRight();
                                return;
                        }

                        updateImages();

                        // Forces layout, as OnLeft does, before the scroll reset.
                        Canvas.ForceUpdateCanvases();

                        scrollRect.verticalNormalizedPosition = 1.0f;
                }

                /// <summary>
                /// True when the current theme costs 0, or when every item is either "available" or
                /// has its id in the stored unlocks.
                /// </summary>
                private bool AllThemeElementsPurchased()
                {
                        // state is reset for each item. The method returns at the first item found
                        // unowned, so reaching the end with true means every item passed.
                        bool state = false;

                        ThemeData theme = ThemeLoader.instance.getThemes[curTheme];
                        
                        Debug.Log("this theme cost is: " + theme.cost);
                        // A free theme returns early, before any unlock data is read.
                        if (theme.cost == 0)
                        {
	                        return true;
                        }

                        List<object> unlocks = theme.getUnlocks();
                        IDictionary<string, object> unlockState = ThemeUnlockState.getThemeUnlock(curTheme);
                        List<object> unlocked = GSDataUtils.GetArray(unlockState as Dictionary<string, object>, "unlocks");

                        for (int i = 0; i < unlocks.Count; i++)
                        {
	                        state = false;
	                        IDictionary<string, object> unlock = unlocks[i] as Dictionary<string, object>;
	                        // Available items count as owned without any lookup.
	                        if ( Data.Opt(unlock, "available", false) )
	                        {
		                        state = true;
	                        }
	                        else
	                        if (unlocked != null)
	                        {
		                        // For example, with stored ids [4, 7] and an item with id 7: j = 0
		                        // misses, j = 1 matches and sets state, so the last-entry check
		                        // passes.
		                        for(int j = 0; j < unlocked.Count; j++)
		                        {
			                        if(Convert.ToInt32(unlocked[j]) == Data.Opt(unlock, "id", 0))
			                        {
				                        state = true;
			                        }

			                        // After the last stored entry, stop at the first item whose id
			                        // was not found.
			                        if(j == unlocked.Count - 1)
			                        {
				                        if(!state)
				                        {
					                        return state;
				                        }
			                        }
		                        }
	                        }
	                        else
	                        {
		                        // Without any stored unlocks array, the first item that is not
		                        // available ends the loop with false.
		                        state = false;
		                        break;
	                        }
	                        // Also catches an empty stored list, where the inner loop never runs
	                        // and state stays false.
	                        if(!state)
	                        {
		                        return state;
	                        }
                        }

                        // Reaching this line with an empty unlocks list on a paid theme returns
                        // false, so the buy-all button shows even though there are no items.
                        return state;
                }

                /// <summary>
                /// Shows the buy-all button only while something is still unowned and shifts the
                /// four status blocks 150 units left to make room for it.
                /// </summary>
                private void UpdateBuyAllState()
                {
                        // Called from updateImages right after it hid buttonBuyAll, so this call
                        // decides the button's final visibility.
                        bool state = AllThemeElementsPurchased();
                        
                        buttonBuyAll.SetActive(!state);

                        if (!state)
                        {
	                        //-150 movement to the left
	                        _contentActiveThemePosition.localPosition = new Vector2(-150, 0);
	                        _contentUseThemePosition.localPosition = new Vector2(-150, 0);
	                        _contentDownloadPosition.localPosition = new Vector2(-150, 0);
	                        _contentThemeLockedPosition.localPosition = new Vector2(-150, 0);
                        }
                        else
                        {
	                        // Blocks return to their origin when nothing is left to buy.
	                        _contentActiveThemePosition.localPosition = Vector2.zero;
	                        _contentUseThemePosition.localPosition = Vector2.zero;
	                        _contentDownloadPosition.localPosition = Vector2.zero;
	                        _contentThemeLockedPosition.localPosition = Vector2.zero;
                        }
                }
                
                

                /// <summary>
                /// Rebuilds the whole screen for curTheme. It clears the icons, sets the title,
                /// colours and cover, picks one status block and refreshes buy-all. It then creates
                /// one icon per unlock in displayOrder, giving each a locked, buy, use or in-use
                /// state.
                /// </summary>
                private void updateImages() {
                        clearIcons();

                        ThemeData theme = ThemeLoader.instance.getThemes[curTheme];

                        List<object> unlocks = theme.getUnlocks();
                        // A null state marks the theme as locked for the status block and for
                        // every item except on theme 0.
                        IDictionary<string, object> unlockState = ThemeUnlockState.getThemeUnlock(curTheme);
                        List<object> unlocked = GSDataUtils.GetArray(unlockState as Dictionary<string, object>, "unlocks");

                        // Themes with a logo leave the title text empty.
                        if(!theme.logo) {
                                themeName.text = theme.title;
                        } else {
                                themeName.text = string.Empty;
                        }

                        // The arrows and the title all take the theme's text colour.
                        leftBtn.color = rightBtn.color = themeName.color = theme.uiTextColor;

                        // Without a cover, themeBack keeps whatever sprite it showed before.
                        if(theme.cover) {
                                themeBack.sprite = theme.cover;
                        }

                        // All status blocks are hidden first; the checks below turn exactly one
                        // back on.
                        inUse.gameObject.SetActive(false);
                        useTheme.gameObject.SetActive(false);
                        locked.gameObject.SetActive(false);
                        download.gameObject.SetActive(false);
                        buttonBuyAll.SetActive(false);
                        // Cleared here, so polling stops unless the theme turns out to be loading
                        // below.
                        isDownloading = false;

                        // The price text is refreshed even when the theme is already owned.
                        cost.text = theme.cost.ToString();

                        // No unlock state shows the locked block; an unlocked theme without its
                        // info pack shows download; otherwise use or in-use.
                        if(unlockState == null) {
                                locked.gameObject.SetActive(true);
                        } else {
                                if(!theme.hasThemeInfoPack) {
                                        download.gameObject.SetActive(true);
                                        downloadBtn.gameObject.SetActive(false);
                                        downloadProgress.gameObject.SetActive(false);

                                        // A theme already loading re-enters download polling in
                                        // Update.
                                        if(theme.isLoading) {
                                                isDownloading = true;
                                                downloadProgress.gameObject.SetActive(true);
                                                downloadProgress.fillAmount = theme.progression;
                                        } else {
                                                downloadBtn.gameObject.SetActive(true);
                                        }
                                } else {
                                        // Compares the shown index with the active theme recorded
                                        // in ThemeState.
                                        if(ThemeState.curTheme != curTheme) {
                                                useText.text = GameDictionary.instance.getKey("TEXT_THEME_USE");
                                                useTheme.gameObject.SetActive(true);
                                        } else {
                                                inUseText.text = GameDictionary.instance.getKey("TEXT_THEME_IN_USE");
                                                inUse.gameObject.SetActive(true);
                                        }
                                }
                        }
                        
                        UpdateBuyAllState();

                        // A theme whose getUnlocks returns null gets no icons.
                        if(unlocks != null) {
                                // The copy is shallow, so both lists share the same item
                                // dictionaries.
                                List<object> itemSorted = new List<object>(unlocks);
                                // Sort a copy so the original unlocks list keeps its order;
                                // callbacks such as OnBuyItem, OnInfoItem and OnUseItem index into
                                // the unsorted list by position.
                                itemSorted.Sort((a1, a2) => {
                                        // List.Sort is not stable: items with equal displayOrder,
                                        // including all items without one, may not keep their
                                        // unlocks order.
                                        IDictionary<string, object> o1 = a1 as Dictionary<string, object>;
                                        IDictionary<string, object> o2 = a2 as Dictionary<string, object>;
                                        // The left side reads displayOrder as an int and the right
                                        // side as a float, so the int is widened before comparing;
                                        // items without displayOrder sort as 0.
                                        if( Data.Opt(o1, "displayOrder", 0) < Data.Opt(o2, "displayOrder", 0f) )
                                                return -1;
                                        else if ( Data.Opt(o1, "displayOrder", 0) == Data.Opt(o2, "displayOrder", 0f) )
                                                return 0;
                                        // For example, displayOrder 2 against 5 returns -1, and 5
                                        // against 2 returns 1.
                                        return 1;
                                });
                                // The loop runs over unlocks.Count, which equals itemSorted.Count
                                // because the sorted list is a copy of unlocks.
                                for(int i = 0; i < unlocks.Count; i++) {
                                        int index;
                                        IDictionary<string, object> item = itemSorted[i] as Dictionary<string, object>;
                                        // Each icon is a new instance of the prefabs/ThemeItem
                                        // resource, loaded again on every pass through the loop.
                                        GameObject itemObject = Instantiate(Resources.Load("prefabs/ThemeItem")) as GameObject;
                                        icons.Add(itemObject.GetComponent<UIThemeIcon>());
                                        // SetParent keeps the world transform, so the local scale
                                        // is then forced to one and the item appears at its prefab
                                        // size inside the container.
                                        itemObject.transform.SetParent(container.transform);
                                        itemObject.transform.localScale = Vector3.one;

                                        // icons[i] is the icon just added, because clearIcons
                                        // emptied the list at the top of this method.
                                        icons[i].data = item;
                                        icons[i].gameObject.SetActive(true);

                                        switch (Data.Opt(item, "type", ( string ) null)) {
                                                case "background":
                                                        // index picks the sprite from backgroundIcons; an
                                                        // item without an index gets the first sprite.
                                                        index = Data.Opt(item, "index", 0);

                                                        // Only the array length is checked, so an "index"
                                                        // past the end of backgroundIcons throws here.
                                                        if(theme.backgroundIcons.Length > 0) {
                                                                icons[i].icon.sprite = theme.backgroundIcons[index];
                                                        } else {
                                                                icons[i].icon.sprite = null;
                                                        }
                                                        break;
                                                case "cardback":
                                                        index = Data.Opt(item, "index", 0);
                                                        // Same length-only check as for backgrounds.
                                                        if(theme.cardBackIcons.Length > 0) {
                                                                icons[i].icon.sprite = theme.cardBackIcons[index];
                                                        } else {
                                                                icons[i].icon.sprite = null;
                                                        }
                                                        break;
                                                case "sounds":
                                                        icons[i].icon.sprite = theme.soundIcon;
                                                        break;
                                                case "challenges":
                                                        icons[i].icon.sprite = theme.challengeIcon;
                                                        break;
                                                case "stickers":
                                                        icons[i].icon.sprite = theme.stickerIcon;
                                                        break;
                                                case "animations":
                                                        icons[i].icon.sprite = theme.animationIcon;
                                                        break;
                                                case "winAnims":
                                                        icons[i].icon.sprite = theme.winIcon;
                                                        break;
                                                // Unknown or missing types get no sprite.
                                                default:
                                                        icons[i].icon.sprite = null;
                                                        break;
                                        }

                                        // CHECK IF ITEM UNLOCKED -----------------------------------------------------
                                        if(unlocked != null && unlocked.Contains(i)) {
                                                Debug.Log("ok");
                                        }

                                        bool alreadyUnlocked = false;
                                        // An item marked "available" counts as owned without being
                                        // in the unlock list; otherwise its "id" must appear in
                                        // the stored unlocks.
                                        if ( Data.Opt(item, "available", false) )
                                        {
                                                alreadyUnlocked = true;
                                        }
                                        else
                                        if (unlocked != null)
                                        {
                                                for(int j = 0; j < unlocked.Count; j++) {
                                                        // Convert.ToInt32 also accepts stored numbers held
                                                        // as long or double, which a plain cast from object
                                                        // would reject.
                                                        if(Convert.ToInt32(unlocked[j]) == Data.Opt(item, "id", 0)) {
                                                                alreadyUnlocked = true;
                                                        }
                                                }
                                        }

                                        // Theme 0 always shows its items as unlocked, even with no
                                        // unlock state.
                                        if(curTheme == 0 || (unlockState != null && alreadyUnlocked)) {
                                                // On theme 0, an unowned item with a cost still
                                                // reaches this branch and shows its buy button,
                                                // while one without a cost shows as owned.
                                                icons[i].locked.gameObject.SetActive(false);

                                                // An item that has a cost and is not yet owned shows
                                                // its price and buy button instead of use or in-use.
                                                if(gs.data.Data.Has(item, "cost") && !alreadyUnlocked) {
                                                        // Shows the item's own cost, not theme.cost.
                                                        icons[i].textCost.text = ""+gs.data.Data.Opt(item, "cost", 0);
                                                        icons[i].iconBuys.gameObject.SetActive(true);
                                                        icons[i].inUse.gameObject.SetActive(false);
                                                        icons[i].use.gameObject.SetActive(false);
                                                } else {
                                                        icons[i].iconBuys.gameObject.SetActive(false);

                                                        // Only items flagged selectable get use/in-use
                                                        // toggles; others just show as in use once owned.
                                                        if(gs.data.Data.Has(item, "selectable") && gs.data.Data.Opt(item, "selectable", false)) {
                                                                icons[i].inUse.gameObject.SetActive(false);
                                                                icons[i].use.gameObject.SetActive(false);

                                                                // Use and in-use apply only while the shown theme is
                                                                // the active one. Only backgrounds and card backs
                                                                // are handled, so a selectable item of any other
                                                                // type shows neither button.
                                                                if(ThemeState.curTheme == curTheme) {
                                                                        switch (Data.Opt(item, "type", ( string ) null)) {
                                                                                case "background":
                                                                                        // For example, with ThemeState.background 1, the
                                                                                        // item with index 1 shows in-use and the other
                                                                                        // backgrounds show a use button that can be pressed.
                                                                                        if(ThemeState.background == Data.Opt(item, "index", 0)) {
                                                                                                icons[i].inUse.gameObject.SetActive(true);
                                                                                        } else {
                                                                                                icons[i].use.gameObject.SetActive(true);
                                                                                                icons[i].use.gameObject.GetComponent<Button>().interactable = true;
                                                                                        }
                                                                                        break;
                                                                                case "cardback":
                                                                                        if(ThemeState.cardback == Data.Opt(item, "index", 0)) {
                                                                                                icons[i].inUse.gameObject.SetActive(true);
                                                                                        } else {
                                                                                                icons[i].use.gameObject.SetActive(true);
                                                                                                icons[i].use.gameObject.GetComponent<Button>().interactable = true;
                                                                                        }
                                                                                        break;
                                                                        }
                                                                } else {
                                                                        // On a theme that is not active, selectable items
                                                                        // show a use button that cannot be pressed, which
                                                                        // matches OnUseItem returning early for such themes.
                                                                        icons[i].inUse.gameObject.SetActive(false);
                                                                        icons[i].use.gameObject.SetActive(true);
                                                                        icons[i].use.gameObject.GetComponent<Button>().interactable = false;
                                                                }
                                                        } else {
                                                                icons[i].inUse.gameObject.SetActive(true);
                                                                icons[i].use.gameObject.SetActive(false);
                                                        }
                                                }
                                        } else {
                                                // Locked items hide every action, including the buy
                                                // button, so no item of a locked theme can be bought
                                                // from its icon.
                                                icons[i].locked.gameObject.SetActive(true);

                                                icons[i].iconBuys.gameObject.SetActive(false);
                                                icons[i].inUse.gameObject.SetActive(false);
                                                icons[i].use.gameObject.SetActive(false);
                                        }
                                }
                        }
                }
        }
}
