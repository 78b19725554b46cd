using System;
using System.Threading;

namespace CommonUtil
{
    /// <summary>
    /// Runs an action up to retryCount times, waiting retryInterval after each failure; the last
    /// failure is thrown to the caller.
    /// </summary>
    public static class Retry
    {
        public static void Do(Action action, TimeSpan retryInterval, int retryCount)
        {
            Do<object>(() => { action(); return null; }, retryInterval, retryCount);
        }

        public static T Do<T>(Func<T> action, TimeSpan retryInterval, int retryCount)
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    return action();
                }
                catch (Exception) when (attempt < retryCount)
                {
                    Thread.Sleep(retryInterval);
                }
            }
        }
    }
}
