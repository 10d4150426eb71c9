/*
 * Gathers the shop, in-app purchase and ad controllers behind one Controller that forwards calls
 * to them. It also keeps one-shot callbacks keyed by an int operation code. SetController must run
 * before Init, UnInit or any IAP_ member, because those use Purchase and Ads without a null check;
 * only Update tolerates a missing ads controller. AdsCtrller and PurchaseCtrller are base classes
 * whose virtual members only record callbacks or do nothing.
 */
using System.Collections.Generic;
using System;

namespace CenterNS {
    public class Controller {
        //ads
        private bool _adsInited = false;
        
        /// <summary>
        /// Unlike Purchase and Ads, the shop controller exists as soon as Controller is
        /// constructed, and SetController does not replace it.
        /// </summary>
        public ShopCtrller Shop = new ShopCtrller();

        public PurchaseCtrller Purchase = null;
        public AdsCtrller Ads = null;
        
        public void SetController(PurchaseCtrller purchase, AdsCtrller ads) {
            this.Purchase = purchase;
            this.Ads = ads;
        }

        public void Init() {
            Ads.Init();
        }

        public void UnInit() {
            Ads.UnInit();
        }



        public bool IAP_IsInited {
            get { return this.Purchase.IsInited; }
        }

        /// <summary>
        /// Init, Purchase and GetInfo pass straight through, so the callbacks fire only when the
        /// concrete purchase controller invokes them.
        /// </summary>
        public void IAP_Init(List<string> productIDs, Action<bool> onCompleted) {
            this.Purchase.Init(productIDs, onCompleted);
        }

        public void IAP_Purchase(string productId, Action<bool, string> onResponse) {
            this.Purchase.Purchase(productId, onResponse);
        }

        public ProductInfo IAP_GetInfo(string productID) {
            return this.Purchase.GetInfo(productID);
        }

        public void Update() {
            if (this.Ads != null)
                this.Ads.Update();
        }

        /// <summary>
        /// Holds at most one pending callback per opcode; a later SendRequest with the same opcode
        /// replaces the earlier callback.
        /// </summary>
        Dictionary<int, Action<int>> _onRequests = new Dictionary<int, Action<int>>();

        /// <summary>
        /// Only records the callback. A null onRequest leaves any callback already stored for that
        /// opcode in place: SendRequest(5, x, a) followed by SendRequest(5, y, null) still keeps a
        /// for opcode 5.
        /// </summary>
        public void SendRequest<T>(int opCode, T instance, Action<int> onRequest) {
            if (onRequest != null)
                this._onRequests[opCode] = onRequest;
        }

        /// <summary>
        /// Each callback is dropped before it fires once, so a request it sends keeps its own
        /// callback; unknown opcodes are ignored.
        /// </summary>
        public void OnRequest(int opCode, int result) {
            if (this._onRequests.ContainsKey(opCode)) {
                Action<int> onRequest = this._onRequests[opCode];
                this._onRequests.Remove(opCode);
                onRequest(result);
            }
        }
    }

    /// <summary>
    /// Each Request and Play method here only stores its callback in the matching protected field,
    /// overwriting any earlier one, so derived ad providers can invoke it later.
    /// </summary>
    public class AdsCtrller {
        public enum BannerAdPosition {
            Top,
            Bottom,
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight,
            Center,
        }

        protected Action<int> _BannerAdRequestCallback = null;
        protected Action<int> _BannerAdPlayCallback = null;

        protected Action<int> _InterstitialAdRequestCallback = null;
        protected Action<int> _InterstitialAdPlayCallback = null;

        protected Action<int> _VideoAdRequestCallback = null;
        protected Action<int> _VideoAdPlayCallback = null;

        public virtual void RequestBannerAd(BannerAdPosition pos, int width, int height, Action<int> callback) {
            this._BannerAdRequestCallback = callback;
        }

        /// <summary>
        /// The setter is private, so in this base class the value stays false; a derived class can
        /// report readiness only by overriding the property.
        /// </summary>
        public virtual bool IsBannerAdReady { get; private set; }

        public virtual void PlayBannerAd(Action<int> callback) {
            this._BannerAdPlayCallback = callback;
        }

        /// <summary>
        /// Reports 0 to the stored play callback and then clears it, so a second stop in a row
        /// calls nothing.
        /// </summary>
        public virtual void StopBannerAd() {
            if (this._BannerAdPlayCallback != null) {
                this._BannerAdPlayCallback(0);
                this._BannerAdPlayCallback = null;
            }
        }

        public virtual void RequestInterstitialAd(Action<int> callback) {
            this._InterstitialAdRequestCallback = callback;
        }

        public virtual bool IsInterstitialAdReady { get; private set; }

        public virtual void PlayInterstitialAd(Action<int> callback) {
            this._InterstitialAdPlayCallback = callback;
        }

        public virtual void RequestVideoAd(Action<int> callback) {
            this._VideoAdRequestCallback = callback;
        }

        public virtual bool IsVideoAdReady { get; private set; }

        public virtual void PlayVideoAd(Action<int> callback) {
            this._VideoAdPlayCallback = callback;
        }

        public virtual void Init() {        
        }

        public virtual void UnInit() {        
        }

        public virtual void Update() {        
        }
    }

    public class ProductInfo {
        public string ProductID;
        public string Price;
    }

    public class PurchaseCtrller {
        
        public bool IsInited = false;
        public bool RequestSucceed = false;

        public List<ProductInfo> Products = new List<ProductInfo>();

        public virtual void Init(List<string> productIDs, Action<bool> onCompleted) {
        }

        public virtual void Purchase(string productId, Action<bool, string> onResponse) { 
        }

        /// <summary>
        /// Linear search by exact, case-sensitive string equality. It returns the first matching
        /// ProductInfo, or null when nothing matches, including when Products is empty.
        /// </summary>
        public ProductInfo GetInfo(string productID) {
            ProductInfo result = null;
            for (int i = 0; i < this.Products.Count; i++) {
                if (this.Products[i].ProductID == productID) {
                    result = this.Products[i];
                    break;
                }
            }

            return result;
        }
    }
}
