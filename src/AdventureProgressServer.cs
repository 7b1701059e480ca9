/*
 * Fetches and uploads the player's adventure progress for one cup through the static request
 * helpers, and hands the first returned progress object to the delegate given at construction. A
 * download and both kinds of upload success all end in GetPlayerProgressData, so the delegate can
 * be called from a cache callback as well as a server response. An upload stamps the progress with
 * server-adjusted time, queues the request and then writes the outgoing cache to disk. If a
 * successful upload reports a deleted dependant object, the cup's progress is downloaded again.
 */
using System.Collections;
using Core.Utils;
using Evrario;
using DravoviaRequests;

public class AdventureProgressServer : BaseServer
{
    private IDelegate m_delegate;

    /// <summary>
    /// The delegate is cast with "as" for the base class, so a delegate that is not a
    /// RequestBaseBehaviour passes null to the base constructor while still being stored here.
    /// </summary>
    public AdventureProgressServer(IDelegate myDelegate) : base (myDelegate as RequestBaseBehaviour)
    {
        this.m_delegate = myDelegate;
    }

    public void GetAdventureData(string cup)
    {
        var options = new EvrarioRequests.BaseOptions();
        options.requestGroupId = GetRequestGroup();

        // Cached AdventureProgress entries count as hits only when their cup_type field equals the
        // requested cup.
        var cacheSearch = new CacheSearchCriteria();
        cacheSearch.type = typeof(DravoviaServerObjects.AdventureProgress);
        cacheSearch.fieldData.Add("cup_type", cup);
        cacheSearch.includeInServerResponse = false;

        DravoviaRequests.AdventureProgress.DownloadProgress(options, cup, cacheSearch, GetAdventureDataFailedCallback, GetAdventureDataSuccessCallback, GetAdventureDataCacheSuccessCallback);
    }

    public void GetAdventureDataSuccessCallback(ResponseObjectHandler objHandler)
    {
        GetPlayerProgressData(objHandler);
    }

    public void GetAdventureDataCacheSuccessCallback(ResponseObjectHandler objHandler)
    {
        GetPlayerProgressData(objHandler);
    }

    public void GetAdventureDataFailedCallback(Hashtable error)
    {
        
    }

    public void UpdateAdventureData(DravoviaServerObjects.AdventureProgress progress, string cup)
    {
        var options = new EvrarioRequests.BaseOptions();
        options.requestGroupId = GetRequestGroup();
        
        // The timestamp must be set before UploadProgress, because that call serialises the
        // progress into the request arguments.
        progress.updatedOn = MonoSingleton<Server>.Instance.GetServerAdjustedEpochTimeMills();
        DravoviaRequests.AdventureProgress.UploadProgress(options, cup, progress, UpdateAdventureDataFailedCallback, UpdateAdventureDataSuccessCallback, UpdateAdventureDataCacheSuccessCallback);

        // Need to write our outgoing cache to disk so we can undo actions when we bail out of the game.
        // Note that we don't really care about the deletion of friends, since this is only the profile I am manually updating.
        MonoSingleton<Server>.Instance.WriteOutCache();
    }

    public void UpdateAdventureDataSuccessCallback(ResponseObjectHandler objHandler)
    {
        GetPlayerProgressData(objHandler);
        // The cup is read back from the first hit in the response, so the refresh targets the cup
        // that was just uploaded.
        if (objHandler.DeletedDependantObjectID != null)
        {
            var progress = objHandler.GetHitFromIndex<DravoviaServerObjects.AdventureProgress>(0);
            GetAdventureData(progress.cupType);
        }
    }

    public void UpdateAdventureDataCacheSuccessCallback(ResponseObjectHandler objHandler)
    {
        GetPlayerProgressData(objHandler);
    }

    public void UpdateAdventureDataFailedCallback(Hashtable error)
    {
        
    }

    private void GetPlayerProgressData(ResponseObjectHandler objHandler)
    {
        // Only the hit at index 0 is used. Any further hits in the response are ignored.
        var adventureProgress = objHandler.GetHitFromIndex<DravoviaServerObjects.AdventureProgress>(0);
        m_delegate.GotAdventureProgress(adventureProgress);
    }

    public interface IDelegate
    {
        void GotAdventureProgress(DravoviaServerObjects.AdventureProgress playerProgress);
        void GotAdventureFriendsProgress(DravoviaServerObjects.AdventureProgress playerProgress);
    }
}
