/*
 * Carries one card's tween state: the card, its target parent, its previous owner and positions
 * along the path.
 */
using com.velvovik.solitaire.ui;
using UnityEngine;
using UnityEngine.UI;

namespace com.velvovik.solitaire.data {
    public class TweenData {
        public UICard   uiCard;
        public Transform parent;
        public GameObject oldOwner;
        public Vector3  startPosition;
        public Vector3  endPosition;
        public Vector3  randomPosition;
        public Vector3  midPosition;
        public bool     last;

        /// <summary>
        /// Only the card is set here, and the other fields keep their defaults until assigned.
        /// </summary>
        public TweenData(UICard card) {
            uiCard = card;
        }
    }
}
