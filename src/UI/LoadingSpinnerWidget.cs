using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    // Very simple controller to show and remove loading spinners, currently placed in the splash scene
    // and this makes sure to only show it once in between scenes.
    public class LoadingSpinnerWidget : Core.Utils.BaseBehaviour
    {
        public const string PREFAB_NAME = "Prefabs/LoadingSpinnerWidget";

        private const string ANIM_TICKRIPPLE = "TickRipple";
        private const string ANIM_STARTSTATE = "StartState";

        // Animator handles for the tick and the ripple
        private UIAnimator m_uiAnimator;
        private TimeScaleIndependentAnimation m_independentScaleAnimation;

        // Simple vars to keep track of things
        [SerializeField]
        private bool m_backgroundFadeOut = false;
        [SerializeField]
        private float m_delayShowBy = 0.2f;
        [SerializeField]
        private float m_backgroundFadeOutTime = 0.2f;

        [SerializeField]
        private GameObject m_spinner = null;
        [SerializeField]
        private Image m_background = null;

        private float m_timer = 0f;
        private int m_numRequests = 0;
        private bool m_requestSent = false;
        private bool m_active = false;

        private float m_initialAlpha;

        public void SetDelay(float delay)
        {
            m_delayShowBy = delay;
        }

        public float GetTimeActive()
        {
            return m_timer;
        }

        // Use this for initialization
        protected override void Awake()
        {
            base.Awake();

            m_uiAnimator = GetComponent<UIAnimator>();
            m_independentScaleAnimation = GetComponent<TimeScaleIndependentAnimation>();

            if (m_background != null)
            {
                m_initialAlpha = m_background.color.a;
            }

            // Stay hidden until a request is sent
            gameObject.SetActive(false);
        }

        protected override void Update()
        {
            // Keep track of our delay
            if (m_requestSent)
            {
                m_timer += Time.deltaTime;
                if (m_timer > m_delayShowBy)
                {
                    if (m_background != null)
                    {
                        m_background.enabled = true;
                    }

                    if (m_spinner != null)
                    {
                        m_spinner.SetActive(true);
                    }

                    m_requestSent = false;
                    m_active = true;
                }
            }
        }

        public void Clear()
        {
            m_numRequests = 0;
            RemoveSpinner(false);
        }

        public void RequestSent(int numRequestsSent = 1)
        {
            // Allow for multiple bits of code to call this but still control the animator to
            // only be played one per loading spinner session
            m_numRequests += numRequestsSent;

            if (m_numRequests > 0 && !m_active && !m_requestSent)
            {
                // A fade-out still running would hide the spinner again
                StopAllCoroutines();
                gameObject.SetActive(true);

                SetBackGroundAlpha(m_initialAlpha);

                // Only play first time
                if (gameObject.activeInHierarchy)
                {
                    if (m_uiAnimator != null)
                    {
                        m_uiAnimator.PlayAnimation(ANIM_TICKRIPPLE, null);
                    }
                    else if (m_independentScaleAnimation != null)
                    {
                        m_independentScaleAnimation.Play(ANIM_TICKRIPPLE);
                    }
                }
                
                if (m_delayShowBy > 0f)
                {
                    if (m_background != null)
                    {
                        m_background.enabled = false;
                    }

                    if (m_spinner != null)
                    {
                        m_spinner.SetActive(false);
                    }

                    m_requestSent = true;
                    m_timer = 0f;
                }
                else
                {
                    m_active = true;
                }
            }
        }

        public bool RequestReceived(bool forceNegativeValues = false)
        {
            // If we're forcing the negative values then just plough on, otherwise bury back at 0.
            if (m_numRequests > 0 || forceNegativeValues) {
                m_numRequests--;

                if (m_numRequests == 0)
                {
                    RemoveSpinner(false);
                }
            }

            return m_numRequests == 0;
        }

        public void RemoveSpinner(bool fade=false)
        {
            m_numRequests = 0;
            m_timer = 0f;

            m_requestSent = false;
            m_active = false;

            if (m_backgroundFadeOut)
            {
                StartCoroutine(BackgroundFadeOut());
            }
            else
            {
                // Turn off
                gameObject.SetActive(false);
            }
        }

        IEnumerator BackgroundFadeOut()
        {
            float backgroundTimer = m_backgroundFadeOutTime;
            while (backgroundTimer > 0f)
            {
                backgroundTimer -= Time.deltaTime;
                SetBackGroundAlpha(m_initialAlpha * backgroundTimer / m_backgroundFadeOutTime);
                yield return null;
            }
            SetBackGroundAlpha(0f);

            gameObject.SetActive(false);
        }

        private void SetBackGroundAlpha(float alpha)
        {
            if (m_background != null)
            {
                Color col = m_background.color;
                col.a = alpha;
                m_background.color = col;
            }
        }

        public bool IsActive()
        {
            return m_active;
        }

    }
}
