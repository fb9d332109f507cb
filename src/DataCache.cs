/*
 * Wraps the process-wide default MemoryCache behind static methods that each take one shared lock,
 * so checks and updates on the cache run one caller at a time. Add reads a minute count from
 * application settings and stores each item with either a sliding or an absolute expiry built from
 * it. Failures inside Add, Get and Remove are logged and swallowed, leaving callers with a null or
 * no-op result instead of an exception. Every method first checks that the static constructor set
 * up the cache.
 */
using FASTER.Application.Common;
using System;
using System.Configuration;
using System.Runtime.Caching;

namespace FASTER.Data.Caching
{
    public static class DataCache
    {
        /// <summary>
        /// Assigned once in the static constructor; every later read happens inside the lock.
        /// </summary>
        private static volatile MemoryCache cache;
        // Definizione dell'oggetto di blocco statico
        private static readonly object lockObject;       

        static DataCache()
        {
            // Inizializzazione dell'oggetto di blocco
            lockObject = new object();

            lock (lockObject)
            {
                try
                {
                    if (cache == null)
                    {
                        cache = MemoryCache.Default;
                        // MemoryCache.Default is shared by the whole process, so asking it to trim
                        // 100 percent drops entries other code may have placed there before this
                        // class was first used.
                        cache.Trim(100);
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.Error(ex);
                }
            }
        }

        public static bool Exists(string key)
        {
            // Stays false when the cache is null, so a missing cache reads as a missing key.
            bool ret = false;

            // Lock del metodo
            lock (lockObject)
            {
                if (cache == null)
                {
                    Logger.Warning("DataCache::Exists() - cache is null");
                    return ret;
                }

                ret = cache.Contains(key);
            }

            return ret;
        }

        public static void Add(string key, object value, bool sliding)
        {
            // Lock del metodo
            lock (lockObject)
            {
                try
                {
                    if (cache == null)
                    {
                        Logger.Warning("DataCache::Add() - cache is null");
                        return;
                    }

                    if (key == null || value == null)
                    {
                        Logger.Warning("DataCache::Add() - key or value cannot be null");
                        return;
                    }

                    if (cache.Contains(key))
                    {
                        // An existing key is removed first, so its new value is stored with the
                        // sliding flag and the configured expiry, not the indexer's infinite one.
                        cache.Remove(key);
                    }

                    int expiration = 0;

                    // A missing or non-numeric setting leaves expiration at 0: no expiry.
                    Int32.TryParse(ConfigurationManager.AppSettings["CacheExpirationTime"], out expiration);

                    CacheItemPolicy policy = new CacheItemPolicy();

                    if (sliding)
                    {
                        // The setting also counts minutes here. With 0 the span is TimeSpan.Zero,
                        // which the cache treats as no sliding expiry, so the item stays until it
                        // is removed or evicted.
                        policy.SlidingExpiration = new TimeSpan(0, expiration, 0);
                        cache.Add(key, value, policy);
                    }
                    else
                    {
                        // Here the same setting counts minutes: a value of 5 expires the item 5
                        // minutes after it is added.
                        if (expiration != 0)
                            policy.AbsoluteExpiration = DateTimeOffset.Now.AddMinutes(expiration);
                        cache.Add(key, value, policy); 
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.Error(ex);
                }
            }
        }

        /// <summary>
        /// Add rejects null values, so a null result means the key is absent or expired, the cache
        /// is null, or an exception was logged.
        /// </summary>
        public static Object Get(string key)
        {
            object ret = null;

            // Lock del metodo
            lock (lockObject)
            {
                try
                {
                    if (cache == null)
                    {
                        Logger.Warning("DataCache::Get() - cache is null");
                        return ret;
                    }

                    ret = cache[key];
                }
                catch (System.Exception ex)
                {
                    Logger.Error(ex);
                }
            }

            return ret;
        }

        public static void Remove(string key)
        {
            // Lock del metodo
            lock (lockObject)
            {
                try
                {
                    if (cache == null)
                    {
                        Logger.Warning("DataCache::Remove() - cache is null");
                        return;
                    }

                    // Checking first makes removing an unknown key a silent no-op.
                    if (cache.Contains(key))
                        cache.Remove(key);
                }
                catch (System.Exception ex)
                {
                    Logger.Error(ex);
                }
            }            
        }
    }
}
