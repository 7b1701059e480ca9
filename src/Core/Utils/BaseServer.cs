/*
 * Base of the classes that make one kind of server request for a listener. Requests go out under
 * the listener's request group when the listener is a RequestBaseBehaviour, so a destroyed
 * listener gets no answers; a listener that is not one (or none) sends without a group.
 */
namespace Core.Utils
{
    public class BaseServer
    {
        private readonly RequestBaseBehaviour m_requester;

        public BaseServer(RequestBaseBehaviour requester)
        {
            m_requester = requester;
        }

        protected string GetRequestGroup()
        {
            return m_requester != null ? m_requester.GetRequestGroupId() : null;
        }
    }
}
