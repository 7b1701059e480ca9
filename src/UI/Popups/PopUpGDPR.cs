/*
 * Shows a consent popup built from GDPRData, records the player's choice locally and through
 * GDPRServer, and reports each step as an analytics event. Awake must run before the handlers,
 * because it creates the server and captures the OK label colour. Configure must run before any
 * button handler, because the handlers read m_data. Configure fills in the body and link texts and
 * keeps every cloned or link text in m_text. Agreeing replaces the content with a
 * platform-specific revoke message and swaps the accept buttons for the revoke group, while
 * declining closes the popup.
 */
using System.Collections.Generic;

using EvrarioObjects;
using FenvaDex;
using Evrario;

using Core.Analytics;
using Core.GDPR;
using Core.Localisation;
using Core.Utils;

using UnityEngine;
using Application = UnityEngine.Application;
using UnityEngine.UI;

namespace UI.Popups
{
    public class PopUpGDPR : PopupBase
    {
        public const string PREFAB_NAME = "Prefabs/Popups/PopUpGDPR";

        [SerializeField] private Text m_title;
        [SerializeField] private Text m_body;
        [SerializeField] private Text m_link;
        [SerializeField] private Text m_footer;
        [SerializeField] private RectTransform m_textGroup;

        [SerializeField] private GameObject m_tick;
        [SerializeField] private Button m_ok;
        [SerializeField] private Text m_textOk;

        [SerializeField] private GameObject m_acceptGroup;
        [SerializeField] private GameObject m_revokeGroup;
        [SerializeField] private GameObject m_noThanks;
        
        /// <summary>
        /// Texts that OnAgreePressed destroys once consent is given; the first body text is never
        /// added, because it is reused for the revoke message.
        /// </summary>
        private List<Text> m_text = new List<Text>();

        private GDPRData  m_data;
        private GDPRServer m_server;

        /// <summary>
        /// Original OK label colour, put back whenever the OK button becomes non-interactable.
        /// </summary>
        private Color m_textOkStartColor;

        //--------------------------------------------

        protected override void Awake()
        {
            base.Awake();
            m_server = new GDPRServer(this);

            m_textOkStartColor = m_textOk.color;
        }

        public void Configure(GDPRData data)
        {
            m_data = data;
            m_title.text = TextManager.Get(data.titleKey);
            
            for(int i=0; i < data.bodyLinks.Length; ++i)
            {
                if(!string.IsNullOrEmpty(data.bodyLinks[i].bodyKey))
                {
                    // Entry 0 reuses the text placed in the prefab, and later entries clone it
                    // into m_textGroup, so three entries give the prefab body plus two clones.
                    Text t = i == 0 ? m_body : Instantiate(m_body, m_textGroup, false);
                    t.text = TextManager.Get(data.bodyLinks[i].bodyKey);

                    if(i != 0) { m_text.Add(t); }

                }

                if(!string.IsNullOrEmpty(data.bodyLinks[i].linkKey))
                {
                    Text t = i == 0 ? m_link : Instantiate(m_link, m_textGroup, false);
                    t.text = TextManager.Get(data.bodyLinks[i].linkKey);

                    Button b = t.GetComponent<Button>();
                    // Local copy for the closure: the for variable is shared by every iteration,
                    // so capturing i would make each link index one past the end of bodyLinks.
                    int index = i;
                    b.onClick.AddListener( () => OnLinkPressed(data.bodyLinks[index].link) );

                    m_text.Add(t);
                }
            }

            GameSettings gameSetting = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings();
            // The no-thanks button and the footer appear only when the game settings allow
            // declining.
            m_noThanks.gameObject.SetActive(gameSetting.gdpr.allowNoConsent);
            m_footer.gameObject.SetActive(gameSetting.gdpr.allowNoConsent);

            Dispatcher.SendEvent("gdpr_popup_shown", "no_consent_allowed", gameSetting.gdpr.allowNoConsent );
        }

        public void OnLinkPressed(string link)
        {
            GameSettings gameSetting = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings();

            List<Dispatcher.Param> param = new List<Dispatcher.Param>();
            param.Add( new Dispatcher.Param("version", m_data.version));
            param.Add( new Dispatcher.Param("no_consent_allowed", gameSetting.gdpr.allowNoConsent ));

            Dispatcher.SendEvent("gdpr_link_pressed" , param.ToArray());
            Application.OpenURL(link);
        }

        public void OnTickPressed()
        {
            m_tick.SetActive( !m_tick.activeInHierarchy );
            // Each press flips the tick, and OK can be pressed only while the tick is showing.
            m_ok.interactable = m_tick.activeInHierarchy;

            m_textOk.color = m_ok.interactable ? Color.white : m_textOkStartColor;
        }

        public void OnAgreePressed(bool agreed)
        {
            // One timestamp in epoch milliseconds is used for both the local record and the server
            // record, so the two match.
            long timeAgreed = Date.GetEpochTimeMills();

            //Write locally
            SaveDataManager.SetBool("agreed_", m_data.version, agreed);
            // The consent flag and its time are both stored together with the data version and
            // then saved to disk.
            SaveDataManager.SetLong("time_agreed_", m_data.version, timeAgreed);
            MonoSingleton<SaveDataManager>.Instance.Save(false);

            //Write in server
            m_server.UpdateGDPRAgreed(m_data.version, agreed, timeAgreed);

            if(agreed)
            {
                // Removes the cloned bodies and every link text added in Configure, leaving m_body
                // to show the revoke text.
                for(int i=0; i < m_text.Count; ++i) { Destroy(m_text[i].gameObject); }

                // The iOS player gets the iOS revoke text, and every other platform, the editor
                // included, gets the Android one.
                if(Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    m_body.text = TextManager.Get(m_data.revokeConsentIosKey);
                }
                else
                {
                    m_body.text = TextManager.Get(m_data.revokeConsentAndroidKey);
                }

                m_footer.gameObject.SetActive(false);
                m_acceptGroup.SetActive(false);
                m_revokeGroup.SetActive(true);
                m_noThanks.SetActive(false);

                GameSettings gameSetting = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings();
                Dispatcher.SendEvent("gdpr_I_agree_ok_pressed", "no_consent_allowed", gameSetting.gdpr.allowNoConsent );
            }
            else
            {
                Dispatcher.SendEvent("gdpr_no_thanks_pressed" );
                // Declining closes without invoking m_callback, unlike ClosePopup.
                Close();
            }
        }
        public void ClosePopup()
        {
            // Reports Cancel to the registered callback, if there is one, before closing.
            if(m_callback != null) { m_callback(ModalPopup.Result.Cancel); }
            Close();
        }
    }
}
