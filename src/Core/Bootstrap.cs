/*
 * Runs the game's startup sequence once, from the singleton's Awake: it builds an ordered list of
 * init actions, lets a subclass amend that list, then invokes each action in turn. Later steps
 * depend on earlier ones; for example, analytics reads the player id from Server, so Server must
 * be set up first. After boot, the component forwards pause and resume to analytics, Facebook, the
 * server queue and ads. It frees memory on low-memory warnings and turns the Escape key into a
 * system back event. Subclasses must supply the cross-promotion and interstitial steps and may
 * override any other step.
 */
using System;
using System.Collections.Generic;
using Core.Analytics;
using Core.Audio;
using Core.Ads;
using Core.Commands;
using Core.Debugging;
using Core.Events;
using Core.Extensions;
using Core.GDPR;
using Core.Localisation;
using Core.Managers;
using Core.Utils;
using Core.VideoPlayer;
using Evrario;
using Evrario.Market;
using UI;
using UnityEngine;
using Application = UnityEngine.Application;

namespace Core
{
    /// <summary>
    /// Abstract: a concrete subclass must implement InitCrossPromotionInterstitialsAndBanners and
    /// InitAdsCanShowInterstitial before it can be placed in a scene.
    /// </summary>
    public abstract class Bootstrap : MonoSingleton<Bootstrap>
    {
        // PROTECTED
        [SerializeField] protected Canvas m_canvas;

        /// <summary>
        /// Actions run in insertion order, so position in this list is the dependency order between
        /// systems.
        /// </summary>
        protected List<Action> m_initList = new List<Action>();

        // PRIVATE
        [SerializeField]
        private GDPRData m_gdprData;

        protected Bootstrap() { }
        
        protected override void Init() 
        {
        }

        protected override void Awake()
        {
            base.Awake();

            // Only Android gets an explicit 60 fps target; other platforms keep Unity's default
            // frame rate.
            if (Application.platform == RuntimePlatform.Android)
                Application.targetFrameRate = 60;

            GenerateInitList();
            // Runs after the base list is built, so an override can insert, remove or reorder
            // steps before any of them execute.
            AmmendInitList();
            // All steps run synchronously inside Awake. An exception in one step stops every step
            // after it. An action must not add to or remove from m_initList, or the foreach throws
            // InvalidOperationException.
            foreach(Action action in m_initList)
            {
                action();
            }
        }

        private void GenerateInitList()
        {
            m_initList.Add(InitDebugger);
            m_initList.Add(InitUnversionedClass);
            m_initList.Add(InitFacebook);
            m_initList.Add(TextManager.Initialize);
            // Server comes before analytics and pause handling, which both read Server.Instance.
            m_initList.Add(InitServer);
            m_initList.Add(InitGameSettings);
            m_initList.Add(InitPlayerHandler);
            m_initList.Add(InitSaveDataManager);
            m_initList.Add(InitMenuObserver);
            m_initList.Add(InitRateAppManager);
            m_initList.Add(InitCrossPromotionManager);
            m_initList.Add(InitHapticFeedback);
            m_initList.Add(AudioManager.Instantiate);
            m_initList.Add(InitAppDelegateLoudspeaker);
            m_initList.Add(InitCrossPromotionInterstitialsAndBanners);
            m_initList.Add(InitAnalytics);
            m_initList.Add(InitNotifications);
            m_initList.Add(InitAdsManager);
            m_initList.Add(InitAdsCanShowInterstitial);
            m_initList.Add(InitProductManager);
            m_initList.Add(InitDeviceSettingsManager);
            // Uses m_canvas, which must be assigned in the inspector before the scene loads.
            m_initList.Add(InitScreenManager);
            m_initList.Add(InitInventoryItemManager);
            m_initList.Add(InitUseStats);
            m_initList.Add(InitGDPR);
            m_initList.Add(InitAppsFlyer);
            m_initList.Add(SendBootUAEvents);
            
        }

        protected virtual void AmmendInitList() { }

        protected virtual void InitDebugger()
        {
            Debugger.Init(typeof(SharedSystems.Systems));
        }

        protected virtual void InitUnversionedClass()
        {
            // Type.GetType with an unqualified name only searches the calling assembly and
            // mscorlib. If no such type exists, it returns null and this step does nothing. The
            // created instance is not kept.
            string className = "UnversionedClass";
            Type type = System.Type.GetType(className);
            if (type != null)
            {
                System.Activator.CreateInstance(type);
            }
        }

        protected virtual void InitFacebook()
        {
            // On a first launch, FB.Init is called with the callbacks below. If the SDK is already
            // initialised, only the app activation is logged.
            if (!global::Facebook.Unity.FB.IsInitialized)
            {
                global::Facebook.Unity.FB.Init(FBInitCallback, FBOnHideUnity);
            }
            else
            {
                global::Facebook.Unity.FB.ActivateApp();
            }
        }

        protected abstract void InitCrossPromotionInterstitialsAndBanners();

        protected virtual void InitServer()
        {
            Server.Instance.Touch();
        }

        protected virtual void InitGameSettings()
        {
            GameSettingsManager.Instance.Touch();
        }

