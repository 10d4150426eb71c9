/*
 * Spends or adds in-game currency on Center.Data.User, and routes real-money product purchases to
 * Center.Controller.Purchase. Each outcome is reported through an AsyncResult callback. The most
 * recent callback is kept in one shared field, so a newer call replaces the handler that an
 * earlier pending purchase would report to.
 */
using System;

namespace CenterNS {
    public class ShopCtrller {
        private Action<AsyncResult> _paidHander = null;

        public void Init() {
        }

        public void UnInit() {
        }

        /// <summary>
        /// Result 0 means the balance covered the cost and was deducted; for example, 100 minus a
        /// cost of 30 leaves 70. Result 2 means the balance fell short and nothing changed. For RMB
        /// the method returns immediately without calling onPaid, and the deduction is not saved
        /// here.
        /// </summary>
        public void Purchase(int currencyType, long currencyCount, Action<AsyncResult> onPaid, Object param) {
            this._paidHander = onPaid;

            if (currencyType == (int)ShopData.CurrencyType.RMB) {
                return;
            }

            int result = -1;
            if (Center.Data.User.Currency[currencyType] >= currencyCount) {
                Center.Data.User.Currency[currencyType] -= currencyCount;
                result = 0;
                if (this._paidHander != null)
                    this._paidHander(new AsyncResult(result, param));
            } else {
                result = 2;
                if (this._paidHander != null)
                    this._paidHander(new AsyncResult(result, param));
            }

           

            switch (currencyType) {
                case (int)ShopData.CurrencyType.Money:
                    break;
                case (int)ShopData.CurrencyType.Diamond:
                    break;
            }
        }

        public void PurchaseMoney(string productID, Action<AsyncResult> onPaid, Object param) {
            this._paidHander = onPaid;

            // Success maps to 0 and failure to -1. _paidHander is read when the response arrives,
            // not when the request was made.
            Center.Controller.Purchase.Purchase(productID, (succeeded, pid)=>{
                int result = (succeeded == true ? 0 : -1);
                AsyncResult ar = new AsyncResult(result, param);
                if (this._paidHander != null)
                    this._paidHander(ar);
            });            
        }

        /// <summary>
        /// Saves immediately after adding, so each call also increments UserData.Version once.
        /// </summary>
        public void AddCurrency(int currencyType, long currencyCount) {
            Center.Data.User.Currency[currencyType] += currencyCount;

            Center.Data.User.Save();
            switch (currencyType) {
                case (int)ShopData.CurrencyType.Money:
                    break;
                case (int)ShopData.CurrencyType.Diamond:
                    break;
            }
        }
    }
}
