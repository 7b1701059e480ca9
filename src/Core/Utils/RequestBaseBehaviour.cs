/*
 * A behaviour that sends server requests. Its requests go out under its own request group, so the
 * server client can tell whose they are.
 */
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
    }
}
