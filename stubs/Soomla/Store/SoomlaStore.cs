// Stand-in for Soomla's store (Soomla.Store, in-app billing not rebuilt): answers unpaid, so every purchase and restore fails unless a test sets testPaid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store {
	public static class SoomlaStore {
		/// <summary>Only a test's own call sets this; nothing in the game or the host does.</summary>
		public static bool testPaid = false;

		public static bool Initialized { get; private set; }

		private static readonly List<string> bought = new List<string>();

		public static void Initialize() {
			Initialized = true;
			Debug.Log("SoomlaStore: initialized");
		}

		/// <summary>Answers on the next frame, as the market does after its dialog: paid only when testPaid.</summary>
		public static void BuyMarketItem(string productId, Action<string, bool> onDone) {
			Debug.Log("SoomlaStore: buy " + productId);
			Host.NextFrame(() => {
				bool paid = Initialized && testPaid;
				if (paid && !bought.Contains(productId)) {
					bought.Add(productId);
				}
				Debug.Log("SoomlaStore: " + productId + (paid ? " paid" : " not paid"));
				onDone(productId, paid);
			});
		}

		/// <summary>Lists, on the next frame, what was bought while paid; fails unless testPaid.</summary>
		public static void RestoreTransactions(Action<bool, List<string>> onDone) {
			Debug.Log("SoomlaStore: restore");
			Host.NextFrame(() => {
				bool paid = Initialized && testPaid;
				Debug.Log("SoomlaStore: restore " + (paid ? "done" : "failed"));
				onDone(paid, paid ? new List<string>(bought) : new List<string>());
			});
		}
	}
}
