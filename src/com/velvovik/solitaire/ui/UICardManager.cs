using UnityEngine;

namespace com.velvovik.solitaire.ui
{
	// The card pool: every card off the board waits, cleared, under this object's transform.
	public class UICardManager : MonoBehaviour
	{
		public static UICardManager instance = null;

		// A new card is made from this prefab when the pool is empty.
		public GameObject cardPrefab;

		void Awake()
		{
			instance = this;
		}

		public UICard getCard()
		{
			if (transform.childCount > 0)
			{
				UICard uiCard = transform.GetChild(0).GetComponent<UICard>();
				uiCard.transform.SetParent(null);
				return uiCard;
			}
			return Instantiate(cardPrefab).GetComponent<UICard>();
		}

		public void addCard(UICard uiCard)
		{
			// A card can come back while a tween still moves it (a win animation cut short by a
			// new game); the tween must not pull it out of the pool again.
			LeanTween.cancel(uiCard.gameObject);
			uiCard.clear();
			uiCard.transform.SetParent(transform);
		}
	}
}
