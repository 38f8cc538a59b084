using System.Collections.Generic;
using System.Configuration;
using Dapper;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;

namespace ObmeVex.Util
{
    /// <summary>
    /// 配置文件（appSettings）读取
    /// </summary>
    public class Config
    {
        /// <summary>
        /// 根据键读取配置值
        /// </summary>
        /// <param name="key">键</param>
        /// <returns></returns>
        public static string GetValue(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }

    /// <summary>
    /// Json操作
    /// </summary>
    public static class Json
    {
        /// <summary>
        /// 对象转Json字符串
        /// </summary>
        /// <param name="obj">对象</param>
        /// <returns></returns>
        public static string EntityToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }

    /// <summary>
    /// 数据库访问：按配置 DbConnection 打开 SQLite 连接
    /// </summary>
    public static class DbHelper
    {
        /// <summary>
        /// 执行参数化查询
        /// </summary>
        /// <param name="sql">语句</param>
        /// <param name="param">参数</param>
        /// <returns></returns>
        public static IEnumerable<T> Query<T>(string sql, object param = null)
        {
            using (var db = new SqliteConnection(Config.GetValue("DbConnection")))
            {
                return db.Query<T>(sql, param);
            }
        }
    }

    /// <summary>
    /// 缓存键名称
    /// </summary>
    public enum EnumCache
    {
        ZBSLevel1ClientProduct,
        ZblClient,
        ProductSearch,
        FindCondition,
        All,
        ZBSLevel2ClientProduct,
        Level2,
        Client,
        Report,
        Statistics,
        Data
    }
}

namespace ObmeVex.Util.WebControl
{
    /// <summary>
    /// 分页参数
    /// </summary>
    public class Pagination
    {
        /// <summary>
        /// 每页行数
        /// </summary>
        public int rows { get; set; }
        /// <summary>
        /// 当前页（从1开始）
        /// </summary>
        public int page { get; set; }
        /// <summary>
        /// 排序列
        /// </summary>
        public string sidx { get; set; }
        /// <summary>
        /// 排序类型（asc 或 desc）
        /// </summary>
        public string sord { get; set; }
        /// <summary>
        /// 总记录数
        /// </summary>
        public int records { get; set; }
    }
}
