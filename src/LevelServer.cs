/*
 * Requests level and world (gate) data through the Dravovia request layer and passes the results
 * to an IDelegate. Level results arrive by one of two paths: a fresh server response is handed
 * over in response order and then the cache is written out, while a cache hit first triggers a
 * level-order request and is rearranged by that order. Gate results use one handler for both the
 * server and cache paths. The category of the first returned level decides whether the AR or
 * default delegate callback fires.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Evrario;
using Core.Utils;

using EvrarioObjects;
using EvrarioRequests;
using DravoviaServerObjects;
using DravoviaRequests;
using DravoviaLevel = DravoviaServerObjects.DravoviaLevel;

/// <summary>
/// Server for requesting Level and World data
/// </summary>
public class LevelServer : BaseServer {

    /// <summary>
    /// Callbacks for results; one RequestLevels call ends in either GotLevels or GotARLevels,
    /// depending on the returned category.
    /// </summary>
    public interface IDelegate {
        void GotLevels(DravoviaLevel[] levels);
        void GotARLevels(DravoviaLevel[] levels);
        void GotGates(DravoviaWorld[] worlds);
    }

    private IDelegate m_delegate;

    /// <summary>
    /// The delegate is also passed to the base as a RequestBaseBehaviour via "as", so a delegate of
    /// another type gives the base null.
    /// </summary>
    public LevelServer(IDelegate myDelegate) : base(myDelegate as RequestBaseBehaviour) {
        m_delegate = myDelegate;
    }

    /// <summary>
    /// Requests all the levels
    /// </summary>
    public void RequestLevels(bool arLevels) {
        CacheSearchCriteria lsc = new CacheSearchCriteria();
        lsc.type = typeof(DravoviaLevel);
        lsc.includeInServerResponse = false;
        // The category filter added below is what later lets the handlers tell AR results from
        // default ones.
        DravoviaRequests.DravoviaLevel.LevelBaseOptions opt = new DravoviaRequests.DravoviaLevel.LevelBaseOptions(arLevels);
        if(arLevels) {
            lsc.fieldData.Add("category_id", "augmented_reality");
            // AR requests use their own failure handler; the success and cache handlers are shared
            // with default requests.
            DravoviaRequests.DravoviaLevel.RequestLevelSettings(opt, lsc, HandleARRequestFail, HandleRequestSuccess, HandleCacheSuccess);
        } else {
            lsc.fieldData.Add("category_id", "default");
            DravoviaRequests.DravoviaLevel.RequestLevelSettings(opt, lsc, HandleRequestFail, HandleRequestSuccess, HandleCacheSuccess);
        }
    }

    void HandleCacheSuccess(ResponseObjectHandler levelsObjHandler) {
        // Assumes at least one hit; for example a categoryID of "augmented_reality" selects the
        // "dravovia_augmented_reality_level_order" request.
        bool arLevels = levelsObjHandler.GetHitFromIndex<DravoviaLevel>(0).categoryID == "augmented_reality";
        // The lambda keeps the cached levels handler so the order response can be matched against
        // it later.
        DravoviaRequests.DravoviaLevel.RequestLevelOrder( arLevels ?  "dravovia_augmented_reality_level_order" : "dravovia_default_level_order", HandleRequestFail, (ResponseObjectHandler objHandler) => {
            HandleGotLevelOrder(objHandler, levelsObjHandler);
        });
    }

    void HandleGotLevelOrder(ResponseObjectHandler objHandler, ResponseObjectHandler levelsObjHandler ) {
        bool arLevels = levelsObjHandler.GetHitFromIndex<DravoviaLevel>(0).categoryID == "augmented_reality";

        LevelOrder order = objHandler.GetHitFromIndex<LevelOrder>(0);

        List<DravoviaLevel> levels = new List<DravoviaLevel>();

        // The output has one entry per ordered ID, in that order, each looked up by ID among the
        // cached hits.
        for (int i = 0; i < order.orderedLevelIDs.Length; i++) {
            levels.Add((DravoviaLevel)levelsObjHandler.GetHit(order.orderedLevelIDs[i]));            
        }
        //get all the ordered ids.
        if(arLevels) {
            m_delegate.GotARLevels(levels.ToArray());
        } else {
            m_delegate.GotLevels(levels.ToArray());
        }
    }

    /// <summary>
    /// Handles the successful request of levels
    /// </summary>
    void HandleRequestSuccess(ResponseObjectHandler objHandler) {
        HandleSuccess(objHandler);
        // Runs after the delegate has been notified, so the written cache reflects the response
        // just delivered.
        DravoviaServer.Instance.WriteOutCache();
    }

    void HandleSuccess(ResponseObjectHandler objHandler) {
        bool arLevels = objHandler.GetHitFromIndex<DravoviaLevel>(0).categoryID == "augmented_reality";

        if (arLevels) {
            m_delegate.GotARLevels(GetLevelsFromResponse(objHandler));
        } else {
            m_delegate.GotLevels(GetLevelsFromResponse(objHandler));
        }
    }

    DravoviaLevel[] GetLevelsFromResponse(ResponseObjectHandler objHandler) {
        List<DravoviaLevel> levels = new List<DravoviaLevel>();

        // Keeps the server response's index order; no level-order lookup happens on this path.
        for (int i = 0; i < objHandler.GetNumHits(); i++) {
            DravoviaLevel level = objHandler.GetHitFromIndex<DravoviaLevel>(i);

            levels.Add(level);
        }

        return levels.ToArray();
    }

    void HandleARRequestFail(Hashtable errorTable) {
    }

    /// <summary>
    /// Requests the gates.
    /// </summary>
    public void RequestGates() {
        BaseOptions baseOptions = new BaseOptions();

        CacheSearchCriteria lsc = new CacheSearchCriteria();
        lsc.type = typeof(DravoviaWorld);
        lsc.includeInServerResponse = false;
        // The same method is passed for both server and cache success, so gates never write out
        // the cache.
        DravoviaRequests.DravoviaLevel.RequestWorldSettings(baseOptions, lsc, HandleGatesRequestFail, HandleGatesRequestSuccess, HandleGatesRequestSuccess);
    }

    /// <summary>
    /// Handles the error when requesting gates
    /// </summary>
    void HandleGatesRequestFail(Hashtable errorTable) {
    }

    /// <summary>
    /// Handles the successful request of the gates
    /// </summary>
    void HandleGatesRequestSuccess(ResponseObjectHandler objHandler) {
        string[] order = objHandler.GetOrder();
        List<DravoviaWorld> worlds = new List<DravoviaWorld>();

        //make sure the gates are in order by the order of the server response
        for (int i = 0; i < order.Length; i++) {
            DravoviaWorld world = objHandler.GetHit<DravoviaWorld>(order[i]);
            worlds.Add(world);
        }

        // Sorting with the default comparer means the delivered order is decided by
        // DravoviaWorld's own comparison rather than the order collected above.
        worlds.Sort();

        m_delegate.GotGates(worlds.ToArray());
    }

    /// <summary>
    /// Handles the request fail.
    /// </summary>
    /// <param name="errorTable">Error table.</param>
    void HandleRequestFail(Hashtable errorTable) {
    }
}
