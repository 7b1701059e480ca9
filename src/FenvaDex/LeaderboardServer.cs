/*
 * Sends leaderboard fetch and score-post requests and turns each reply into a list of high scores
 * ordered from highest to lowest for one listener. Every public entry point builds a request,
 * gives it a cache timeout of 5*1000 and the group from GetRequestGroup, then hands it off with a
 * failure and a success callback. Both success callbacks merge the hit at index 0 with the helper
 * objects, sort them and pass the list on. Both failure callbacks forward the error table
 * unchanged. The listener is stored at construction and shared by all callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvrarioObjects;
using Evrario;
using Core.Utils;

namespace FenvaDex
{

    public class LeaderboardServer : Core.Utils.BaseServer
    {
        
        /// <summary>
        /// The same listener is passed to the base class through an as cast to RequestBaseBehaviour
        /// and is also kept in m_delegate to receive results.
        /// </summary>
        public LeaderboardServer(LeaderboardServer.IDelegate myDelegate) : base(myDelegate as RequestBaseBehaviour)
        {
            m_delegate = myDelegate;
        }
        
        /// <summary>
        /// Receivers get either the score list, already sorted, or the raw error Hashtable from the
        /// request.
        /// </summary>
        public interface IDelegate
        {
            void LeaderboardSuccess(List<HighScoreObject> scores);
            void LeaderboardFail(Hashtable error);
        }
        #region Interface methods
        
        public void GetLeaderboard(string[] code){
            EvrarioRequests.Leaderboard.GetLeaderboard req = new EvrarioRequests.Leaderboard.GetLeaderboard(code);
            req.cacheTimeOut = 5*1000; 
            req.requestGroupId = GetRequestGroup();
            EvrarioRequests.Leaderboard.RequestLeaderboardScore(req, GetLeaderboardFailedCallback, GetLeaderboardSuccessCallback, null);
        }
        
        public void GetLeaderboard(string code){
            // A single code is wrapped in a one-element array so it uses the same array-based
            // request type as the overload above.
            string[] array = new string[]{code};
            EvrarioRequests.Leaderboard.GetLeaderboard req = new EvrarioRequests.Leaderboard.GetLeaderboard(array);
            req.cacheTimeOut = 5*1000; 
            req.requestGroupId = GetRequestGroup();
            EvrarioRequests.Leaderboard.RequestLeaderboardScore(req, GetLeaderboardFailedCallback, GetLeaderboardSuccessCallback, null);
        }
        
        public void GetLeaderboard(){
            // The parameterless request constructor is used here, so no codes are passed at all.
            EvrarioRequests.Leaderboard.GetLeaderboard req = new EvrarioRequests.Leaderboard.GetLeaderboard();
            req.cacheTimeOut = 5*1000; 
            req.requestGroupId = GetRequestGroup();
            EvrarioRequests.Leaderboard.RequestLeaderboardScore(req, GetLeaderboardFailedCallback, GetLeaderboardSuccessCallback, null);
        }

        public void GetLeaderboardSuccessCallback(ResponseObjectHandler objHandler)
        {
            // The hit at index 0, the player's own score when there is one, is appended to the end
            // of the helper list, and the sort then moves it to its place by score.
            HighScoreObject highScore = objHandler.GetHitFromIndex<HighScoreObject>(0);
            List<HighScoreObject> helperObjects = objHandler.GetHelperObjects<HighScoreObject>();
            // Add changes the list that GetHelperObjects returned, and leaderboards refers to that
            // same list rather than a copy.
            if (highScore != null)
                helperObjects.Add(highScore);
            List<HighScoreObject> leaderboards = helperObjects;

            leaderboards.Sort(SortByScore);
            m_delegate.LeaderboardSuccess(leaderboards);
        }

        /// <summary>
        /// The operands are reversed to give descending order. For scores 10 and 30, comparing 10
        /// against 30 returns 30.CompareTo(10), which is positive, so 10 sorts after 30. Equal
        /// scores return 0, and List.Sort is not stable, so tied entries may come out in any order.
        /// </summary>
        private static int SortByScore(HighScoreObject scoreOne, HighScoreObject scoreTwo)
        {
            return scoreTwo.score.CompareTo(scoreOne.score);
        }
        
        public void GetLeaderboardFailedCallback(Hashtable error)
        {
            m_delegate.LeaderboardFail(error);
        }
        
        public void PostLeaderboardData(int score, string[] code){
            EvrarioRequests.Leaderboard.PostLeaderboard req = new EvrarioRequests.Leaderboard.PostLeaderboard(score, code);
            req.cacheTimeOut = 5*1000; 
            req.requestGroupId = GetRequestGroup();
            EvrarioRequests.Leaderboard.PostLeaderboardScore(req, UpdateFailedCallback, UpdateSuccessCallback, null);
        }
        
        public void PostLeaderboardData(int score, string code){
            string[] array = new string[]{code};
            EvrarioRequests.Leaderboard.PostLeaderboard req = new EvrarioRequests.Leaderboard.PostLeaderboard(score, array);
            req.cacheTimeOut = 5*1000;
            req.requestGroupId = GetRequestGroup();
            EvrarioRequests.Leaderboard.PostLeaderboardScore(req, UpdateFailedCallback, UpdateSuccessCallback, null);
        }
        
        public void PostLeaderboardData(int score){
            // An empty array, not null, is passed, so the request carries zero codes.
            string[] array = new string[]{};
            EvrarioRequests.Leaderboard.PostLeaderboard req = new EvrarioRequests.Leaderboard.PostLeaderboard(score, array);
            req.cacheTimeOut = 5*1000;
            req.requestGroupId = GetRequestGroup();
            EvrarioRequests.Leaderboard.PostLeaderboardScore(req, UpdateFailedCallback, UpdateSuccessCallback, null);
        }

        /// <summary>
        /// This works like the fetch success path, so posting a score also delivers a freshly
        /// sorted list to LeaderboardSuccess.
        /// </summary>
        public void UpdateSuccessCallback(ResponseObjectHandler objHandler)
        {
            HighScoreObject highScore = objHandler.GetHitFromIndex<HighScoreObject>(0);
            List<HighScoreObject> helperObjects = objHandler.GetHelperObjects<HighScoreObject>();
            if (highScore != null)
                helperObjects.Add(highScore);
            List<HighScoreObject> leaderboards = helperObjects;
            leaderboards.Sort(SortByScore);
            m_delegate.LeaderboardSuccess(leaderboards);
        }

        /// <summary>
        /// Post failures reach the same LeaderboardFail as fetch failures, so the listener cannot
        /// tell the two apart.
        /// </summary>
        public void UpdateFailedCallback(Hashtable error)
        {
            m_delegate.LeaderboardFail(error);
        }

        #endregion
        /// <summary>
        /// This is set once in the constructor and read by all four callbacks.
        /// </summary>
        private LeaderboardServer.IDelegate m_delegate;
    }
}
