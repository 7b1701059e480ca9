/*
 * Singleton that, on Start, fetches the existing player or creates one depending on whether the
 * auth details hold a player ID. It keeps the latest Player handed back by PlayerServer's delegate
 * callbacks. It pushes changes back to the server: the push notification token, the first
 * non-empty country code, and ad-attribution data. Attribution data is held in m_conversionData
 * until a player is also present. ProcessConversionData runs from both HandleConversionData and
 * SetPlayer, so it works whichever arrives first. The notification and country handlers are
 * subscribed in Awake.
 */
using System;

using Core.Analytics;
using Core.Utils;
using EvrarioObjects;
using FenvaDex;
using UnityEngine;
using Evrario.Utils;

using Evrario.Market;
using Core;
using Core.Debugging;

public class PlayerHandler : MonoSingleton<PlayerHandler>, PlayerServer.IDelegateCreate
{
	/// <summary>
	/// Pending attribution data; cleared only after a player was present to process it.
	/// </summary>
	private Player.Acquisition m_conversionData;

    protected PlayerServer m_playerServer;
	private Player m_player;

	/// <summary>
	/// Ensures the country code is sent at most once for this object's lifetime.
	/// </summary>
	private bool m_sentCountryCode = false;
	// Use this for initialization
	protected override void Init()
	{
		//had to remove from ctor
        m_playerServer = new PlayerServer(this);
	}

	protected override void Awake()
	{
		base.Awake();
		AppDelegateLoudspeaker.RegisteredForRemoteNotifications += GotNotificationToken;
        DeviceSettings.RecievedCountryCode += HandleRecievedCountryCode;
	}
	
	protected override void Start () 
	{
		base.Start();
		// An empty auth player ID means no server player exists yet, so one is created rather than
		// fetched.
		if(string.IsNullOrEmpty (DravoviaServer.Instance.AuthDetails.authPlayerId))
		{
			CreatePlayer();
		}
		else
		{
			m_playerServer.GetPlayer();
		}	
	}
	
	/// <summary>
	/// Virtual so a subclass can change how creation is started.
	/// </summary>
	protected virtual void CreatePlayer()
	{
		m_playerServer.CreatePlayer();
	}

	public bool HasAuthPlayer()
    {
		return (!string.IsNullOrEmpty(DravoviaServer.Instance.AuthDetails.authPlayerId));
	}
	
	public Player GetPlayer()
	{
		return m_player;
	}
	public string GetPlayerID()
	{
		// Reads the auth details each call, so this can return an ID before m_player has loaded.
		return DravoviaServer.Instance.AuthDetails.authPlayerId;
	}
	
    public void HandleConversionData(Player.Acquisition conversionData)
    {
        m_conversionData = conversionData;
        ProcessConversionData();
    }

    private void ProcessConversionData()
    {
        // With no player yet, this does nothing and the data stays pending for SetPlayer.
        if (m_conversionData != null && m_player != null)
        {
            bool acquisitionUpdated = false;
            Player.Acquisition playerAcquisition = null;

            // Organic data is only recorded when the player has no acquisition at all; an organic
            // player who already has one triggers no update.
            if (m_conversionData.status == AppsFlyerTrackerCallbacks.CONVERSION_STATUS_ORGANIC)
            {
                playerAcquisition = m_player.GetOrganicAcquisition();
                if(m_player.acquisition == null)
                {
                    //this is populating for the first time, we want to create the acquisition object plugin he status here.
                    playerAcquisition = new Player.Acquisition();
                    playerAcquisition.status = m_conversionData.status;
                    acquisitionUpdated = true;
                }
            }
            else
            {
                //non organic, create the hash and look for organic acquisition object matching the hash 
                m_conversionData.campaignHash = m_conversionData.campaign.CalculateMD5Hash();
                // Non-organic records are matched by campaign hash, so a campaign never seen
                // before gets a new acquisition.
                m_conversionData.sourceHash = m_conversionData.source.CalculateMD5Hash();

                playerAcquisition = m_player.GetAcquisitionWithCampaignHash(m_conversionData.campaignHash);
                if (playerAcquisition == null)
                {
                    //Not found create one
                    playerAcquisition = new Player.Acquisition();
                }

                // Each field is copied only when it differs, so an identical record produces no
                // update and no event.
                if (playerAcquisition.status != m_conversionData.status)
                {
                    playerAcquisition.status = m_conversionData.status;
                    acquisitionUpdated = true;
                }
                if (playerAcquisition.source != m_conversionData.source)
                {
                    playerAcquisition.source = m_conversionData.source;
                    acquisitionUpdated = true;
                }

                if (playerAcquisition.campaign != m_conversionData.campaign)
                {
                    playerAcquisition.campaign = m_conversionData.campaign;
                    acquisitionUpdated = true;
                }
                if (playerAcquisition.campaignHash != m_conversionData.campaignHash)
                {
                    playerAcquisition.campaignHash = m_conversionData.campaignHash;
                    acquisitionUpdated = true;
                }
                if (playerAcquisition.sourceHash != m_conversionData.sourceHash)
                {
                    playerAcquisition.sourceHash = m_conversionData.sourceHash;
                    acquisitionUpdated = true;
                }
            }
            if (acquisitionUpdated)
            {
                // The event name depends on whether the auth details hold a player ID; the hashes
                // are set again only for non-empty strings.
                bool isAnonPlayer = string.IsNullOrEmpty(DravoviaServer.Instance.AuthDetails.authPlayerId);
                if (!isAnonPlayer)
                {
                    if(!string.IsNullOrEmpty(m_conversionData.campaign))
                    {
                        m_conversionData.campaignHash = m_conversionData.campaign.CalculateMD5Hash();
                    }
                    if(!string.IsNullOrEmpty(m_conversionData.source))
                    {
                        m_conversionData.sourceHash = m_conversionData.source.CalculateMD5Hash();
                    }

                    // The event carries the incoming conversion data, not the merged player
                    // acquisition.
                    SendAcquisitionEvent(m_conversionData, "adAttribution");
                }
                else
                {
                    //Anon Player
                    if(!string.IsNullOrEmpty(m_conversionData.campaign))
                    {
                        m_conversionData.campaignHash = m_conversionData.campaign.CalculateMD5Hash();
                    }
                    if(!string.IsNullOrEmpty(m_conversionData.source))
                    {
                        m_conversionData.sourceHash = m_conversionData.source.CalculateMD5Hash();
                    }

                    SendAcquisitionEvent(m_conversionData, "adAttributionAnonPlayer");
                }

                // Sends the merged acquisition under the current player's objectID.
                m_playerServer.UpdateAcquisition (m_player.objectID, playerAcquisition);
            }

            // Cleared whether or not anything changed, so the same data is not processed twice.
            m_conversionData = null; //Consumed
        }
    }

