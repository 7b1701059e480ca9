/*
 * Who the game is to the server: the player id and secret the server gave when it created the
 * player, and the game edition they were made with. Kept in PlayerPrefs between runs.
 */
using System;

namespace Evrario
{
    [Serializable]
    public class AuthDetails
    {
        public string authPlayerId;

        public string authSecret;

        public string authGameEditionVersion;
    }
}
