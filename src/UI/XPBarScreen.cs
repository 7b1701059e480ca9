/*
 * Creates an XP bar from a prefab when the XP system is switched on in the game settings, and
 * parents it to the ScreenManager's canvas rather than to this screen. Because the bar is not a
 * child of this screen, this class keeps it in step with the screen itself: it shows and hides the
 * bar as the screen is enabled and disabled, and destroys it with the screen. A remembered hidden
 * flag is reapplied each time the bar is shown.
 */
using Core.Utils;
using Core.XP;
using UnityEngine;

namespace UI
{
    public class XPBarScreen : Screen
    {
        [SerializeField] private XPBar m_XPBar;
        /// <summary>
        /// Live instance of the prefab; stays null when the XP system is off or no prefab is
        /// assigned, so every use checks it first.
        /// </summary>
        protected XPBar m_XPBarGO;
        /// <summary>
        /// Kept even while no instance exists, so a HideXPBar call made before Start or while
        /// disabled is honoured later.
        /// </summary>
        private bool m_xpBarIsHidden = false;

        protected override void Start()
        {
            base.Start();
            
            var gameSettings = Core.Utils.MonoSingleton<Evrario.GameSettingsManager>.Instance.GetGameSettings();
            var settings = gameSettings.xpSystemSettings;
            if(settings.xpSystemOn)
            {
                var canvas = Core.Utils.MonoSingleton<ScreenManager>.Instance.GetCanvas();
                if (m_XPBar != null)
                {
                    m_XPBarGO = Instantiate(m_XPBar, canvas.transform);
                    m_XPBarGO.gameObject.SetActive(!m_xpBarIsHidden);
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The instance lives under the canvas, not under this screen, so it must be destroyed
            // explicitly here.
            if (m_XPBarGO != null && m_XPBarGO.gameObject != null)
            {
                Destroy(m_XPBarGO.gameObject);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (m_XPBarGO != null)
            {
                m_XPBarGO.gameObject.SetActive(false);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_XPBarGO != null)
            {   
                m_XPBarGO.gameObject.SetActive(!m_xpBarIsHidden);
                // XP may have changed while the screen was disabled, so values are reread from the
                // XP manager.
                m_XPBarGO.SetValues();
            }
        }

        public void HideXPBar(bool isHidden)
        {
            if (m_XPBarGO != null)
            {
                m_XPBarGO.gameObject.SetActive(!isHidden);
            }

            m_xpBarIsHidden = isHidden;
        }

        public void ShowXPBarOnTop()
        {
            if (m_XPBarGO != null)
            {
                var parent = m_XPBarGO.gameObject.transform.parent;
                // Asks for an index past every sibling, which moves the bar to the end of its
                // parent's children, where Unity UI draws it on top.
                m_XPBarGO.gameObject.transform.SetSiblingIndex(parent.childCount + 1);
                m_XPBarGO.SetInitBar();
            }
        }
    }
}
