/*
 * Keeps banner, interstitial and video ads ready by wrapping Center.Controller.Ads in a lazily
 * created shared instance that re-requests each kind on a cooldown. Each kind has three fields: a
 * task flag set by the caller, a flag for whether a countdown is active, and the seconds left. The
 * caller must call Update every frame. Update counts down and issues a request when the time runs
 * out. A nonzero request result, or playing or stopping an ad while the task is on, starts a new
 * countdown, and each result is passed to the matching public callback.
 */
using UnityEngine;

public class AdsManager 
{
    private static AdsManager _instance = null;
    public static AdsManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new AdsManager();
            return _instance;
        }
    }

    private const string LOGTAG = "{*}CSharp.AdMob";

    /// <summary>
    /// Seconds from an arming event to the next request, read each time a countdown is armed, so a
    /// change affects only later countdowns; at 3.0 and 60 fps that is about 180 frames.
    /// </summary>
    public float CheckAdRequestCD = 3.0f;
    public System.Action<int> RequestBannerAdCallback = null;
    public System.Action<int> PlayBannerAdCallback = null;
    public System.Action<int> RequestInterstitialAdCallback = null;
    public System.Action<int> PlayInterstitialAdCallback = null;
    public System.Action<int> RequestVideoAdCallback = null;
    public System.Action<int> PlayVideoAdCallback = null;

    /// <summary>
    /// StartTask records that the caller wants requests kept up; Continue means Update is counting
    /// down DeltaTime, the seconds left for that kind.
    /// </summary>
    private bool _requestBannerAdStartTask = false;
    private bool _requestBannerAdContinue = false;
    private float _requestBannerAdCDDeltaTime = 0.0f;

    private bool _requestInterstitialAdStartTask = false;
    private bool _requestInterstitialAdContinue = false;
    private float _requestInterstitialAdCDDeltaTime = 0.0f;

    private bool _requestVideoAdStartTask = false;
    private bool _requestVideoAdContinue = false;
    private float _requestVideoAdCDDeltaTime = 0.0f;
    
    public void Init()
    {
        Center.Controller.Ads.Init();
    }


    /// <summary>
    /// Nothing here calls this, so the caller must run it once per frame. The timer may go below
    /// zero by one frame's delta. Each request method clears its Continue flag, so every countdown
    /// fires only once.
    /// </summary>
    public void Update()
    {
        if(_requestBannerAdContinue)
        {
            _requestBannerAdCDDeltaTime -= Time.deltaTime;
            if(_requestBannerAdCDDeltaTime <= 0.0f)
            {
                _requestBannerAd();
            }
        }

        if(_requestInterstitialAdContinue)
        {
            _requestInterstitialAdCDDeltaTime -= Time.deltaTime;
            if(_requestInterstitialAdCDDeltaTime <= 0.0f)
            {
                _requestInterstitialAd();
            }
        }

        if(_requestVideoAdContinue)
        {
            _requestVideoAdCDDeltaTime -= Time.deltaTime;
            if(_requestVideoAdCDDeltaTime <= 0.0f)
            {
                _requestVideoAd();
            }
        }
    }


    public void StartRequestBannerAdTask()
    {
        _requestBannerAdStartTask = true;
        // Requests at once instead of waiting one cooldown first.
        _requestBannerAd();
    }


    public void StopRequestBannerAdTask()
    {
        // With the flag cleared, a request already in flight still completes, but its result is
        // ignored and RequestBannerAdCallback is not called.
        _requestBannerAdStartTask = false;
        _requestBannerAdContinue = false;
    }


    public void PlayBannerAd()
    {
        // After a play result the countdown is restarted while the task is on, so another banner
        // is fetched later. PlayBannerAdCallback fires whether or not the task is on.
        Center.Controller.Ads.PlayBannerAd(result=>
            {
                if(_requestBannerAdStartTask)
                {
                    _requestBannerAdContinue = true;
                    _requestBannerAdCDDeltaTime = CheckAdRequestCD;
                }

                if(PlayBannerAdCallback != null)
                    PlayBannerAdCallback(result);
            });
    }


    public void StopBannerAd()
    {
        Center.Controller.Ads.StopBannerAd();
        
        // Stopping the banner restarts the countdown, the same as finishing a play does.
        if(_requestBannerAdStartTask)
        {
            _requestBannerAdContinue = true;
            _requestBannerAdCDDeltaTime = CheckAdRequestCD;
        }
    }


    public void StartRequestInterstitialAdTask()
    {
        _requestInterstitialAdStartTask = true;
        _requestInterstitialAd();
    }


    public void StopRequestInterstitialAdTask()
    {
        _requestInterstitialAdStartTask = false;
        _requestInterstitialAdContinue = false;
    }

    
    public void PlayInterstitialAd()
    {
        Center.Controller.Ads.PlayInterstitialAd(result=>
            {
                if(_requestInterstitialAdStartTask)
                {
                    _requestInterstitialAdContinue = true;
                    _requestInterstitialAdCDDeltaTime = CheckAdRequestCD;
                }

                if(PlayInterstitialAdCallback != null)
                    PlayInterstitialAdCallback(result);
            });
    }


    public void StartRequestVideoAdTask()
    {
        // Log lines tag the video task start and stop; the banner and interstitial paths log
        // nothing.
        Debug.Log(LOGTAG + "\t [AdsManager:StartRequestVideoAdTask]" );
        _requestVideoAdStartTask = true;
        _requestVideoAd();
    }


    public void StopRequestVideoAdTask()
    {
        Debug.Log(LOGTAG + "\t [AdsManager:StopRequestVideoAdTask]" );
        _requestVideoAdStartTask = false;
        _requestVideoAdContinue = false;
    }

    
    public void PlayVideoAd()
    {
        Center.Controller.Ads.PlayVideoAd(result=>
            {
                if(_requestVideoAdStartTask)
                {
                    _requestVideoAdContinue = true;
                    _requestVideoAdCDDeltaTime = CheckAdRequestCD;
                }

                if(PlayVideoAdCallback != null)
                    PlayVideoAdCallback(result);
            });
    }

    
    private void _requestBannerAd()
    {
        // Cleared before the call so Update cannot start a second request while this one is
        // pending.
        _requestBannerAdContinue = false;
        
        // Always asks for a top banner with arguments 320 and 100.
        Center.Controller.Ads.RequestBannerAd(CenterNS.AdsCtrller.BannerAdPosition.Top, 320, 100, result=>
            {
                // Results that arrive after the task is stopped are dropped entirely.
                if(_requestBannerAdStartTask)
                {
                    if(RequestBannerAdCallback != null)
                        RequestBannerAdCallback(result);

                    // Example: result 1 with cooldown 3.0 makes Update request again about 3
                    // seconds later. Result 0 leaves the loop idle until a play or stop restarts
                    // the countdown.
                    if(result != 0)
                    {
                        _requestBannerAdContinue = true;
                        _requestBannerAdCDDeltaTime = CheckAdRequestCD;
                    }
                }
            });
    }

    private void _requestInterstitialAd()
    {
        // Cleared first for the same reason as the banner flag, so only one interstitial request
        // is pending from this loop.
        _requestInterstitialAdContinue = false;
        
        Center.Controller.Ads.RequestInterstitialAd(result=>
            {
                if(_requestInterstitialAdStartTask)
                {
                    if(RequestInterstitialAdCallback != null)
                        RequestInterstitialAdCallback(result);

                    if(result != 0)
                    {
                        _requestInterstitialAdContinue = true;
                        _requestInterstitialAdCDDeltaTime = CheckAdRequestCD;
                    }
                }
            });
    }

    private void _requestVideoAd()
    {
        _requestVideoAdContinue = false;
        
        Center.Controller.Ads.RequestVideoAd(result=>
            {
                if(_requestVideoAdStartTask)
                {
                    if(RequestVideoAdCallback != null)
                        RequestVideoAdCallback(result);

                    // Nonzero video results start a new countdown; zero waits for PlayVideoAd to
                    // restart it.
                    if(result != 0)
                    {
                        _requestVideoAdContinue = true;
                        _requestVideoAdCDDeltaTime = CheckAdRequestCD;
                    }
                }
            });
    }
}
