/*
 * A behaviour that sends server requests. Its requests go out under its own request group; when
 * the behaviour is destroyed, answers still to come for that group are dropped. It downloads
 * images through WebImage.
 */
using System;

namespace Core.Utils
{
    public class RequestBaseBehaviour : BaseBehaviour
    {
        private string m_requestGroupId;

        /// <summary>The group this behaviour's requests are sent under, one for each instance.</summary>
        public string GetRequestGroupId()
        {
            if (m_requestGroupId == null)
                m_requestGroupId = GetType().Name + "_" + GetInstanceID();
            return m_requestGroupId;
        }

        /// <summary>Downloads an image, kept on the device for the given minutes.</summary>
        protected void ImageRequest(string url, Action<WebImage.ServerImage> onLoaded, Action<string> onFailed, Action<float> onProgress, string requesterId, float cacheMinutes)
        {
            WebImage.Request(url, onLoaded, onFailed, onProgress, requesterId, (int)cacheMinutes);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (m_requestGroupId != null)
                Evrario.Server.CancelRequestGroup(m_requestGroupId);
        }
    }
}
