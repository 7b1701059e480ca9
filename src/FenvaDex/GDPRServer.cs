/// <summary>
/// Handles all queries based around GDPR compliance
/// </summary>
using System.Collections;

using Core.Debugging;
using Core.Utils;

using Evrario.Utils;

using EvrarioObjects;
using EvrarioRequests;
using FenvaDex;

using Evrario;

namespace FenvaDex
{
	/// <summary>
	/// Sends a player's consent or refusal for a given consent version through GDPR.Update, logging
	/// under the GDPR system. A success is only logged.
	/// </summary>
	public class GDPRServer : BaseServer
	{
		public GDPRServer(RequestBaseBehaviour myDelegateCreate = null) : base(myDelegateCreate)
		{

		}
		
		public void UpdateGDPRAgreed(string version, bool agreed, long time)
		{
			Debugger.Log("gdpr (" + version + ") agreed: " + agreed + ", at time: " + time, Debugger.Severity.MESSAGE, (int)SharedSystems.Systems.GDPR);
			
			var element = new GDPRConsentRecord.Element();
			element.consentID = version;
			// The version string becomes the consent ID, and the flag maps to the status strings
			// "consented" or "refused".
			element.status = agreed ? "consented" : "refused";
			element.deviceTime = time;
			
			// Always sends one record per call.
			var options = new GDPR.GDPROptions(new GDPRConsentRecord.Element[1] { element });
			GDPR.Update(options, GDPRError, GDPRSuccess);
		}

		private void GDPRSuccess(ResponseObjectHandler response)
		{
			Debugger.Log("GDPRSuccess", Debugger.Severity.MESSAGE, (int)SharedSystems.Systems.GDPR);
        }
        private void GDPRError(Hashtable error)
        {
        }
    }
}
