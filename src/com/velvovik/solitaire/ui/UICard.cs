/*
 * Represents one on-screen card. It binds a Card model to face or back sprites from the current
 * theme, handles drag and click input, and moves the card into another UICardCollection: it
 * records a history event, adjusts the score and tweens the moved cards. The static draggedCard
 * allows one drag at a time. The static canClick blocks card input from the start of a move until
 * a tween completes or the cards are placed at once. OnBeginDrag, OnDrag and OnEndDrag run in that
 * order: a failed drop tweens the card back, and a valid one calls moveToNewOwner. A click asks
 * the board for a target, then either moves the card or shakes it.
 */
using System.Collections.Generic;
using com.velvovik.solitaire.data;
using com.velvovik.solitaire.data.state;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace com.velvovik.solitaire.ui
{
	public class UICard : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler
	{
		public Image value;

		public Image image;

		public Image back;

		private Card _card;

		/// <summary>
		/// Holds this card's tween parameters (start, end, parent, old owner). It is created in
		/// Awake and reused for every move of this card.
		/// </summary>
		public TweenData data;

		public CanvasGroup group;

		/// <summary>
		/// Handle of the running shake tween, so that a new wrong click can cancel it. It is null
		/// when no shake is running.
		/// </summary>
		private LTDescr tween;

		/// <summary>
		/// While set, no other card can begin a drag, and OnClicked ignores the click on the
		/// dragged card.
		/// </summary>
		public static UICard draggedCard;

		private bool isDragged;

		private Vector3 startPosition;

		/// <summary>
		/// The pointer position minus the card position at drag start, which keeps the grab point
		/// under the pointer.
		/// </summary>
		private Vector3 dragOffset;

		/// <summary>
		/// The parent before the drag, restored when a drop is rejected.
		/// </summary>
		public Transform oldParent;

		public UICardCollection owner;

		/// <summary>
		/// Cleared when a move starts. It is set back to true when a card tween completes, or at
		/// once when the move is not animated.
		/// </summary>
		public static bool canClick = true;

		public Card card
		{
			get
			{
				return _card;
			}
			set
			{
				// Setting the card always rebinds the sprites, so assigning null hides all three
				// images.
				_card = value;
				bindUI();
			}
		}

		private void Awake()
		{
			data = new TweenData(this);
		}

		private void Start()
		{
		}

		/// <summary>
		/// Detaches the card from its parent and resets its card, ownership and drag state.
		/// </summary>
		public void clear()
		{
			if (base.transform.parent != null)
			{
				base.transform.SetParent(null);
			}
			owner = null;
			card = null;
			isDragged = false;
			oldParent = null;
			owner = null;
		}

		/// <summary>
		/// With no card, all images are hidden and the method returns before the back sprite is
		/// set. A face-down card shows only its back. A face-up card shows its themed base and its
		/// tinted value sprite. The back sprite is refreshed from ThemeState.cardback in both of
		/// the last two cases.
		/// </summary>
		public void bindUI(bool force = false)
		{
			if (_card == null)
			{
				value.gameObject.SetActive(false);
				image.gameObject.SetActive(false);
				back.gameObject.SetActive(false);
				return;
			}
			else if (!_card.visible)
			{
				value.gameObject.SetActive(false);
				image.gameObject.SetActive(false);
				back.gameObject.SetActive(true);
			}
			else
			{
				value.gameObject.SetActive(true);
				image.gameObject.SetActive(true);
				back.gameObject.SetActive(false);
				image.sprite = ThemeLoader.instance.curTheme.getCardBase(card);
				value.color = ThemeLoader.instance.curTheme.getCardColor(card);
				value.sprite = ThemeLoader.instance.curTheme.getCardValue(card);
			}
			back.sprite = ThemeLoader.instance.curTheme.getCardBack(ThemeState.cardback);
		}

		public bool hasChildren()
		{
			// Children without a UICard component are skipped.
			for (int i = 0; i < base.transform.childCount; i++)
			{
				if (base.transform.GetChild(i).gameObject.GetComponent<UICard>() != null)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first UICard child in sibling order, or null if there is none.
		/// </summary>
		public UICard getChild()
		{
			for (int i = 0; i < base.transform.childCount; i++)
			{
				UICard childCard = base.transform.GetChild(i).gameObject.GetComponent<UICard>();
				if (childCard != null)
				{
					return childCard;
				}
			}
			return null;
		}

		/// <summary>
		/// Requires owner to be set.
		/// </summary>
		public bool isInWaste()
		{
			if (owner.isWaste)
			{
				return true;
			}
			return false;
		}

		public void OnBeginDrag()
		{
			if (!canClick)
			{
				return;
			}
			if (MainGame.instance.gameData.isPlaying)
			{
				if (!MainGame.instance.gameData.isDealing)
				{
					// A drag starts only while clicks are allowed, a game is being played and no
					// deal is running. The card must also be face up, with no other card already
					// being dragged.
					if (card.visible && !(draggedCard != null))
					{
						// In a DOWN-direction collection, only the last card in uiCards can be
						// dragged.
						if (owner.direction == DISPLAY_DIRECTION.DOWN && owner.uiCards[owner.uiCards.Count - 1] != this)
						{
							return;
						}
						// A waste card with UICard children cannot be dragged.
						if (isInWaste() && hasChildren())
						{
							return;
						}
						MainGame.instance.cancelHints();
						MainGame.instance.gameData.isGameActive = true;
						startPosition = base.transform.position;
						oldParent = base.transform.parent;
						// The start position and parent are saved before the card moves to the
						// board's card layer, so a rejected drop can restore both.
						base.transform.SetParent(MainGame.instance.gameBoard.cardLayer.transform);
						// For example, with the pointer at (500,300) and the card at (480,320),
						// the offset is (20,-20), and OnDrag keeps the card at the pointer minus
						// (20,-20).
						dragOffset = Input.mousePosition - startPosition;
						isDragged = true;
						draggedCard = this;
					}
				}
			}
		}

		public void OnDrag()
		{
			if (_card.visible)
			{
				if (isDragged)
				{
					base.transform.position = Input.mousePosition - dragOffset;
					base.transform.SetParent(MainGame.instance.gameBoard.transform);
				}
			}
		}

		public void OnEndDrag()
		{
			if (!canClick)
			{
				return;
			}
			// Only the card that began the drag handles its end. draggedCard is cleared before the
			// visibility check, so the drag lock is released even for a face-down card.
			if (draggedCard != this)
			{
				return;
			}
			draggedCard = null;
			if (!card.visible)
			{
				return;
			}
			if (isDragged)
			{
				isDragged = false;
				base.transform.position = Input.mousePosition - dragOffset;
				// A null target means the drop was rejected: the card tweens from where it is back
				// to startPosition under oldParent, and the wrong sound plays. Otherwise the move
				// is passed moved = true, because the card already sits at the drop point.
				UICardCollection dropTarget = MainGame.instance.gameBoard.dragCompleted(this);
				if (dropTarget == null)
				{
					data.parent = oldParent;
					data.endPosition = startPosition;
					data.startPosition = base.transform.position;
					tweenCard(data);
					MainGame.instance.gameData.playWrongSound();
				}
				else
				{
					moveToNewOwner(dropTarget, true);
				}
			}
		}

		public void OnClicked()
		{
			if (!canClick)
			{
				return;
			}
			// Ignores a click on the card that is currently being dragged.
			if (draggedCard == this)
			{
				return;
			}
			if (!MainGame.instance.gameData.isPlaying)
			{
				return;
			}
			else if (MainGame.instance.gameData.isDealing)
			{
				return;
			}
			else if (!card.visible)
			{
				return;
			}
			else if (isDragged)
			{
				return;
			}
			else if (owner.direction == DISPLAY_DIRECTION.DOWN && owner.uiCards[owner.uiCards.Count - 1] != this)
			{
				return;
			}
			else
			{
				MainGame.instance.gameData.isGameActive = true;
				MainGame.instance.cancelHints();
				// The board chooses the target. A null target plays the wrong sound and shakes the
				// card.
				UICardCollection target = MainGame.instance.gameBoard.cardClicked(this);
				if (target == null)
				{
					MainGame.instance.gameData.playWrongSound();
					float delay = 0.04f;
					float angle = 7.5f;
					float dist = 5f;
					// Cancels any running shake and zeroes the rotation, so repeated wrong clicks
					// do not add up.
					if (tween != null)
					{
						LeanTween.cancel(tween.id);
						base.gameObject.transform.localEulerAngles = Vector3.zero;
					}
					// A card without children rotates by 7.5, -15, 15, -15 and 7.5 degrees, a net
					// of zero over 0.32 s (0.04 + 3 × 0.08 + 0.04).
					if (!hasChildren())
					{
						tween = LeanTween.rotateAroundLocal(base.gameObject, new Vector3(0f, 0f, 1f), angle, delay).setOnComplete(delegate
						{
							tween = LeanTween.rotateAroundLocal(gameObject, new Vector3(0f, 0f, 1f), (0f - angle) * 2f, delay * 2f).setOnComplete(delegate
							{
								tween = LeanTween.rotateAroundLocal(gameObject, new Vector3(0f, 0f, 1f), angle * 2f, delay * 2f).setOnComplete(delegate
								{
									tween = LeanTween.rotateAroundLocal(gameObject, new Vector3(0f, 0f, 1f), (0f - angle) * 2f, delay * 2f).setOnComplete(delegate
									{
										tween = LeanTween.rotateAroundLocal(gameObject, new Vector3(0f, 0f, 1f), angle, delay).setOnComplete(delegate
										{
											tween = null;
										});
									});
								});
							});
						});
					}
					else
					{
						// A card with UICard children instead moves to local X 5, -5, 5, -5 and
						// finally 0, over the same 0.32 s.
						tween = LeanTween.moveLocalX(base.gameObject, dist, delay).setOnComplete(delegate
						{
							tween = LeanTween.moveLocalX(gameObject, 0f - dist, delay * 2f).setOnComplete(delegate
							{
								tween = LeanTween.moveLocalX(gameObject, dist, delay * 2f).setOnComplete(delegate
								{
									tween = LeanTween.moveLocalX(gameObject, 0f - dist, delay * 2f).setOnComplete(delegate
									{
										tween = LeanTween.moveLocalX(gameObject, 0f, delay).setOnComplete(delegate
										{
											tween = null;
										});
									});
								});
							});
						});
					}
				}
				else
				{
					moveToNewOwner(target);
				}
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			OnClicked();
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
		}

		public void OnPointerExit(PointerEventData eventData)
		{
		}

		public void moveToNewOwner(UICardCollection newOwner, bool moved = false)
		{
			// removeCards returns the cards being moved. Input is locked until the move finishes.
			UICardCollection source = owner;
			List<UICard> cards = source.removeCards(this);
			canClick = false;
			HistoryEvent historyEvent = new HistoryEvent();
			historyEvent.type = "move";
			historyEvent.oldOwner = source;
			historyEvent.newOwner = newOwner;
			historyEvent.oldScore = MainGame.instance.gameData.score;
			// The index the first moved card will take, so a target that holds 4 cards gives 4.
			historyEvent.newPosition = newOwner.uiCards.Count;
			historyEvent.turned = false;
			bool turnsCard = false;
			// If the source's new top card is face down, the move exposes it, and the history
			// event records it as turned.
			if (source.uiCards.Count > 0)
			{
				int topIndex = source.uiCards.Count - 1;
				if (!source.uiCards[topIndex].card.visible)
				{
					turnsCard = true;
					historyEvent.turned = true;
				}
			}
			// Scoring works as follows. Leaving a foundation for a non-foundation adds
			// undoFoundationPoints. Entering a foundation adds foundationAcePoints for value 0 and
			// foundationPoints otherwise. Any other move from the waste adds moveTurnedPoints. Any
			// other move that exposes a face-down card adds movePoints. The remaining moves score
			// nothing.
			if (source.isFoundation)
			{
				if (!newOwner.isFoundation)
				{
					MainGame.instance.addScore(MainGame.instance.gameData.undoFoundationPoints, true);
				}
			}
			else if (newOwner.isFoundation && !source.isFoundation)
			{
				if (card.value == 0)
				{
					MainGame.instance.addScore(MainGame.instance.gameData.foundationAcePoints, true);
				}
				else
				{
					MainGame.instance.addScore(MainGame.instance.gameData.foundationPoints, true);
				}
			}
			else if (source.isWaste)
			{
				MainGame.instance.addScore(MainGame.instance.gameData.moveTurnedPoints, true);
			}
			else if (turnsCard)
			{
				MainGame.instance.addScore(MainGame.instance.gameData.movePoints, true);
			}
			// oldScore was taken before scoring and score is taken after it, so the event stores
			// both sides of the change.
			historyEvent.score = MainGame.instance.gameData.score;
			MainGame.instance.gameData.addHistoryEvent(historyEvent);
			MainGame.instance.incMoves();
			MainGame.instance.gameData.playFlipSound();
			// For a click move, start positions are captured before addCards. End positions are
			// captured after the board rebind lays the cards out. Each card is then lifted to the
			// card layer and tweened: 0.15 s for FAST, 0.4 s for NORMAL.
			if (!moved)
			{
				for (int k = 0; k < cards.Count; k++)
				{
					UICard movedCard = cards[k];
					// The old owner is stored so that the tween's completion can turn up the
					// source's new top card.
					movedCard.data.oldOwner = source.gameObject;
					movedCard.data.parent = movedCard.transform.parent;
					movedCard.data.startPosition = movedCard.transform.position;
				}
				newOwner.addCards(cards);
				MainGame.instance.gameBoard.bindUI(false);
				if (SolitairePrefs.animationSpeed != ANIM_SPEED.OFF)
				{
					for (int l = 0; l < cards.Count; l++)
					{
						UICard movedCard = cards[l];
						movedCard.data.parent = movedCard.transform.parent;
						movedCard.data.endPosition = movedCard.transform.position;
					}
					for (int m = 0; m < cards.Count; m++)
					{
						UICard movedCard = cards[m];
						movedCard.transform.SetParent(MainGame.instance.gameBoard.cardLayer.transform);
						switch (SolitairePrefs.animationSpeed)
						{
						case ANIM_SPEED.FAST:
							tweenCard(movedCard.data);
							break;
						case ANIM_SPEED.NORMAL:
							tweenCard(movedCard.data, 0, 0.4f);
							break;
						}
					}
				}
				else
				{
					// With animation off, the source's face-down top card is turned up at once
					// unless the source is the deck, and input is unlocked.
					for (int j = 0; j < cards.Count; j++)
					{
						UICard movedCard = cards[j];
						if (movedCard.data.oldOwner != null && movedCard.data.oldOwner != MainGame.instance.gameBoard.uiDeck.gameObject && movedCard.data.oldOwner.GetComponent<UICardCollection>().uiCards.Count > 0)
						{
							source = movedCard.data.oldOwner.GetComponent<UICardCollection>();
							int topIndex = source.uiCards.Count - 1;
							if (!source.uiCards[topIndex].card.visible)
							{
								source.uiCards[topIndex].card.visible = true;
								source.uiCards[topIndex].bindUI();
							}
						}
					}
					canClick = true;
				}
			}
			else
			{
				// For a drag drop there is no tween. Input is unlocked and the exposed card is
				// turned up unless it comes from the deck, then the cards are added to the new
				// owner.
				canClick = true;
				if (source != MainGame.instance.gameBoard.uiDeck && source.uiCards.Count > 0)
				{
					int topIndex = source.uiCards.Count - 1;
					if (!source.uiCards[topIndex].card.visible)
					{
						source.uiCards[topIndex].card.visible = true;
						source.uiCards[topIndex].bindUI();
					}
				}
				newOwner.addCards(cards);
				MainGame.instance.gameBoard.bindUI(false);
			}
			// After every move, hints are recomputed and the game is saved.
			MainGame.instance.getHints();
			GameData.instance.saveGame();
		}

		public bool visible
		{
			get
			{
				return _card.visible;
			}
			set
			{
				_card.visible = value;
			}
		}

		/// <summary>
		/// Shows the card at startPosition and moves it to endPosition over speed seconds, after a
		/// delay given in milliseconds (200 means 0.2 s). On completion it reparents the card,
		/// turns it face up, rebinds it and unlocks input. It also turns up the old owner's
		/// face-down top card unless that owner is the deck.
		/// </summary>
		public void tweenCard(TweenData moveData, int delay = 0, float speed = 0.15f)
		{
			moveData.uiCard.gameObject.SetActive(true);
			moveData.uiCard.gameObject.transform.position = moveData.startPosition;
			LeanTween.move(moveData.uiCard.gameObject, moveData.endPosition, speed).setDelay((float)delay / 1000f).setEase(LeanTweenType.easeInQuad)
				.setOnStart(delegate
				{
				})
				.setOnUpdateParam(moveData)
				.setOnUpdate(delegate(float value, object p)
				{
					((TweenData)p).uiCard.gameObject.SetActive(true);
				})
				.setOnCompleteParam(moveData)
				.setOnComplete(delegate(object p)
				{
					TweenData tweenData = (TweenData)p;
					tweenData.uiCard.transform.SetParent(tweenData.parent);
					tweenData.uiCard.card.visible = true;
					tweenData.uiCard.bindUI();
					canClick = true;
					if (tweenData.oldOwner != null && tweenData.oldOwner != MainGame.instance.gameBoard.uiDeck.gameObject && tweenData.oldOwner.GetComponent<UICardCollection>().uiCards.Count > 0)
					{
						UICardCollection oldCollection = tweenData.oldOwner.GetComponent<UICardCollection>();
						int topIndex = oldCollection.uiCards.Count - 1;
						if (!oldCollection.uiCards[topIndex].card.visible)
						{
							oldCollection.uiCards[topIndex].card.visible = true;
							oldCollection.uiCards[topIndex].bindUI();
						}
					}
				}, moveData);
		}
	}
}
