/*
 * Stand-in for the maker's shared usage-statistics library (not available): keeps every recorded
 * key and value in memory, under the product and version given to Init.
 */
using System;
using System.Collections.Generic;
using Tobii.Tech.NETCommon.Logging;

namespace Tobii.Tech.NETCommon.Logging.Statistics
{
    public interface IStatisticsRecorder
    {
        void Init(string product, string version);
        void Record(string key);
        void Record(string key, object value);
    }

    public interface IUsageStatisticsFactory
    {
        UsageStatistics Create(string product, string version);
    }

    public sealed class UsageStatisticsFactory : IUsageStatisticsFactory
    {
        public UsageStatistics Create(string product, string version)
        {
            return new UsageStatistics(product, version);
        }
    }

    /// <summary>
    /// The records of one product and version, in the order they were made.
    /// </summary>
    public sealed class UsageStatistics
    {
        private readonly List<KeyValuePair<string, object>> _records = new List<KeyValuePair<string, object>>();

        public string Product { get; }
        public string Version { get; }

        public UsageStatistics(string product, string version)
        {
            Product = product;
            Version = version;
        }

        public IReadOnlyList<KeyValuePair<string, object>> Records
        {
            get { lock (_records) { return _records.ToArray(); } }
        }

        public void Add(string key, object value)
        {
            lock (_records)
            {
                _records.Add(new KeyValuePair<string, object>(key, value));
            }
        }
    }

    public sealed class StatisticsRecorder : IStatisticsRecorder
    {
        private readonly IUsageStatisticsFactory _factory;
        private readonly IVersionProvider _versionProvider;

        public UsageStatistics Statistics { get; private set; }

        public StatisticsRecorder(IUsageStatisticsFactory factory, IVersionProvider versionProvider)
        {
            _factory = factory;
            _versionProvider = versionProvider;
        }

        /// <summary>
        /// An empty version means the program's own version.
        /// </summary>
        public void Init(string product, string version)
        {
            Statistics = _factory.Create(product, string.IsNullOrEmpty(version) ? _versionProvider.Version : version);
        }

        public void Record(string key)
        {
            Record(key, null);
        }

        public void Record(string key, object value)
        {
            if (Statistics == null)
            {
                throw new InvalidOperationException("Init must be called before Record.");
            }
            Statistics.Add(key, value);
        }
    }
}
