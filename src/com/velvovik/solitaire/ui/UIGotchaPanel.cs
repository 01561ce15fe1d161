/*
 * Shows the result of opening a box. open activates the panel, plays the animation and, if
 * enabled, a sound, then calls getReward. getReward draws an item from ThemeLoader, fills in the
 * name, cover and icon, sends analytics events and deducts the configured box cost from
 * UserState.coins. The background button stays disabled until AnimationFinished is called. The
 * drawn theme and reward stay in fields so close can pass them on to the game board's theme panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using com.velvovik.solitaire.data.theme;
using gs.data;
using GameAnalyticsSDK;
using com.velvovik.solitaire.utils;
using com.velvovik.soliatire;
using com.velvovik.solitaire.data.state;

namespace com.velvovik.solitaire.ui {
	public class UIGotchaPanel : MonoBehaviour {

		public GameObject panel;
		public GameObject ad;
		public GameObject gotcha;
		public Animation gotchAnim;

		public Text title;
		public Text text;
		public Text themeName;

		public Button backgroundBtn;

		public AudioSource openBox;

		public Image coverImage;
		public Image iconImage;
		/// <summary>
		/// Filled by getReward and read by close, which null-checks both this and reward.
		/// </summary>
		private ThemeData theme;
		private IDictionary<string, object> reward;
		
		// Use this for initialization
		void Start () {
			if(!Utils.isPhone) {
				RectTransform dialogRT = panel.GetComponent<RectTransform>();
				panel.transform.localScale = MainGame.UIScale;

				ad.transform.localScale = new Vector3(MainGame.UIScale.x, 1f, 1f);
				ad.GetComponent<RectTransform>().sizeDelta = new Vector3(640f, 90f);

				// position in bottom
				float margin = 413;

				// With margin 413 this is (320 - 206.5 - 90) / 0.7 = 23.5 / 0.7 ≈ 33.57, used as
				// the top offset, while the bottom edge sits 120 units below its anchor.
				float topOffset = ((320f  - margin / 2f) - 90f) / 0.7f;
				float bottomOffset = 120;
 
				dialogRT.offsetMax = new Vector2(dialogRT.offsetMax.x, topOffset);
				dialogRT.offsetMin = new Vector2(dialogRT.offsetMin.x, -bottomOffset);
			}
		}
		
		// Update is called once per frame
		void Update () {
		}

		public void open() {
			this.gameObject.SetActive(true);
			// Keeps the background from closing the panel until AnimationFinished re-enables it.
			backgroundBtn.interactable = false;
			gotchAnim.Play();
			if (SolitairePrefs.playSounds) {
				openBox.Play();
			}

			getReward();

		}

		public void AnimationFinished() {
			backgroundBtn.interactable = true;
		}

		private void getReward() {
			// Picks a random locked item
			reward = ThemeLoader.instance.getUnlockedItem(out theme);
			UserState.boxesOpened++;
			// A missing boxCost config entry gives 0, so nothing is deducted.
			int cost = Data.Opt<int>(SolitaireClient.instance.config, "boxCost", 0);

			coverImage.sprite = theme.cover;
			
			// Themes with a logo show no text name, so the label is cleared.
			if(!theme.logo) {
				themeName.text = theme.title;
				themeName.color = theme.uiTextColor;
			} else {
				themeName.text = string.Empty;
			}

			Dictionary<string, object> itemBuyparam = new Dictionary<string, object >();
			// Reports the balance after paying, although the actual deduction happens only at the
			// end of this method.
			itemBuyparam ["hc_bal"] = UserState.coins - cost;
			itemBuyparam ["item_id"] = "box";
			itemBuyparam ["amount"] = cost;
			itemBuyparam ["currency_cd"] = "coins";
			itemBuyparam ["item_qty"] = 1;
			itemBuyparam ["level_cd"] = 0;
			itemBuyparam["round_id"] = UserState.gamesPlayed;
			SolitaireClient.instance.TrackEvent("GAME_ITEMBUY",itemBuyparam);

			// Check if user still has locked items
			if(theme != null) {
				// User has locked Items
				if(reward != null) {
					// Reward an item
					text.text = GameDictionary.instance.getKey(reward.Opt<string>("name", "Unlocked an Item"));

					Dictionary<string, object > itemParam = new Dictionary<string, object >();
					// Builds ids such as Theme_<name>_sounds; cardback and background also append
					// the reward index, so index 2 gives Theme_<name>_cardback_2.
					string itemID = "Theme_" + theme.name + "_" + reward.Opt<string>("type",null);

					string itemTypeGA = reward.Opt<string>("type",null);

					// A type not listed here keeps whatever sprite iconImage already had.
					switch(itemTypeGA)
					{
					case "sounds":
						iconImage.sprite = theme.soundIcon;
						break;
					case "animations":
						iconImage.sprite = theme.animationIcon;
						break;
                    case "stickers":
                        iconImage.sprite = theme.stickerIcon;
                        break;
					case "winAnims":
						iconImage.sprite = theme.winIcon;
						break;
					case "cardback":
						// The reward index picks from the theme's icon array and defaults to 0
						// when absent.
						iconImage.sprite = theme.cardBackIcons[reward.Opt<int>("index", 0)];
						itemID += "_" + reward.Opt<int>("index", 0);
						break;
					case "challenges":
						iconImage.sprite = theme.challengeIcon;
						break;
					case "background":
						iconImage.sprite = theme.backgroundIcons[reward.Opt<int>("index", 0)];
                        itemID += "_" + reward.Opt<int>("index", 0);
						break;
					}
						
					// Show the item icon
					iconImage.gameObject.SetActive(true);
					iconImage.color = Color.white;

					itemParam["round_id"] = UserState.gamesPlayed;
					itemParam["item_id"] = itemID;

					GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "coins", cost,"theme",itemID);
                  
					SolitaireClient.instance.TrackEvent("GAME_ITEMUNLOCK",itemParam);  

				} else {
					// Unlock the full theme
					text.text = theme.description;
					
					// Hides the icon
					iconImage.gameObject.SetActive(false);
					// Alpha is also set to 0 here; the item branch sets the color back to white
					// when it shows an icon.
					Color tmpColor = iconImage.color;
					tmpColor.a = 0f;
					iconImage.color = tmpColor;

					Dictionary<string, object > itemParam = new Dictionary<string, object >();
					string itemID = "Theme_" + theme.name;
					itemParam["item_id"] = itemID;
					itemParam["round_id"] = UserState.gamesPlayed;
					GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "coins", cost,"theme",itemID);

					SolitaireClient.instance.TrackEvent("GAME_ITEMUNLOCK",itemParam);  
				}
			}

			// Spend coins and save state
			UserState.coins -= cost;

			// Check if coins achievements were completed
			AchievementManager.instance.spendCoins(Data.Opt<int>(SolitaireClient.instance.config, "boxCost", 0));
		}

		public void close() {
			this.gameObject.SetActive(false);

			int theme_index = 0;
			if(theme != null) {
				// With no drawn theme the theme panel is opened at index 0.
				theme_index = theme.index;
			}

			string type = string.Empty;
			if(reward != null) {
				if(reward.Has("type")) {
					type = reward.Opt<string>("type", null);
				}
			}

			// Only sound rewards need extra work: if the reward belongs to the active theme,
			// changeThemeMusic is called.
			switch(type) {
			case "sounds":
				if(ThemeLoader.instance.curTheme.name == theme.name) {
					ThemeLoader.instance.changeThemeMusic();
				}
				break;
			}

			// Passes the theme index, true and the reward, which is null when a full theme was
			// unlocked.
			MainGame.instance.gameBoard.showThemePanel(theme_index, true, reward);
		}
		
	}
}
