/*
 * Serializable record of one store entry, with its identifier, display text, cost, reward amount
 * and flags for listing and ordering.
 */
using System;

namespace com.velvovik.solitaire.data
{
    [Serializable]
    public class StoreItemData
    {
        public string sku;
        public string title;
        public string spriteName;
        public string cost;
        public int reward;
        public string extra;
        public bool removeAdds;
        public bool featuredItem;
        public int displayPriority;
        public bool storeItem;
    }
}
