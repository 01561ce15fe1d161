/*
 * Shows the player statistics panel with two tabs, one for per-mode stats and one for a scrollable
 * achievement list, plus an animated coin counter. open fills the stat labels, rebuilds the
 * achievement rows through processAchievements and selects the achievements tab. close hides the
 * panel and destroys those rows, so each open builds a fresh list. The rows are held both in
 * achievementList and under scrollContainer, and clearAchievements runs before each rebuild so
 * rows never pile up. coinCountUp and playCoinAnim animate the coin icon and total; they share
 * baseCoinScale, captured in Start, and tweenCoinCountUpID, where -1 means no count-up is running.
 */
namespace com.velvovik.solitaire.ui
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using com.velvovik.solitaire.data;
    using com.velvovik.solitaire.data.state;
    using com.velvovik.soliatire;
    using UnityEngine;
    using UnityEngine.UI;

    public class UIStatsPanel : MonoBehaviour
    {
        public Button closeBtn;
        public Button achievementsBtn;
        public Text achievementsBtnText;
        public Button statsBtn;
        public Text statsBtnText;
        public GameObject panel;
        public GameObject ad;
        public GameObject achievements;
        public GameObject stats;
        public GameObject coinImage;
        public Text gamesWon1;
        public Text gamesPlayed1;
        public Text bestScore1;
        public Text leastMoves1;
        public Text bestTime1;
        public Text TotalTime1;
        public Text gamesWon2;
        public Text gamesPlayed2;
        public Text bestScore2;
        public Text leastMoves2;
        public Text bestTime2;
        public Text TotalTime2;
        public Text coins;
        public Sprite btnOn;
        public Sprite btnOff;
        /// <summary>
        /// Latest achievement data from AchievementManager, replaced on every processAchievements
        /// call.
        /// </summary>
        private List<AchievementData> _achieveData;
        public GameObject scrollContainer;
        /// <summary>
        /// Rows currently shown, in sorted order; each entry's GameObject is destroyed by
        /// clearAchievements.
        /// </summary>
        private List<UIAchievementItem> achievementList = new List<UIAchievementItem>();
        /// <summary>
        /// LeanTween id of the running coin count-up, or -1 when none is running.
        /// </summary>
        private int tweenCoinCountUpID;
        /// <summary>
        /// Coin icon scale taken in Start; every pulse starts from it and returns to it.
        /// </summary>
        private Vector3 baseCoinScale;

        public void close()
        {
            base.gameObject.SetActive(false);
            // Destroying the rows here means the next open or coinCountUp rebuilds them from
            // current data.
            this.clearAchievements();
        }

        public void clearAchievements()
        {
            // Takes rows from the front until the list is empty, destroying each row's GameObject;
            // an empty list does nothing.
            while (this.achievementList.Count > 0)
            {
                UIAchievementItem item = this.achievementList[0];
                this.achievementList.RemoveAt(0);
                UnityEngine.Object.Destroy(item.gameObject);
                item = null;
            }
        }

        /// <summary>
        /// Refreshes achievements, then counts the coin label up by coinsEarned and pulses the coin
        /// icon; UserState.coins must already include coinsEarned.
        /// </summary>
        public void coinCountUp(int coinsEarned)
        {
            this.processAchievements();
            // Resetting the scale and cancelling the icon's tweens keeps a pulse left over from an
            // earlier call from leaving the icon enlarged.
            this.coinImage.transform.localScale = this.baseCoinScale;
            LeanTween.cancel(this.coinImage, true);
            // Stops the previous count-up so two tweens never write the label at once.
            if (this.tweenCoinCountUpID != -1)
            {
                LeanTween.cancel(this.tweenCoinCountUpID);
                this.tweenCoinCountUpID = -1;
            }
            float duration = 0.2f;
            // Counts up to the coin total, which already holds coinsEarned, so a count-up that
            // cuts into another still ends on the real total.
            int startCoins = UserState.coins - coinsEarned;
            this.coins.text = UserState.coins.ToString();
            // Example: a total of 125 and coinsEarned 25 tween 100 to 125 over 0.2 s, showing
            // truncated values such as 112.
            this.tweenCoinCountUpID = LeanTween.value((float) startCoins, (float) (startCoins + coinsEarned), duration).setOnUpdate((float val) => this.coins.text = ((int) val).ToString()).id;
            // The icon grows to 1.5 times its base scale over 0.2 s, then shrinks back over
            // another 0.2 s; a base of (1,1,1) peaks at (1.5,1.5,1.5).
            Vector3 pulseScale = new Vector3(this.baseCoinScale.x * 1.5f, this.baseCoinScale.y * 1.5f, this.baseCoinScale.z * 1.5f);
            LeanTween.scale(this.coinImage, pulseScale, duration).setEase(LeanTweenType.linear).setOnComplete(delegate () {
                LeanTween.scale(this.coinImage, this.baseCoinScale, duration).setEase(LeanTweenType.linear);
            });
        }

        public void OnAchievements()
        {
            // Hides any tutorial overlay, switches to the achievements tab and updates the tab
            // button sprites to match.
            UITutorialManager.instance.hide();
            this.stats.SetActive(false);
            this.achievements.SetActive(true);
            this.setButtonTextColors();
        }

        public void OnClose()
        {
            UITutorialManager.instance.hide();
            // Disabled at once so a second click or Escape press while closing does nothing.
            this.closeBtn.interactable = false;
            this.close();
            MainGame.instance.gameData.playClick();
            // After closing, control returns to the profile panel.
            MainGame.instance.gameBoard.showProfilePanel(true);
        }

        public void OnStats()
        {
            UITutorialManager.instance.hide();
            this.stats.SetActive(true);
            this.achievements.SetActive(false);
            this.setButtonTextColors();
            // Reports the tab switch as an analytics click event with room and level set to zero.
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict["item_id"] = "ACHIEVEMENTS_CLICK_stats";
            dict["room_id"] = 0;
            dict["level_cd"] = 0;
            SolitaireClient.instance.TrackEvent("APP_ITEM_CLICKED", dict);
        }

        public void open()
        {
            base.gameObject.SetActive(true);
            this.closeBtn.interactable = true;
            // The first column shows game1Card stats and the second column shows game3Card stats;
            // times are formatted by Utils.convertFloatToTime.
            this.gamesWon1.text = SolitaireStats.game1Card.gamesWon.ToString();
            this.gamesPlayed1.text = SolitaireStats.game1Card.gamesPlayed.ToString();
            this.bestScore1.text = SolitaireStats.game1Card.bestScore.ToString();
            this.leastMoves1.text = SolitaireStats.game1Card.leastMoves.ToString();
            this.bestTime1.text = Utils.convertFloatToTime(SolitaireStats.game1Card.bestTime);
            this.TotalTime1.text = Utils.convertFloatToTime(SolitaireStats.game1Card.totalTime);
            this.gamesWon2.text = SolitaireStats.game3Card.gamesWon.ToString();
            this.gamesPlayed2.text = SolitaireStats.game3Card.gamesPlayed.ToString();
            this.bestScore2.text = SolitaireStats.game3Card.bestScore.ToString();
            this.leastMoves2.text = SolitaireStats.game3Card.leastMoves.ToString();
            this.bestTime2.text = Utils.convertFloatToTime(SolitaireStats.game3Card.bestTime);
            this.TotalTime2.text = Utils.convertFloatToTime(SolitaireStats.game3Card.totalTime);
            // Rebuilds the achievement rows from current data each time the panel opens.
            this.processAchievements();
            this.coins.text = UserState.coins.ToString();
            // Moves the scroll content back to the start of the list.
            this.scrollContainer.transform.localPosition = Vector3.zero;
            // The panel always opens on the achievements tab.
            this.stats.SetActive(false);
            this.achievements.SetActive(true);
            this.setButtonTextColors();
            this.achievementsBtn.Select();
        }

        private void Start()
        {
            // -1 records that no count-up tween is running yet.
            this.tweenCoinCountUpID = -1;
            // On non-phone devices the panel is scaled by MainGame.UIScale, the ad strip is
            // stretched horizontally only, and fixed offsets are set.
            if (!Utils.isPhone)
            {
                RectTransform panelRect = this.panel.GetComponent<RectTransform>();
                this.panel.transform.localScale = MainGame.UIScale;
                this.ad.transform.localScale = new Vector3(MainGame.UIScale.x, 1f, 1f);
                this.ad.GetComponent<RectTransform>().sizeDelta = new Vector3(640f, 90f);
                float contentHeight = 413f;
                // Evaluates to (320 - 206.5 - 90) / 0.7, about 33.57.
                float topOffset = ((320f - (contentHeight / 2f)) - 90f) / 0.7f;
                float bottomOffset = 120f;
                panelRect.offsetMax = new Vector2(panelRect.offsetMax.x, topOffset);
                panelRect.offsetMin = new Vector2(panelRect.offsetMin.x, -bottomOffset);
            }
            else
            {
                // Height over width; a 2340 by 1080 screen gives about 2.17, above 2.1, so the
                // panel moves down to y -100 and its bottom offset becomes 0.
                double screenRatio = 1.0 * Screen.height / (1.0 * Screen.width);
                Debug.Log("screenRatio: " + screenRatio);
                if (screenRatio > 2.1)
                {
                    Debug.Log("adjust position");
                    Vector3 localPosition = this.panel.transform.localPosition;
                    localPosition.y = -100f;
                    this.panel.transform.localPosition = localPosition;
                    RectTransform panelRect = this.panel.GetComponent<RectTransform>();
                    panelRect.offsetMin = new Vector2(panelRect.offsetMin.x, 0f);
                }
            }
            // Stores the icon's starting scale so coinCountUp can restore it after any pulse.
            this.baseCoinScale = this.coinImage.transform.localScale;
        }

        /// <summary>
        /// Comparison for List.Sort that puts higher progression first and treats equal values as
        /// 0; rows at 0.3 and 0.8 sort as 0.8, then 0.3.
        /// </summary>
        private int sortAchievements(UIAchievementItem a1, UIAchievementItem a2)
        {
            if (a1.progression < a2.progression)
            {
                return 1;
            }
            if (a1.progression == a2.progression)
            {
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// Sets button sprites, not text colors: the stats button gets btnOff while the
        /// achievements tab is active, and the achievements button gets btnOff while the stats tab
        /// is active.
        /// </summary>
        private void setButtonTextColors()
        {
            this.statsBtn.image.sprite = this.achievements.activeSelf ? this.btnOff : this.btnOn;
            this.achievementsBtn.image.sprite = this.stats.activeSelf ? this.btnOff : this.btnOn;
        }

        public void Update()
        {
            // Escape closes the panel only while the close button is active in the hierarchy.
            if (this.closeBtn.gameObject.activeInHierarchy && Input.GetKeyUp(KeyCode.Escape))
            {
                this.OnClose();
            }
        }

        /// <summary>
        /// Flies a coin from goCoinStart to the panel's coin icon, then runs callback; if the
        /// prefab can't be loaded, nothing is shown and callback is never called.
        /// </summary>
        public void playCoinAnim(GameObject goCoinStart, Action callback)
        {
            float time = 0.5f;
            Vector3 startPosition = goCoinStart.transform.position;
            Vector3 coinIconPosition = this.coinImage.transform.position;
            Vector3 endScale = new Vector3(0.4f, 0.4f, 0.4f);
            GameObject coinPrefab = Resources.Load("prefabs/CoinCanvasAnim") as GameObject;
            if (coinPrefab == null)
            {
                return;
            }
            GameObject go = UnityEngine.Object.Instantiate<GameObject>(coinPrefab);
            // Parented to the panel first, then placed at the start object's world position.
            go.transform.SetParent(this.panel.transform);
            go.transform.position = startPosition;
            go.transform.localScale = new Vector3(1f, 1f, 1f);
            if (SolitairePrefs.playSounds)
            {
                MainGame.instance.soundManager.coinGain.Play();
            }
            // Scale and move run together over 0.5 s with easeOutQuad, so the coin shrinks to 0.4
            // while it travels.
            LeanTween.scale(go, endScale, time).setEase(LeanTweenType.easeOutQuad);
            LeanTween.move(go, coinIconPosition, time).setEase(LeanTweenType.easeOutQuad).setOnCompleteParam(go).setOnComplete(delegate (object param) {
                // The coin instance is destroyed before callback runs.
                UnityEngine.Object.DestroyImmediate((GameObject) param);
                if (callback != null)
                {
                    callback();
                }
            }, go);
        }

        /// <summary>
        /// Rebuilds the rows: destroys the old ones, creates one row per data entry, sorts by
        /// progression and parents them into scrollContainer in that order.
        /// </summary>
        public void processAchievements()
        {
            bool hasClaimable = false;
            this.clearAchievements();
            this._achieveData = AchievementManager.instance.getAchivements();
            foreach (AchievementData data in this._achieveData)
            {
                GameObject achievementPrefab = Resources.Load("prefabs/achievement") as GameObject;
                UIAchievementItem item = UnityEngine.Object.Instantiate<GameObject>(achievementPrefab).GetComponent<UIAchievementItem>();
                item.open(data);
                // A visible claim button marks an achievement that is ready to claim.
                if (item.claim.gameObject.activeSelf)
                {
                    hasClaimable = true;
                }
                this.achievementList.Add(item);
            }
            // Sorting comes before parenting, so the sibling order under scrollContainer follows
            // progression.
            this.achievementList.Sort(new Comparison<UIAchievementItem>(this.sortAchievements));
            for (int i = 0; i < this.achievementList.Count; i++)
            {
                GameObject itemObject = this.achievementList[i].gameObject;
                itemObject.transform.SetParent(this.scrollContainer.transform);
                // Local position and scale are reset after parenting.
                itemObject.transform.localPosition = Vector3.zero;
                itemObject.transform.localScale = Vector3.one;
            }
            // At most one claim event per rebuild, however many achievements can be claimed.
            if (hasClaimable)
            {
                SolitaireClient.instance.TrackEvent("ACHIEVEMENTS_CLAIM", null);
            }
        }
    }
}
