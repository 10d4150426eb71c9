// Stand-in for the ad network behind CenterNS.AdsCtrller (not its code): it serves a blank ad.
// A request answers 0 (loaded) and makes the ad ready; a play answers 0 (shown) and uses the ad
// up. Only a test's own call to Answer may make requests or plays answer a failure code instead.
using System;
using CenterNS;

namespace Services
{
    public class Ads : AdsCtrller
    {
        int _requestCode = 0;
        int _playCode = 0;
        bool _bannerReady, _interstitialReady, _videoReady;

        /// <summary>For tests only: the codes later requests and plays answer (0 = success).</summary>
        public void Answer(int requestCode, int playCode) { _requestCode = requestCode; _playCode = playCode; }

        public override bool IsBannerAdReady { get { return _bannerReady; } }
        public override bool IsInterstitialAdReady { get { return _interstitialReady; } }
        public override bool IsVideoAdReady { get { return _videoReady; } }

        public override void RequestBannerAd(BannerAdPosition pos, int width, int height, Action<int> callback)
        {
            _bannerReady = _requestCode == 0;
            callback(_requestCode);
        }

        public override void RequestInterstitialAd(Action<int> callback)
        {
            _interstitialReady = _requestCode == 0;
            callback(_requestCode);
        }

        public override void RequestVideoAd(Action<int> callback)
        {
            _videoReady = _requestCode == 0;
            callback(_requestCode);
        }

        public override void PlayBannerAd(Action<int> callback)
        {
            _bannerReady = false;
            callback(_playCode);
        }

        public override void PlayInterstitialAd(Action<int> callback)
        {
            _interstitialReady = false;
            callback(_playCode);
        }

        public override void PlayVideoAd(Action<int> callback)
        {
            _videoReady = false;
            callback(_playCode);
        }
    }
}
