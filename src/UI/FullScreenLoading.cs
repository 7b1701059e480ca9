using UnityEngine;
using Core.Utils;

namespace UI
{
	public class FullScreenLoading : MonoSingleton<FullScreenLoading>
    {
        LoadingSpinnerWidget m_spinnerWidget;

        protected override void Init()
        {
        }

        protected override void Awake()
        {
            base.Awake();
            GameObject loadObject = Resources.Load("Prefabs/LoadingSpinnerWidget") as GameObject;
            GameObject spinnerObject = GameObject.Instantiate(loadObject, ScreenManager.Instance.GetCanvas().transform);
            m_spinnerWidget = spinnerObject.GetComponent<LoadingSpinnerWidget>();
            m_spinnerWidget.gameObject.SetActive(false);
        }

        /// <summary>
        /// Informs the loading screen of a server request. Spinner visible when loading and 
        /// will be only disappear when the same amount of 'requestreceived' is called of this.
        /// </summary>
        public void RequestSent()
        {
            m_spinnerWidget.gameObject.SetActive(true);
            m_spinnerWidget.RequestSent();
            m_spinnerWidget.transform.SetAsLastSibling();
        }

        /// <summary>
        /// Informs the loading screen of a server response. Spinner visible when loading and 
        /// will be only disappear when this amount of 'requestsent' is called of this.
        /// </summary>
        public void RequestReceived()
        {
            bool active = m_spinnerWidget.RequestReceived();
            if (active)
            {
                m_spinnerWidget.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Returns true if loading screen is active (spinning wheel / awaiting request)
        /// </summary>
        public bool IsActive()
        {
            return m_spinnerWidget.gameObject.activeSelf;
        }
    }
}
