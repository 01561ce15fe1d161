/*
 * A Unity component that holds one pile of card views and lays them out on screen. Cards arrive
 * through addCard, which takes each one from its previous owner and parks it, inactive, under this
 * object. bindUI then activates the cards and chains each one as a child of the card beneath it,
 * so local offsets add up down the pile. canAdd checks a card against the top card, removeCards
 * splits off a run for dragging, and clear hands every card to UICardManager.instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using com.velvovik.solitaire.data;

namespace com.velvovik.solitaire.ui {

	public class UICardCollection : MonoBehaviour
	{
		public Image pileSpace;
		public List<UICard> uiCards = new List<UICard>();

		public bool isFoundation;
		public bool isWaste;
		public bool isTableau;

		public int columnId;

		/// <summary>
		/// -1 selects the fanned layout in bindUI, which offsets every card; any other value
		/// offsets only that many cards from the top.
		/// </summary>
		private int _displayNum = -1;
		public int displayNum {
			set {
				_displayNum = value;
			}
			get {
				return _displayNum;
			}
		}

		private DISPLAY_DIRECTION _direction;
		public DISPLAY_DIRECTION direction {
			set {
				_direction = value;
			}
			get {
				return _direction;
			}
		}

		private USE_DIRECTION _useDirection;
		public USE_DIRECTION useDirection {
			get {
				return _useDirection;
			}
		}

		private float _displayOffset;
		public float displayOffset {
			set {
				_displayOffset = value;
			}
			get {
				return _displayOffset;
			}
		}

		/// <summary>
		/// This is the only place useDirection is set, because that property has no setter.
		/// </summary>
		public void init (DISPLAY_DIRECTION dir,
		                  USE_DIRECTION use,
		                  float displayOffset,
		                  int displayCount,
		                  bool isFoundation,
		                  bool isWaste,
		                  bool isTableau)
		{
			this._direction = dir;
			this._useDirection = use;

			this._displayNum = displayCount;
			this._displayOffset = displayOffset;
			this.isTableau = isTableau;
			this.isFoundation = isFoundation;
			this.isWaste = isWaste;
		}

		public void clear()
		{
			// Cards are taken from the front and returned to UICardManager.instance one at a time,
			// so the Clear call that follows only runs on an empty list.
			while (uiCards.Count > 0) {
				UICard card = uiCards [0];
				uiCards.RemoveAt (0);
				UICardManager.instance.addCard(card);
			}
			uiCards.Clear ();
		}

		public void addCard(UICard uiCard, bool visible = false)
		{
			// The card is removed from its old owner before being added here, so it is listed in
			// one collection at a time.
			if (uiCard.owner) {
				uiCard.owner.removeCard (uiCard);
			}
			uiCard.owner = this;
			uiCards.Add (uiCard);
			uiCard.gameObject.transform.SetParent (this.gameObject.transform);

			uiCard.gameObject.transform.localPosition = Vector3.zero;
			uiCard.gameObject.transform.localEulerAngles = Vector3.zero;
			uiCard.gameObject.transform.localScale = Vector3.one;
			
			// The card stays hidden until bindUI activates it. The visible flag is only ever set
			// to true here, never cleared.
			uiCard.gameObject.SetActive(false);

			if (visible && uiCard.card != null) {
				uiCard.card.visible = visible;
			}
			uiCard.bindUI (false);
		}

		public void addCards(List<UICard> uiCardList)
		{
			foreach (UICard card in uiCardList) {
				this.addCard (card);
			}
		}

		/// <summary>
		/// Returns zero or one card. Unlike removeCards, it leaves the card's transform parent as
		/// it is.
		/// </summary>
		public List<UICard> removeCard(UICard card)
		{
			List<UICard> removes = new List<UICard>();
			int index = uiCards.IndexOf (card);
			if (index != -1) {
				uiCards [index].owner = null;
				removes.Add (uiCards [index]);
				uiCards.RemoveAt (index);
			}
			return removes;
		}

		public List<UICard> removeCards(UICard startCard)
		{
			List<UICard> removes = new List<UICard>();
			int index = uiCards.IndexOf (startCard);
			if (index != -1) {
				// Removes everything from startCard to the top. For example, with 5 cards and
				// startCard at index 2, it returns cards 2, 3 and 4 in bottom-to-top order, each
				// reparented to the game board.
				while (uiCards.Count > index) {
					uiCards [index].owner = null;
					uiCards[index].gameObject.transform.SetParent(MainGame.instance.gameBoard.transform);
					removes.Add(uiCards[index]);
					uiCards.RemoveAt(index);
				}
			}
			return removes;
		}

		public bool isEmpty()
		{
			if (uiCards.Count == 0) {
				return true;
			}
			return false;
		}

		public Vector3 getHintPosition()
		{
			// displayOffset is in canvas units, so it is scaled by scaleFactor to give a world
			// position one step past the top card.
			if (isTableau && uiCards.Count > 0) {
				Vector3 pos = uiCards [uiCards.Count - 1].transform.position;
				if (this.direction == DISPLAY_DIRECTION.HORIZON) {
					pos.x += this.displayOffset * MainGame.instance.mainCanvas.scaleFactor;
				} else {
					pos.y += this.displayOffset * MainGame.instance.mainCanvas.scaleFactor;
				}
				return pos;
			}
			return transform.position;
		}

		public void bindUI(bool cards = false)
		{
			Vector3 offset = new Vector3 ();
			if (_displayNum == -1) {
				UICard lastCard = null;
				// Fanned layout. Each offset is relative to the previous card and is halved after
				// a face-down card. With offset 30, two face-down cards followed by one face-up
				// card, the cards sit at 0, 15, 30 and 60.
				for (int i = 0; i < uiCards.Count; i++) {
					UICard card = uiCards [i];
					card.gameObject.SetActive (true);
					if (lastCard != null) {
						card.gameObject.transform.SetParent (lastCard.transform);
						if (this.direction == DISPLAY_DIRECTION.HORIZON) {
							if (lastCard.card.visible) {
								offset.x = displayOffset;
							} else {
								offset.x = displayOffset / 2;
							}
							offset.y = 0;
						} else {
							offset.x = 0;
							if (lastCard.card.visible) {
								offset.y = displayOffset;
							} else {
								offset.y = displayOffset / 2;
							}
						}
						card.transform.localPosition = offset;
					} else {
						card.transform.SetParent (transform);
					}
					lastCard = card;
				}
			} else {
				// All cards are first chained at zero offset so that the lower cards sit exactly
				// on top of each other.
				for (int i = 0; i < uiCards.Count; i++) {
					UICard card = uiCards [i];
					if (i == 0) {
						card.transform.SetParent (transform);
					} else {
						card.transform.SetParent (uiCards[i - 1].transform);
					}
					card.gameObject.SetActive (true);
					card.transform.localPosition = Vector3.zero;
				}
				// max is the smaller of the card count and displayNum.
				int max = uiCards.Count >= displayNum ? displayNum : uiCards.Count;
				// i counts down from the top card. The deepest shown card (i == max - 1) keeps a
				// zero offset, so with displayNum 3 exactly three cards are spread out.
				for (int i = 0; i < max; i++) {
					UICard card = uiCards[uiCards.Count - i - 1];

					card.gameObject.SetActive (true);

					if (this.direction == DISPLAY_DIRECTION.HORIZON) {
						if (i != max - 1) {
							offset.x = displayOffset;
						} else {
							offset.x = 0;
						}
						offset.y = 0;
					} else {
						offset.x = 0;
						if (i != max - 1) {
							offset.y = displayOffset;
						} else {
							offset.y = 0;
						}
					}
					card.transform.localPosition = offset;
				}
			}

			// Passing true also asks each card to rebind its own visuals.
			if (cards) {
				for (int i = 0; i < uiCards.Count; i++) {
					uiCards[i].bindUI(false);
				}
			}

			if(pileSpace != null)
			{
				pileSpace.sprite = ThemeLoader.instance.curTheme.pileSpace;
				// A sprite whose rect is not 176 wide is shown at half its rect size; a 176-wide
				// sprite gets 88 by 134.
				if(pileSpace.sprite.rect.width != 176)
				{
					pileSpace.rectTransform.sizeDelta = new Vector2(pileSpace.sprite.rect.width / 2, pileSpace.sprite.rect.height / 2);
				}
				else
				{
					pileSpace.rectTransform.sizeDelta = new Vector2(88,134);
				}
				if(!Utils.isPhone)
				{
					pileSpace.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
				}
			}
			// The scale is assigned outright, not multiplied, so repeated bindUI calls do not
			// shrink the pile further.
			if(!Utils.isPhone)
			{
				this.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
			}
		}
		
		/// <summary>
		/// Uses the top card when there is one, otherwise the collection itself, converting
		/// sizeDelta to world units through scaleFactor.
		/// </summary>
		public Bounds GetMaxBounds() 
		{ 
			var bounds = new Bounds();
			RectTransform rect;
			if(uiCards.Count > 0)
			{
				rect = uiCards [uiCards.Count - 1].GetComponent<RectTransform>();
			} else {
				rect = this.gameObject.GetComponent<RectTransform> ();
			}
			bounds.size = rect.sizeDelta * MainGame.instance.mainCanvas.scaleFactor;
			bounds.center = rect.transform.position;
			return bounds;
		}

		public bool canAdd(Card card) {
			// ASSENDING piles take value 0 when empty, then the same suit one higher. Other piles
			// take value 12 when empty, then the opposite color one lower. A top card with null
			// card data rejects everything.
			if (_useDirection == USE_DIRECTION.ASSENDING) {
				if (uiCards.Count == 0) {
					if (card.value == 0) {
						return true;
					}
				} else {
					UICard topCard = uiCards [uiCards.Count - 1];
					if (topCard.card != null && topCard.card.suit == card.suit && (topCard.card.value + 1) == card.value) {
						return true;
					}
				}
			} else {
				if (uiCards.Count == 0) {
					if (card.value == 12) {
						return true;
					}
				} else {
					UICard topCard = uiCards [uiCards.Count - 1];
					if (topCard.card != null && topCard.card.color != card.color && (topCard.card.value - 1) == card.value) {
						return true;
					}
				}
			}

			return false;
		}
	}
}
