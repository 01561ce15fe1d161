/*
 * Shows one achievement row. open stores the data, and init fills in the title, description,
 * slider, progress text and reward, enabling the claim button and marker once progress reaches
 * maxValue. OnClaim asks the achievement manager to claim. If the payout is positive, it starts a
 * coin animation, redraws the row, adds the coins to the user's total and reports them. The
 * animation's callback then counts the coins up in the stats panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.velvovik.solitaire.ui {
	public class UIAchievementItem : MonoBehaviour {
		
		public utils.GameString title;
		public utils.GameString description;
		public Slider achievementSlider;
		public Text rewardCoins;
		public Image claim;
		public Button rewardBtn;
		public Text progressText;
		
		private data.AchievementData _data;
		private int coinsEarned = 0;
		
		// Use this for initialization
		void Start () {
		
		}
		
		public void open(data.AchievementData data) {
			_data = data;
			init ();
		}
		
		public void init() {
			title.orignalText = _data.title;
			description.orignalText = _data.description;
			title.setText ();
			description.setText();
			achievementSlider.minValue = _data.minValue;
			achievementSlider.maxValue = _data.maxValue;
			achievementSlider.value = _data.progress;
			progressText.text = _data.progress.ToString () + "/" + _data.maxValue.ToString ();
			rewardCoins.text = _data.reward.ToString();
			if(_data.progress >= _data.maxValue){
				rewardBtn.interactable = true;
				claim.gameObject.SetActive(true);
			} else {
				rewardBtn.interactable = false;
				claim.gameObject.SetActive(false);
			}
		}
		
		public bool isComplete {
			get {
				return (_data.progress >= _data.maxValue);
			}
		}

		public void OnClaim() {
            UITutorialManager.instance.hide();
			coinsEarned = AchievementManager.instance.claimAchievement(_data);
			if(coinsEarned > 0) {
				// The coin animation starts from the reward button's child named Image, or from
				// the claim marker when that child is absent.
				Transform backImage = rewardBtn.transform.Find("Image");
				if (backImage != null) {
					MainGame.instance.gameBoard.statsPanel.playCoinAnim(backImage.gameObject, callbackCoinAnimComplete);
				}else{
					MainGame.instance.gameBoard.statsPanel.playCoinAnim(claim.gameObject, callbackCoinAnimComplete);
				}
				init();
				solitaire.data.state.UserState.coins += coinsEarned;
				AchievementManager.instance.coinsEarnt(coinsEarned);
			}
		}
		
		public void callbackCoinAnimComplete(){
			MainGame.instance.gameBoard.statsPanel.coinCountUp(coinsEarned);
		}
		
		public float progression {
			get {
				// Fraction of the way from minValue to maxValue: min 0, max 10, progress 4 gives
				// 0.4. Equal min and max yield NaN or infinity.
				return ((float)(_data.progress - _data.minValue)/(_data.maxValue - _data.minValue));
			}
		}
		
	}
}
