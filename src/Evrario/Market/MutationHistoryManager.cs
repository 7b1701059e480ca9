/*
 * The changes to the player's bank and inventory made on the device (a soft-currency purchase, a
 * reward) before the server has them. Each is numbered, kept in the save data and sent to the
 * server, which applies those it has not seen and answers with the bank and inventory; the
 * changes it took are then dropped. Until then they count in the balances the game shows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Utils;
using EvrarioObjects;
using EvrarioRequests;
using Evrario.Utils;
using UnityEngine;

namespace Evrario.Market
{
    public class MutationHistoryManager : MonoSingleton<MutationHistoryManager>
    {
        private const string SAVE_KEY = "mutation_history";
        private const string INVENTORY = "inventory";
        private const string BANK = "bank";

        [Serializable]
        private class Mutation
        {
            public int index;
            public string kind;
            public string code;
            public int amount;
            public string reason;
        }

        [Serializable]
        private class History
        {
            public int nextIndex = 1;
            public List<Mutation> pending = new List<Mutation>();
        }

        private History m_history;
        private bool m_sending;

        protected override void Init()
        {
            base.Init();
            m_history = JsonUtility.FromJson<History>(SaveDataManager.GetString(SAVE_KEY, string.Empty)) ?? new History();
            EvrarioEvents.NewPlayer += HandleNewPlayer;
            Send();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            EvrarioEvents.NewPlayer -= HandleNewPlayer;
        }

        private void HandleNewPlayer(Player player)
        {
            Send();
        }

        public void DoInventoryTransaction(string code, int quantity)
        {
            Add(INVENTORY, code, quantity, null);
        }

        public void DoBankTransaction(string currency, int amount, string reason)
        {
            Add(BANK, currency, amount, reason);
        }

        /// <summary>How many of the item the player got on the device that the server does not count yet.</summary>
        public int GetInventoryMutation(string code)
        {
            return Sum(INVENTORY, code);
        }

        public int GetInventoryItemBalance(string code)
        {
            return GetInventoryMutation(code);
        }

        public int GetBankMutation(string currency)
        {
            return Sum(BANK, currency);
        }

        private int Sum(string kind, string code)
        {
            int sum = 0;
            foreach (Mutation mutation in m_history.pending)
            {
                if (mutation.kind == kind && mutation.code == code)
                    sum += mutation.amount;
            }
            return sum;
        }

        private void Add(string kind, string code, int amount, string reason)
        {
            m_history.pending.Add(new Mutation { index = m_history.nextIndex++, kind = kind, code = code, amount = amount, reason = reason });
            SaveDataManager.SetString(SAVE_KEY, JsonUtility.ToJson(m_history));
            Send();
        }

        private void Send()
        {
            if (m_sending || m_history.pending.Count == 0 || string.IsNullOrEmpty(Server.Instance.AuthDetails.authPlayerId))
                return;
            m_sending = true;
            ArrayList mutations = new ArrayList();
            foreach (Mutation mutation in m_history.pending)
                mutations.Add(JSON.JsonDecode(JsonUtility.ToJson(mutation)));
            Economy.PostMutations(new BaseOptions { requestGroupId = GetRequestGroupId() }, mutations, error => m_sending = false, Sent);
        }

        private void Sent(ResponseObjectHandler response)
        {
            m_sending = false;
            MutationHistoryData data = response.GetHitFromIndex<MutationHistoryData>(0);
            if (data != null)
            {
                m_history.pending.RemoveAll(mutation => mutation.index <= data.currentMutationIndex);
                SaveDataManager.SetString(SAVE_KEY, JsonUtility.ToJson(m_history));
            }
            MonoSingleton<InventoryItemManager>.Instance.InventorySuccess(response);
            MonoSingleton<BankManager>.Instance.GetBankSuccess(response);
            Send();
        }
    }
}