        protected virtual void InitSaveDataManager()
        {
            SaveDataManager.Instance.Touch();
        }

        protected virtual void InitAnalytics()
        {
            // A null or empty id is normalised to null, so Handler starts without a player id.
            if (string.IsNullOrEmpty(Server.Instance.AuthDetails.authPlayerId))
            {
                Handler.Initialize(null);
            }
            else
            {
                Handler.Initialize(Server.Instance.AuthDetails.authPlayerId);
            }
            AssignEventsToAnalyticsHandler();
        }

        protected virtual void InitNotifications()
        {
            LocalPushNotification.CancelAllLocalNotifications();
        }

        protected virtual void InitAdsManager()
        {
            AdsManager.Instance.Touch();
            AdsManager.Instance.SetBannerPosition(AdsManager.BannerPosition.BOTTOM);
            // Banners are enabled only when SlowDeviceCheck does not flag the device as slow.
            AdsManager.Instance.EnableBannerAds(!SlowDeviceCheck.IsSlowDevice());
            AdsManager.Instance.LoadInterstitial();
        }

        protected abstract void InitAdsCanShowInterstitial();
        
        protected virtual void InitProductManager()
        {
            ProductManager.Instance.Touch();
        }

        protected virtual void InitAppsFlyer()
        {
            AppsFlyerSetup.Instance.Touch();
        }

        protected virtual void InitScreenManager()
        {
            ScreenManager.Instance.SetRootCanvas(m_canvas);
        }

        protected virtual void InitUseStats()
        {
            UseStatsManager.Instance.Touch();
        }

        protected virtual void InitGDPR()
        {
            GDPRManager.Instance.SetGDPRData(m_gdprData);
            GDPRManager.Instance.CheckGPDR();
        }
        
        private void SendBootUAEvents()
        {

        }

        protected virtual void InitMenuObserver()
        {
            MenuObserver.Instance.Touch();
        }

        protected virtual void InitPlayerHandler()
        {
            PlayerHandler.Instance.Touch();
        }

        protected virtual void InitRateAppManager()
        {
            RateAppManager.Instance.Touch();
        }

        protected virtual void InitCrossPromotionManager()
        {
            CrossPromotionManager.Instance.Touch();
        }
        
        protected virtual void InitHapticFeedback()
        {
            HapticFeedbackManager.Instance.Touch();
        }

        protected virtual void InitAppDelegateLoudspeaker()
        {
            AppDelegateLoudspeaker.Instance.SetReadyForMessages();
            // Subscribes to a static event, so HandleRecievedMemoryWarning runs for every warning
            // after boot.
            AppDelegateLoudspeaker.ReceivedMemoryWarning += HandleRecievedMemoryWarning;
        }
        
        protected virtual void InitDeviceSettingsManager()
        {
            DeviceSettingsManager.Instance.Touch();
        }

        protected virtual void InitInventoryItemManager()
        {
            InventoryItemManager.Instance.Touch();
        }
        
        public void OnApplicationPause(bool paused)
        {
            // On pause, time-spent tracking is closed and pending analytics and server data are
            // flushed, because the app may be killed while in the background.
            if (paused)
            {
                AnalyticUAEvents.EndYTimeSpentInXHours();
                Handler.FlushSession();
                Server.Instance.FlushQueue();
            }
            else
            {
                ProcessUnPause();
            }
        }

        private void ProcessUnPause()
        {
            AnalyticUAEvents.TryToSendEventYSessionsInXHours();
            AnalyticUAEvents.BeginYTimeSpentInXHours();
            // A resume can arrive before FBInitCallback has fired, so activation is only sent once
            // the SDK reports it is initialised.
            if (global::Facebook.Unity.FB.IsInitialized)
            {
                global::Facebook.Unity.FB.ActivateApp();
            }
            AdsManager.Instance.LockScreen();
        }

        private void HandleRecievedMemoryWarning()
        {
            // Unloads assets that nothing references and drops the cached web images.
            Resources.UnloadUnusedAssets();
            WebImage.ClearCache();
        }

        private void FBInitCallback()
        {
            if (global::Facebook.Unity.FB.IsInitialized)
            {
                global::Facebook.Unity.FB.ActivateApp();
            }
            else
            {
                Debug.Log("Failed to Initialize the Facebook SDK");
            }
        }
        /// <summary>
        /// Sets timeScale to 0 while Facebook UI hides the game and back to 1 afterwards. This
        /// overwrites any other timeScale the game had set.
        /// </summary>
        private void FBOnHideUnity(bool isGameShown)
        {
            if (!isGameShown)
            {
                Time.timeScale = 0;
            }
            else
            {
                Time.timeScale = 1;
            }
        }

        protected override void Update() {
            base.Update();

            // On Android, the device back button arrives as KeyCode.Escape.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                GeneralEvents.SendSystemBackPressedEvent();
            }
        }

        /// <summary>
        /// Called at the end of InitAnalytics, after Handler.Initialize, so an override can wire
        /// game events to the initialised handler.
        /// </summary>
        protected virtual void AssignEventsToAnalyticsHandler()
        {

        }
    }
}
