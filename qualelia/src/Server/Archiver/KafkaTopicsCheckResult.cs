using System;

namespace qualelia.Server.Archiver
{
    /// <summary>
    /// Stores the result of a check request for kafka topics.
    /// </summary>
    [Serializable]
    public class KafkaTopicsCheckResult
    {
        /// <summary>
        /// Result of the check; ErrorMsg carries the reason when the check fails.
        /// </summary>
        public KafkaTopicsCheckResultStatus Status;
        public string ErrorMsg;
        /// <summary>
        /// The list of existing topics that the signals had no reference to
        /// </summary>
        public string[] MissingTopics;
    }
}
