/*
 * Shows the challenge list of one theme and starts the chosen challenge. open picks the current
 * theme, turning index 0 into 1, may request a video ad and calls setupChallenges. setupChallenges
 * reads the theme's unlock entries of type "challenges" and fills the fixed challengeItem slots
 * with titles, star ratings and lock state. OnLeft and OnRight step through the themes, skipping
 * any without select info and never landing on index 0. startThemeChallenge repeats the ownership
 * check, stores the chosen deck, type, id and theme in GameData, switches theme and starts the
 * game directly or through a video ad.
 */
namespace com.velvovik.solitaire.ui
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using com.velvovik.solitaire.data;
    using com.velvovik.solitaire.data.state;
    using com.velvovik.solitaire.data.theme;
    using com.velvovik.solitaire.utils;
    using gs.data;
    using QuameVio.PandaPop.GS2;
    using UnityEngine;
    using UnityEngine.UI;

    public class UIThemeChallenge : MonoBehaviour
    {
        public Button closeBtn;
        public GameObject panel;
        public GameObject ad;
        public ScrollRect scrollRect;
        public Text themeName;
        public Image themeBack;
        public Image locked;
        public UIThemeChallengeItem[] challengeItem;
        public Image leftBtn;
        public Image rightBtn;
        /// <summary>
        /// Index into ThemeLoader's theme list; navigation keeps it at 1 or above.
        /// </summary>
        private int curTheme = 1;

        public void close()
        {
            base.gameObject.SetActive(false);
        }

        public void OnClose()
        {
            Debug.Log("UIThemeChallenge close");
            this.closeBtn.interactable = false;
            this.close();
            MainGame.instance.gameBoard.showNewGame(true);
            MainGame.instance.gameData.playClick();
        }

        /// <summary>
        /// Steps back one theme, wrapping from 1 to the last index; a theme without hasSelectInfo
        /// is skipped by calling again. With 5 themes, moving left from 1 gives 4.
        /// </summary>
        public void OnLeft()
        {
            this.curTheme--;
            if (this.curTheme < 1)
            {
                this.curTheme = ThemeLoader.instance.getThemes.Count - 1;
            }
            if (!ThemeLoader.instance.getThemes[this.curTheme].hasSelectInfo)
            {
                this.OnLeft();
            }
            else
            {
                this.setupChallenges();
            }
        }

        /// <summary>
        /// Steps forward, wrapping past the last index back to 1, and skips themes without select
        /// info the same way.
        /// </summary>
        public void OnRight()
        {
            this.curTheme++;
            if (this.curTheme >= ThemeLoader.instance.getThemes.Count)
            {
                this.curTheme = 1;
            }
            if (!ThemeLoader.instance.getThemes[this.curTheme].hasSelectInfo)
            {
                this.OnRight();
            }
            else
            {
                this.setupChallenges();
            }
        }

        public void open()
        {
            base.gameObject.SetActive(true);
            this.closeBtn.interactable = true;
            // Starts on the theme in use; theme 0 is shown as theme 1.
            this.curTheme = ThemeState.curTheme;
            if (this.curTheme == 0)
            {
                this.curTheme = 1;
            }
            if (UserState.showAds)
            {
                // When ads are on, asks the ad manager for a video ad under the "challenge" key
                // before any challenge starts.
                SolitaireAdManager.instance.requestVideoAd("challenge");
            }
            // If the starting theme can't be shown, moves right to the next theme that can.
            if (!ThemeLoader.instance.getThemes[this.curTheme].hasSelectInfo)
            {
                this.OnRight();
            }
            else
            {
                this.setupChallenges();
            }
        }

        private void Start()
        {
            // Same layout rules as the stats panel: scaling and a top offset of about 33.57 on
            // non-phones, while on phones taller than 2.1 height to width the panel only moves
            // down to y -100.
            if (!Utils.isPhone)
            {
                RectTransform panelRect = this.panel.GetComponent<RectTransform>();
                this.panel.transform.localScale = MainGame.UIScale;
                this.ad.transform.localScale = new Vector3(MainGame.UIScale.x, 1f, 1f);
                this.ad.GetComponent<RectTransform>().sizeDelta = new Vector3(640f, 90f);
                float contentHeight = 413f;
                float topOffset = ((320f - (contentHeight / 2f)) - 90f) / 0.7f;
                float bottomOffset = 120f;
                panelRect.offsetMax = new Vector2(panelRect.offsetMax.x, topOffset);
                panelRect.offsetMin = new Vector2(panelRect.offsetMin.x, -bottomOffset);
            }
            else
            {
                double screenRatio = 1.0 * Screen.height / (1.0 * Screen.width);
                Debug.Log("screenRatio: " + screenRatio);
                if (screenRatio > 2.1)
                {
                    Debug.Log("adjust position");
                    Vector3 localPosition = this.panel.transform.localPosition;
                    localPosition.y = -100f;
                    this.panel.transform.localPosition = localPosition;
                }
            }
        }

        /// <summary>
        /// Fills the screen for curTheme: the title, or none when the theme has a logo; the text
        /// colors and cover art; and, for each "challenges" unlock entry, the lock overlay and the
        /// challenge slots.
        /// </summary>
        public void setupChallenges()
        {
            ThemeData data = ThemeLoader.instance.getThemes[this.curTheme];
            List<object> unlocks = data.getUnlocks();
            IDictionary<string, object> themeUnlock = ThemeUnlockState.getThemeUnlock(this.curTheme);
            // Indices of this theme's unlock entries the player owns; null when there is no unlock
            // record.
            List<object> purchases = GSDataUtils.GetArray(themeUnlock as Dictionary<string, object>, "unlocks", null);
            if (!data.logo)
            {
                this.themeName.text = data.title;
            }
            else
            {
                this.themeName.text = string.Empty;
            }
            Color uiTextColor = data.uiTextColor;
            this.themeName.color = uiTextColor;
            this.rightBtn.color = uiTextColor;
            this.leftBtn.color = uiTextColor;
            // Without a cover, the previous theme's cover sprite stays in place.
            if (data.cover != null)
            {
                this.themeBack.sprite = data.cover;
            }
            for (int i = 0; i < unlocks.Count; i++)
            {
                IDictionary<string, object> unlockEntry = unlocks[i] as Dictionary<string, object>;
                if (Data.Opt<string>(unlockEntry, "type", null) == "challenges")
                {
                    // Star ratings per challenge, keyed by slot index as a string.
                    IDictionary<string, object> challengeData = ThemeChallenges.getChallengeData(data.name);
                    List<object> setlist = GSDataUtils.GetArray(unlockEntry as Dictionary<string, object>, "data", null);
                    bool flag = false;
                    // flag becomes true when this entry's index i is among the owned indices;
                    // owned indices [0, 2] unlock entries 0 and 2.
                    if (purchases != null)
                    {
                        for (int j = 0; j < purchases.Count; j++)
                        {
                            if (Convert.ToInt32(purchases[j]) == i)
                            {
                                flag = true;
                            }
                        }
                    }
                    // The lock overlay is hidden for owned entries; with several challenge
                    // entries, the last one decides.
                    if ((this.curTheme == 0) || ((themeUnlock != null) && flag))
                    {
                        this.locked.gameObject.SetActive(false);
                    }
                    else
                    {
                        this.locked.gameObject.SetActive(true);
                    }
                    for (int k = 0; k < this.challengeItem.Length; k++)
                    {
                        // Slots beyond the entry's challenge count are hidden; 3 challenges in 5
                        // slots hide slots 3 and 4.
                        if (k >= setlist.Count)
                        {
                            this.challengeItem[k].gameObject.SetActive(false);
                            continue;
                        }
                        IDictionary<string, object> challenge = setlist[k] as Dictionary<string, object>;
                        this.challengeItem[k].gameObject.SetActive(true);
                        // Challenges of an unowned entry stay visible but can't be selected.
                        if (!flag)
                        {
                            this.challengeItem[k].selectBtn.interactable = false;
                        }
                        else
                        {
                            this.challengeItem[k].selectBtn.interactable = true;
                        }
                        // Stars follow the saved rating from 0 to 3, which defaults to 0; any
                        // other value leaves the sprites as they were.
                        switch (Data.Opt<int>(challengeData, k.ToString(), 0))
                        {
                            case 0:
                                this.challengeItem[k].star1.sprite = this.challengeItem[k].starOff;
                                this.challengeItem[k].star2.sprite = this.challengeItem[k].starOff;
                                this.challengeItem[k].star3.sprite = this.challengeItem[k].starOff;
                                break;

                            case 1:
                                this.challengeItem[k].star1.sprite = this.challengeItem[k].starOn;
                                this.challengeItem[k].star2.sprite = this.challengeItem[k].starOff;
                                this.challengeItem[k].star3.sprite = this.challengeItem[k].starOff;
                                break;

                            case 2:
                                this.challengeItem[k].star1.sprite = this.challengeItem[k].starOn;
                                this.challengeItem[k].star2.sprite = this.challengeItem[k].starOn;
                                this.challengeItem[k].star3.sprite = this.challengeItem[k].starOff;
                                break;

                            case 3:
                                this.challengeItem[k].star1.sprite = this.challengeItem[k].starOn;
                                this.challengeItem[k].star2.sprite = this.challengeItem[k].starOn;
                                this.challengeItem[k].star3.sprite = this.challengeItem[k].starOn;
                                break;
                        }
                        // The title is a dictionary key, with "Challenge" used when the name is
                        // missing.
                        this.challengeItem[k].title.text = GameDictionary.instance.getKey(Data.Opt<string>(challenge, "name", "Challenge"));
                    }
                }
            }
            // Scrolls the list back to the top.
            this.scrollRect.verticalNormalizedPosition = 1f;
        }

        /// <summary>
        /// Starts challenge id of the current theme if its entry is owned; id indexes the entry's
        /// challenge list, matching the slot index used in setupChallenges.
        /// </summary>
        public void startThemeChallenge(int id)
        {
            Debug.Log("startThemeChallenge");
            // A game that is running and active is retired before the new one is set up.
            if (GameData.instance.isPlaying && GameData.instance.isGameActive)
            {
                MainGame.instance.retire();
            }
            ThemeData data = ThemeLoader.instance.getThemes[this.curTheme];
            List<object> unlocks = data.getUnlocks();
            IDictionary<string, object> themeUnlock = ThemeUnlockState.getThemeUnlock(this.curTheme);
            List<object> list2 = GSDataUtils.GetArray(themeUnlock as Dictionary<string, object>, "unlocks", null);
            for (int i = 0; i < unlocks.Count; i++)
            {
                IDictionary<string, object> unlockEntry = unlocks[i] as Dictionary<string, object>;
                if (Data.Opt<string>(unlockEntry, "type", null) == "challenges")
                {
                    IDictionary<string, object> challengeData = data.getChallengeData();
                    List<object> setlist = GSDataUtils.GetArray(unlockEntry as Dictionary<string, object>, "data", null);
                    bool flag = false;
                    if (list2 != null)
                    {
                        for (int j = 0; j < list2.Count; j++)
                        {
                            if (Convert.ToInt32(list2[j]) == i)
                            {
                                flag = true;
                            }
                        }
                    }
                    // Only owned entries start a game; an unowned entry does nothing.
                    if (flag)
                    {
                        IDictionary<string, object> challenge = setlist[id] as Dictionary<string, object>;
                        this.close();
                        string deck = Data.Opt<string>(challenge, "deck", null);
                        string type = Data.Opt<string>(challenge, "type", null);
                        // Stored before the theme switch; the direct newGame call below reads
                        // these values back through MainGame.instance.gameData.
                        GameData.instance.isThemeChallengeGame = true;
                        GameData.instance.themeChallengeID = id;
                        GameData.instance.themeChallengeTheme = this.curTheme;
                        GameData.instance.themeChallengeDeck = deck;
                        GameData.instance.themeChallengeType = type;
                        // Switches to the challenge's theme before the game starts.
                        ThemeLoader.instance.changeTheme(this.curTheme);
                        if (UserState.showAds)
                        {
                            // With ads on, the game start goes through showVideoAd instead of the
                            // direct newGame call.
                            SolitaireAdManager.instance.showVideoAd("Play TC", true, 0);
                        }
                        else
                        {
                            MainGame.instance.newGame(MainGame.instance.gameData.themeChallengeDeck, false, MainGame.instance.gameData.themeChallengeType, true, MainGame.instance.gameData.themeChallengeTheme, MainGame.instance.gameData.themeChallengeID);
                        }
                    }
                }
            }
        }

        private void Update()
        {
            // Escape closes the panel only while the close button is active in the hierarchy.
            if (this.closeBtn.gameObject.activeInHierarchy && Input.GetKeyUp(KeyCode.Escape))
            {
                this.OnClose();
            }
        }
    }
}
