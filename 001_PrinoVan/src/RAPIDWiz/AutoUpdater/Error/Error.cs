/*
 * Exception types for the auto-updater. Each builds its message from its constructor arguments and
 * keeps those arguments as members for callers to inspect.
 */
using System;

namespace RAPIDWiz.AutoUpdater.Error
{
    public class NoNewVersionFound : Exception
    {
        public NoNewVersionFound() : base("No new version found")
        { }
    }

    public class VersionInfoRetrievalFailed : Exception
    {
        /// <summary>
        /// Reason's Message is read while the base message is built, so a null reason throws
        /// NullReferenceException before the body runs.
        /// </summary>
        public VersionInfoRetrievalFailed(Exception reason)
            : base("Version info retrieval failed: " + reason.Message)
        {
            this.Reason = reason;
        }
        public Exception Reason;
    }

    public class MaxRetriesReached : Exception
    {
        public int RetryCount { get; }
        public Exception LastFailure { get; }
        /// <summary>
        /// The message shows the innermost cause via GetBaseException, while LastFailure keeps the
        /// whole exception. For example, 3 retries ending in a wrapped timeout give "Maximum
        /// retries reached (3): " followed by the timeout's own message.
        /// </summary>
        public MaxRetriesReached(int retryCount, Exception lastFailure)
            : base(string.Format("Maximum retries reached ({0}): {1}",
                retryCount, lastFailure.GetBaseException().Message))
        {
            this.RetryCount = retryCount;
            this.LastFailure = lastFailure;
        }
    }

    public class InvalidVersionNumber : Exception
    {
        public string Actual { get; }
        public InvalidVersionNumber(string actual) : base("Invalid version: " + actual)
        {
            this.Actual = actual;
        }
    }

}
