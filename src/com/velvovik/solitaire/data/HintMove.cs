/*
 * Holds one suggested move: a card plus the collections it would leave and join.
 */
using UnityEngine;
using com.velvovik.solitaire.ui;

namespace com.velvovik.solitaire.data
{	
	public class HintMove {

		public UICard	uiCard;
		public UICardCollection	fromCollection;
		public UICardCollection	toCollection;

		public HintMove() {
		}
	}
}
