/*
 * GDPR consent calls: record the player's answers (consented or refused, per consent version).
 */
using System;
using System.Collections;
using Evrario;
using EvrarioObjects;

namespace EvrarioRequests
{
    public static class GDPR
    {
        /// <summary>
        /// Options that carry the consent answers to be sent.
        /// </summary>
        public class GDPROptions : BaseOptions
        {
            public GDPRConsentRecord.Element[] consents;

            public GDPROptions(GDPRConsentRecord.Element[] consents)
            {
                this.consents = consents;
            }

            /// <summary>
            /// Each consent becomes a table through GenerateHashTable(true), and the list goes
            /// under "consents"; an empty array sends an empty list.
            /// </summary>
            public override void UpdateArgs(Hashtable args)
            {
                base.UpdateArgs(args);
                ArrayList list = new ArrayList();
                foreach (GDPRConsentRecord.Element consent in consents)
                    list.Add(consent.GenerateHashTable(true));
                args["consents"] = list;
            }
        }

        /// <summary>
        /// A PUT that is retried from disk, with no cache callback and a cache timeout of 0, so
        /// only the error and success callbacks can be called.
        /// </summary>
        public static void Update(GDPROptions options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback)
        {
            Request request = new Request { method = "PUT", endpoint = "/gdpr", retryRequestFromDisk = true };
            options.UpdateArgs(request.requestData.args);
            Server.Instance.QueueRequest(request, options.requestGroupId, errorCallback, successCallback, null, 0L);
        }
    }
}
