// Stand-in for the app store's in-app purchase service behind CenterNS.PurchaseCtrller (not its
// code): there is no store, so every purchase is answered unpaid (false). Only a test's own call
// to AnswerPaid may make it answer otherwise.
using System;
using System.Collections.Generic;
using CenterNS;

namespace Services
{
    public class Store : PurchaseCtrller
    {
        bool _paid = false;

        /// <summary>For tests only: what the next purchases answer.</summary>
        public void AnswerPaid(bool paid) { _paid = paid; }

        /// <summary>Registers the products (the store knows no prices) and reports success.</summary>
        public override void Init(List<string> productIDs, Action<bool> onCompleted)
        {
            foreach (string id in productIDs)
                if (GetInfo(id) == null) Products.Add(new ProductInfo { ProductID = id });
            IsInited = true;
            if (onCompleted != null) onCompleted(true);
        }

        public override void Purchase(string productId, Action<bool, string> onResponse)
        {
            onResponse(IsInited && GetInfo(productId) != null && _paid, productId);
        }
    }
}
