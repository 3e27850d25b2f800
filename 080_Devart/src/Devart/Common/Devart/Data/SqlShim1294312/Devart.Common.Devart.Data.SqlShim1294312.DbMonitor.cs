/*
 * Holds a set of connection-pool options fixed at construction plus one mutable mark flag, with
 * value equality so instances built from the same arguments compare equal. The constructor turns a
 * seconds count into a TimeSpan and records whether one was given. Equals compares every field
 * including the mark, while GetHashCode leaves the mark out.
 */
namespace Devart.Common.Devart.Data.SqlShim1294312
{
    internal sealed class PoolSettings
    {
        private readonly int m_minPoolSize;
        private readonly bool m_poolingEnabled;
        private readonly System.TimeSpan m_timeout;
        private readonly int m_maxPoolSize;
        private readonly int m_maxRetries;
        private readonly bool m_validateConnections;
        private readonly bool m_logEnabled;

        /// <summary>
        /// Set only when timeoutSeconds is non-zero; a negative count also sets it and gives a
        /// negative TimeSpan, while zero leaves m_timeout at TimeSpan.Zero.
        /// </summary>
        private readonly bool m_hasTimeout;
        private bool m_isMarked;

        public PoolSettings(bool validateConnections, int maxRetries, int maxPoolSize, int minPoolSize, int timeoutSeconds, bool poolingEnabled, bool logEnabled)
        {
            m_validateConnections = validateConnections;
            m_maxRetries = maxRetries;
            m_maxPoolSize = maxPoolSize;
            m_minPoolSize = minPoolSize;
            if (timeoutSeconds != 0)
            {
                // Example: timeoutSeconds 30 gives 00:00:30; the TimeSpan constructor carries
                // seconds past 59 into minutes, so 90 gives 00:01:30.
                m_timeout = new System.TimeSpan(0, 0, timeoutSeconds);
                m_hasTimeout = true;
            }
            m_poolingEnabled = poolingEnabled;
            m_logEnabled = logEnabled;
        }

        public override bool Equals(object other)
        {
            PoolSettings ps = other as PoolSettings;
            if (ps == null)
                return false;
            return m_minPoolSize == ps.m_minPoolSize
                && m_poolingEnabled == ps.m_poolingEnabled
                && m_timeout == ps.m_timeout
                && m_maxPoolSize == ps.m_maxPoolSize
                && m_maxRetries == ps.m_maxRetries
                && m_validateConnections == ps.m_validateConnections
                && m_logEnabled == ps.m_logEnabled
                && m_hasTimeout == ps.m_hasTimeout
                && m_isMarked == ps.m_isMarked;
        }

        public override int GetHashCode()
        {
            // Fields are mixed by multiply-by-31-and-add inside unchecked, so overflow wraps
            // instead of throwing; for example a minimum of 5 with pooling true gives 5, then
            // 5*31+1 = 156. m_isMarked is left out, so the hash does not change when SetIsMarked
            // flips the flag, and instances equal under Equals still share a hash.
            unchecked
            {
                int hash = m_minPoolSize;
                hash = hash * 31 + m_poolingEnabled.GetHashCode();
                hash = hash * 31 + m_timeout.GetHashCode();
                hash = hash * 31 + m_maxPoolSize;
                hash = hash * 31 + m_maxRetries;
                hash = hash * 31 + m_validateConnections.GetHashCode();
                hash = hash * 31 + m_logEnabled.GetHashCode();
                hash = hash * 31 + m_hasTimeout.GetHashCode();
                return hash;
            }
        }

        public int GetMinPoolSize() { return m_minPoolSize; }

        public bool GetPoolingEnabled() { return m_poolingEnabled; }

        public System.TimeSpan GetTimeout() { return m_timeout; }

        public int GetMaxPoolSize() { return m_maxPoolSize; }

        public int GetMaxRetries() { return m_maxRetries; }

        public bool GetValidateConnections() { return m_validateConnections; }

        public bool GetLogEnabled() { return m_logEnabled; }

        public bool GetHasTimeout() { return m_hasTimeout; }

        public bool GetIsMarked() { return m_isMarked; }

        public void SetIsMarked(bool value) { m_isMarked = value; }
    }
}
