using UnityEngine;
using UnityEngine.UI;
using com.velvovik.solitaire.data;
using com.velvovik.solitaire.data.state;
using com.velvovik.solitaire.data.theme;

namespace com.velvovik.solitaire.ui
{
	// The stock: the face-down deck card while it holds cards, the refresh sign once it is empty.
	public class UIDeck : MonoBehaviour
	{
		public Image pileSpace;
		public Image refresh;
		public Image deckCard;

		public void bindUI()
		{
			GameData gameData = GameData.instance;
			ThemeData theme = ThemeLoader.instance.curTheme;

			pileSpace.sprite = theme.pileSpace;
			deckCard.sprite = theme.getCardBack(ThemeState.cardback);
			deckCard.gameObject.SetActive(!gameData.deck.isEmpty);
			refresh.gameObject.SetActive(gameData.deck.isEmpty);

			// A Vegas game that has turned its last allowed deck has no redeal left.
			if (gameData.currentGameType == SCORING.VEGAS && gameData.limitedDecks == gameData.curDecksTurned)
			{
				refresh.sprite = theme.noTurnsLeft;
			}
			else
			{
				refresh.sprite = theme.refresh;
			}
		}

		// The stock's click: turns cards onto the waste, or turns the waste back over once the
		// stock is empty. Ignored, as a card's click is, while cards move or deal or no game is on.
		public void OnClicked()
		{
			if (!UICard.canClick || !GameData.instance.isPlaying || GameData.instance.isDealing)
			{
				return;
			}
			MainGame.instance.turnCard();
		}
	}
}
