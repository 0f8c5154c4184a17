using NORNERO.Channel;
using System;
using UnityEngine;

namespace NORNERO.ChannelAds.Common
{
    /// <summary>
    /// Also used by OnAdRewarded and OnNetError. There Message holds a reward type or a network
    /// error, not a load failure.
    /// </summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class ChannelAdsClient : AndroidJavaProxy
    {
        AndroidJavaObject AdsView;


        /// <summary>
        /// The base name is the Java ads listener interface. Java invokes the lowercase on* methods
        /// by name, so they must keep those names.
        /// </summary>
        public ChannelAdsClient() : base(Utils.ChannelAdsListenerName)
        {
            AndroidJavaObject androidJavaObject;
            androidJavaObject = new AndroidJavaClass(Utils.UnityActivityClassName).GetStatic<AndroidJavaObject>("currentActivity");
            // The Java ads client is built with (activity, listener), like the store client.
            AdsView = new AndroidJavaObject(Utils.ChannelAdsClassName, new object[] { androidJavaObject, this });
        }
        #region Android Ads Callback Event
        /// <summary>
        /// Event Is ChannelAds Loaded.
        /// </summary>
        public event EventHandler<EventArgs> OnAdLoaded;
        /// <summary>
        /// Event Is ChannelAds Failed to Load.
        /// </summary>
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        /// <summary>
        /// Event Is ChannelAds Been Opened.
        /// </summary>
        public event EventHandler<EventArgs> OnAdOpening;
        /// <summary>
        /// Event Is ChannelAds Play.
        /// </summary>
        public event EventHandler<EventArgs> OnAdStarted;
        /// <summary>
        /// Event Is ChannelAds Rewarded Successful.
        /// </summary>
        public event EventHandler<AdFailedToLoadEventArgs> OnAdRewarded;
        /// <summary>
        /// Event Is ChannelAds Clicked.
        /// </summary>
        public event EventHandler<EventArgs> OnAdClick;
        /// <summary>
        /// Event Is ChannelAds Closed.
        /// </summary>
        public event EventHandler<EventArgs> OnAdClosed;
        /// <summary>
        /// Event Is You Go To Other Applications (e.g. Market).
        /// </summary>
        public event EventHandler<EventArgs> OnAdLeavingApplication;
        /// <summary>
        /// Event Is Video Ads Been Played Finish.
        /// </summary>
        public event EventHandler<EventArgs> OnVideoCloseAfterComplete;
        /// <summary>
        /// Event Is Video No Filling
        /// </summary>
        public event EventHandler<EventArgs> OnFrequency;
        /// <summary>
        /// Event Is Network Error
        /// </summary>
        public event EventHandler<AdFailedToLoadEventArgs> OnNetError;
        #endregion
        /// <summary>
        /// Init ChannelAds Class With Only One Channelid
        /// </summary>
        /// <param name="adUnitId">Ads Mediation AdUnitId</param>
        public void CreateChannelAds(object adUnitId)
        {
            // Wraps one ID so the call below sends it as a single Java argument.
            CreateChannelAds(new object[] { adUnitId });
        }

        /// <summary>
        /// Init ChannelAds Class With AdUnitIds
        /// </summary>
        /// <param name="adUnitId">Ads Mediation AdUnitId</param>
        public void CreateChannelAds(object[] adUnitId)
        {
            // The array is spread as the Java argument list. Three IDs call a three-parameter
            // CreateChannelAds, so the count must match a Java overload.
            AdsView.Call("CreateChannelAds", adUnitId);
        }
        /// <summary>
        /// Load ChannelAds.
        /// </summary>
        public void LoadChannelAds()
        {
            AdsView.Call("LoadChannelAds");
        }

        /// <summary>
        /// Check ChannelAds IsLoaded Successful.
        /// </summary>
        /// <returns></returns>
        public bool IsLoaded()
        {
            // Blocking JNI call that returns the Java boolean directly.
            return AdsView.Call<bool>("IsLoaded");
        }
        /// <summary>
        /// Show ChannelAds
        /// </summary>
        public void ShowChannelAds()
        {
            AdsView.Call("ShowChannelAds");
        }
        /// <summary>
        /// Show ChannelAds With A Node
        /// </summary>
        /// <param name="node">Ads Node</param>
        public void ShowChannelAds(string node)
        {
            // One string argument selects the one-parameter Java overload.
            AdsView.Call("ShowChannelAds", node);
        }
        /// <summary>
        /// Hide ChannelAds.
        /// </summary>
        public void HideChannelAds()
        {
            AdsView.Call("HideChannelAds");
        }
        /// <summary>
        /// Destory ChannelAds.
        /// </summary>
        public void DestroyChannelAds()
        {
            AdsView.Call("DestroyChannelAds");
        }
        /// <summary>
        /// Android Only
        /// Get Ads Mediation Adapter ClassName
        /// </summary>
        /// <returns></returns>
        public string MediationAdapterClassName()
        {
            return AdsView.Call<string>("MediationAdapterClassName");
        }

        public void onAdLoaded()
        {
            // With no subscribers the event is dropped. The Java side gets no signal of that.
            if (OnAdLoaded != null)
            {
                OnAdLoaded(this, EventArgs.Empty);
            }
        }

        public void onAdFailedToLoad(string errorReason)
        {
            if (OnAdFailedToLoad != null)
            {
                var args = new AdFailedToLoadEventArgs()
                {
                    Message = errorReason
                };
                OnAdFailedToLoad(this, args);
            }
        }
        public void onAdOpening()
        {
            if (OnAdOpening != null)
            {
                OnAdOpening(this, EventArgs.Empty);
            }
        }
        public void onAdStarted()
        {
            if (OnAdStarted != null)
            {
                OnAdStarted(this, EventArgs.Empty);
            }
        }
        public void onAdClick()
        {
            if (OnAdClick != null)
            {
                OnAdClick(this, EventArgs.Empty);
            }

        }
        public void onAdClosed()
        {
            if (OnAdClosed != null)
            {
                OnAdClosed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Message carries the reward type string from Java.
        /// </summary>
        public void onAdRewarded(string type)
        {

            if (OnAdRewarded != null)
            {
                var args = new AdFailedToLoadEventArgs()
                {
                    Message = type
                };
                OnAdRewarded(this, args);
            }
        }
        /// <summary>
        /// The Java callback name differs from the event name. Rename it only together with the
        /// Java interface.
        /// </summary>
        public void onAdLeftApplication()
        {
            if (OnAdLeavingApplication != null)
            {
                OnAdLeavingApplication(this, EventArgs.Empty);
            }
        }

        public void onVideoCloseAfterComplete()
        {
            if (OnVideoCloseAfterComplete != null)
            {
                OnVideoCloseAfterComplete(this, EventArgs.Empty);
            }
        }

        public void onFrequency()
        {
            if (OnFrequency != null)
            {
                OnFrequency(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Network errors arrive here, separate from OnAdFailedToLoad. Subscribe to both to see
        /// every failure.
        /// </summary>
        public void onNetError(string error)
        {
            if (OnNetError != null)
            {
                var args = new AdFailedToLoadEventArgs()
                {
                    Message = error
                };
                OnNetError(this, args);
            }
        }

        public T Call<T>(string _methodName)
        {
            return Call<T>(_methodName, new object[] { });
        }

        /// <summary>
        /// Raw passthrough. The name and argument count must match a Java method, or the call fails
        /// at runtime.
        /// </summary>
        public T Call<T>(string _methodName, object[] _content)
        {
            return this.AdsView.Call<T>(_methodName, _content);
        }


        public void Call(string _methodName)
        {
            Call(_methodName, new object[] { });
        }

        public void Call(string _methodName, object[] _content)
        {
            this.AdsView.Call(_methodName, _content);
        }
    }
}
