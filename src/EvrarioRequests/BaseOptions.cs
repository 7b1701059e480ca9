/*
 * What every request is sent with: the request group whose behaviour waits for the answer, and how
 * long (ms) a cached answer to the same GET stands in for the server. A subclass adds its own
 * arguments in UpdateArgs.
 */
using System.Collections;

namespace EvrarioRequests
{
    public class BaseOptions
    {
        public string requestGroupId;

        public long cacheTimeOut;

        public virtual void UpdateArgs(Hashtable args)
        {
        }
    }
}
