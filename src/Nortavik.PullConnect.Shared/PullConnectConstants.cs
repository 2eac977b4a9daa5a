/*
 * Collects PullConnect-wide names: HTTP header names, configuration keys, table names and blob
 * container names. Configuration keys join the PullConnect section and its child names with a
 * colon, the nesting form .NET configuration reads. For example, HotStorageConnectionStringPath
 * resolves to PullConnect:HotStorage.
 */
using System;

namespace Nortavik.PullConnect.Shared
{
    public static class PullConnectConstants
    {
        public static class HttpHeaderNames
        {
            public const string ClientVersion = "X-Client-Version";
            public const string ClientTimestamp = "X-Client-Timestamp";
            public const string CorrelationId = "X-Correlation-ID";
        }

        public static class Configuration
        {
            /// <summary>
            /// Section and PathPrefix are internal, so other assemblies see only the finished keys.
            /// JalvaVanConstants builds its own PullConnect:JalvaVan section from PathPrefix.
            /// </summary>
            internal const string Section = "PullConnect";

            private const string PathSeparator = ":";
            internal const string PathPrefix = Section + PathSeparator;
            public const string HotStorageConnectionStringPath = PathPrefix + "HotStorage";
            public const string CoolStorageConnectionStringPath = PathPrefix + "CoolStorage";
            public const string DeploymentStorageConnectionStringPath = PathPrefix + "CoolStorage";
            public const string TableConnectionStringPath = PathPrefix + "TableConnectionString";

            /// <summary>
            /// Resolves to PullConnect:Topic.
            /// </summary>
            public const string PullConnectTopicPath = PathPrefix + "Topic";
        }

        public static class Tables
        {
            public const string CronSchedulesName = "CronSchedules";
            public const string SynchronizationStatesName = "SynchronizationStates";
        }

        public static class Blobs
        {
            /// <summary>
            /// BlobContainerNameConverter adds this prefix to customer ids, and its regex searches
            /// for the same text written out separately. Changing the prefix here alone would stop
            /// TryGetCustomer from finding ids in new container names.
            /// </summary>
            public const string ContainerPrefix = "customer-";
            public const string DeploymentsPullconnect = "deployments-pullconnect";
        }
    }
}
