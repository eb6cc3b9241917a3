using System;
using System.Threading;

namespace Jallavia.Breeze.Client.Core
{
    public static class WaitHandleExtensions
    {
        /// <summary>
        /// Waits for the handle and throws a TimeoutException when it is not signalled in time.
        /// </summary>
        public static void WaitOrThrow(this WaitHandle waitHandle, TimeSpan timeout)
        {
            if (!waitHandle.WaitOne(timeout))
            {
                throw new TimeoutException("Timed out after " + timeout);
            }
        }
    }
}
