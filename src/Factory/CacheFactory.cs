/*
 * Provides one process-wide cache over the default MemoryCache, with typed reads, writes with or
 * without an absolute expiry, removal and key listing. CacheFactory.Cache returns the same static
 * RuntimeCache on every call, and every RuntimeCache wraps MemoryCache.Default, so all callers
 * share one store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;

namespace ObmeVex.Cache.Factory
{
    /// <summary>
    /// 缓存工厂：返回当前使用的缓存
    /// </summary>
    public class CacheFactory
    {
        private static readonly RuntimeCache cache = new RuntimeCache();

        /// <summary>
        /// 获取缓存
        /// </summary>
        /// <returns></returns>
        public static RuntimeCache Cache()
        {
            return cache;
        }
    }

    /// <summary>
    /// 进程内缓存（MemoryCache）。空键视为未命中，且从不写入
    /// </summary>
    public class RuntimeCache
    {
        private readonly ObjectCache cache = MemoryCache.Default;

        /// <summary>
        /// 读取缓存
        /// </summary>
        /// <param name="cacheKey">键</param>
        /// <returns>未命中返回默认值</returns>
        public T GetCache<T>(string cacheKey)
        {
            if (string.IsNullOrEmpty(cacheKey))
            {
                return default(T);
            }
            // A missing key and a stored value of another type both read as default: a list stored
            // under a key reads as null through GetCache<string>.
            return cache.Get(cacheKey) is T value ? value : default(T);
        }
        /// <summary>
        /// 写入缓存，直到被移除
        /// </summary>
        /// <param name="value">对象数据</param>
        /// <param name="cacheKey">键</param>
        public void WriteCache<T>(T value, string cacheKey)
        {
            // InfiniteAbsoluteExpiration sets no time limit on the entry.
            WriteCache(value, cacheKey, ObjectCache.InfiniteAbsoluteExpiration);
        }
        /// <summary>
        /// 写入缓存，到期时间后失效
        /// </summary>
        /// <param name="value">对象数据</param>
        /// <param name="cacheKey">键</param>
        /// <param name="expireTime">到期时间</param>
        public void WriteCache<T>(T value, string cacheKey, DateTime expireTime)
        {
            // DateTimeOffset takes its offset from the DateTime's Kind: Utc values get a zero
            // offset, while Local and Unspecified values get the local offset.
            WriteCache(value, cacheKey, new DateTimeOffset(expireTime));
        }
        private void WriteCache<T>(T value, string cacheKey, DateTimeOffset expireTime)
        {
            if (!string.IsNullOrEmpty(cacheKey))
            {
                // Set replaces any earlier value under the same key.
                cache.Set(cacheKey, value, expireTime);
            }
        }
        /// <summary>
        /// 移除缓存
        /// </summary>
        /// <param name="cacheKey">键</param>
        public void RemoveCache(string cacheKey)
        {
            // Unlike reads and writes, removal passes the key on with no empty-key check.
            cache.Remove(cacheKey);
        }
        /// <summary>
        /// 获取所有缓存键
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllKeys()
        {
            // Returns a snapshot of the keys in MemoryCache.Default, including any written by
            // other code that shares that cache.
            return cache.Select(t => t.Key).ToList();
        }
    }
}
