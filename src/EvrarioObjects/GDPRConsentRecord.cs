/*
 * Server document holding a list of consent entries. Each entry maps a consent identifier, a
 * status string and a device timestamp to snake_case keys.
 */
using Evrario;

namespace EvrarioObjects
{
    public class GDPRConsentRecord:ServerObjectDocument
    {
        public Element[] consents;
        
        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("consents", () => consents);
        }

        public class Element:ServerObjectBase
        {
            public string consentID;
            
            public string status;
            
            public long deviceTime;
            /// <summary>
            /// Element does not call base.AddMappings, so each entry registers only these three
            /// keys.
            /// </summary>
            protected override void AddMappings()
            {
                AddMapping("consent_id", () => consentID, true);
                AddMapping("status", () => status, true);
                AddMapping("device_time", () => deviceTime, true);
            }
        }
    }
}
