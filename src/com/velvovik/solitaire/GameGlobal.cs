/*
 * Holds static references to the purchase and Soomla managers, which Release clears.
 */
using com.velvovik.solitaire;
using UnityEngine;

namespace com.velvovik.solitaire {
    public class GameGlobal {
        public static PurchaseManager purchaseManager;

        public static SoomlaManager soomlaManager;

        public void Release() {
            purchaseManager = null;
            soomlaManager   = null;
        }
    }
}
