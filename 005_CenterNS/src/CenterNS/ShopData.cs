/*
 * Holds the shop catalogue as lists of ShopItem keyed by an int. Its CurrencyType enum, with
 * values 0, 1 and 2, also indexes UserData.Currency.
 */
using System;
using System.Collections.Generic;

namespace CenterNS {
    [System.Serializable]
    public class ShopData {

        public Action ChangedHander = null;

        public Dictionary<int, List<ShopItem>> ShopItems = new Dictionary<int, List<ShopItem>>();

        public enum CurrencyType {
            Money = 0,
            Diamond,
            RMB
        }

        public class ShopItem {
            public int ItemType;			// item type(it can be a car, tools, gold coins)
            public long ItemCount;

            public int CurrencyType;					// the type of this item's currency
            public long CurrencyCount;					// the price of this item

            public string ProductID;

            /// <summary>
            /// These are display strings that show dashes until they are set, kept separate from
            /// the numeric CurrencyType and CurrencyCount used for paying.
            /// </summary>
            public string PriceCurrencyType = "--";
            public string PriceCurrencyCount = "---";

            public override string ToString() {

                return string.Format("ShopItem : [ItemType : {0}, ItemCount : {1}, CurrencyType : {2}, CurrencyCount : {3}, ProductID : {4}, PriceCurrencyType : {5}, PriceCurrencyCount : {6}]",
                                     ItemType, ItemCount, CurrencyType, CurrencyCount, ProductID, PriceCurrencyType, PriceCurrencyCount);
            }
        }

        public void Init() {
        }
    }
}