    /// <summary>
    /// Null fields are sent as empty strings; the five parameters always go in the same order.
    /// </summary>
    private void SendAcquisitionEvent(Player.Acquisition playerAcquisition, string eventName)
    {
        Dispatcher.Param statusParam = new Dispatcher.Param()
        {
            name = "status",
            value = (playerAcquisition.status == null ? string.Empty : playerAcquisition.status)
        };
        Dispatcher.Param sourceParam = new Dispatcher.Param()
        {
            name = "source",
            value = (playerAcquisition.source == null ? string.Empty : playerAcquisition.source)
        };
        Dispatcher.Param sourceHashParam = new Dispatcher.Param()
        {
            name = "source_hash",
            value = (playerAcquisition.sourceHash == null ? string.Empty : playerAcquisition.sourceHash)
        };
        Dispatcher.Param campaignParam = new Dispatcher.Param()
        {
            name = "campaign",
            value = (playerAcquisition.campaign == null ? string.Empty : playerAcquisition.campaign)
        };
        Dispatcher.Param campaignHashParam = new Dispatcher.Param()
        {
            name = "campaign_hash",
            value = (playerAcquisition.campaignHash == null ? string.Empty : playerAcquisition.campaignHash)
        };
        Dispatcher.Param[] customAttributes = new Dispatcher.Param[]
        {
            statusParam, sourceParam, sourceHashParam, campaignParam, campaignHashParam
        };
        Dispatcher.SendEvent(eventName, customAttributes);
    }

    private void HandleRecievedCountryCode(string countryCode)
    {
        // The flag is set before the request, so a later code, even a different one, is never
        // sent.
        if (!m_sentCountryCode && !string.IsNullOrEmpty(countryCode))
        {
            m_sentCountryCode = true;
            m_playerServer.UpdatePlayer(countryCode);
        }
    }

    #region Delegate Functions

    public void GotNotificationToken(string token)
    {
        Player player = GetPlayer();
        // Tokens that arrive before a player is loaded, or that match the stored token, are not
        // sent.
        if (m_playerServer != null && player != null && player.pushNotificationToken != token)
        {
            m_playerServer.UpdatePlayerNotificationToken(token);
        }
    }

    /// <summary>
    /// Null is ignored and keeps the current player.
    /// </summary>
    public void SetPlayer (Player player)
    {
        if(player != null)
        {
            // Compares against the previous player before it is replaced, so the first player
            // loaded never raises this event.
            if(m_player != null && m_player.country != player.country)
            {
                //Send the country code as a custom event if it changes
                EvrarioEvents.SendServerRecievedCountryCodeEvent();
            }
            m_player = player;

			//The the country wasnt set on the player then request it here so that we can try get the locale price for the code on appstore
			if(string.IsNullOrEmpty(m_player.country))
			{
                Product noAdProduct = ProductManager.Instance.GetNoAdsProduct();
				if(noAdProduct != null)
                {
                    DeviceSettingsManager.Instance.Settings.RequestProductLocale (noAdProduct.code);
                }
			}

            // Runs here so attribution data that arrived before the player is applied now.
            ProcessConversionData();

            Handler.SetPlayerRecordEvrarioAnalytics(player.recordAnalytics);
        }
    }
    
	public void PlayerCreated(Player player)
	{
        // Stores the new player first, so handlers of the new-player event can read it through
        // GetPlayer.
        SetPlayer(player);
        EvrarioEvents.SendNewPlayerEvent(player);
	}
	public void Error()
	{

	}
	#endregion
}
