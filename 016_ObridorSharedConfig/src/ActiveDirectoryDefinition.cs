/*
 * Holds four cache and query settings for directory lookups, each tagged Testable with its value
 * type.
 */
using System;

namespace Obridor.Shared.Config
{
    public class ActiveDirectoryDefinition
    {
        /// <summary>
        /// Defaults: caching off with CacheDuration 5, ShortTermCacheDuration 60, and domain
        /// queries off.
        /// </summary>
        public ActiveDirectoryDefinition()
        {
            CacheDuration = 5;
            CacheEnabled = false;
            QueryAgainstDomain = false;
            ShortTermCacheDuration = 60;
        }

        [Testable(Type = "UInt32")]
        public uint CacheDuration { get; set; }

        [Testable(Type = "Boolean")]
        public bool CacheEnabled { get; set; }

        [Testable(Type = "Boolean")]
        public bool QueryAgainstDomain { get; set; }

        [Testable(Type = "UInt32")]
        public uint ShortTermCacheDuration { get; set; }
    }
}
