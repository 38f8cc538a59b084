/*
 * Gives each test a rebuilt SQLite database from schema.sql and an empty cache, plus helpers that
 * run SQL and run the example program while capturing what it prints.
 */
using System;
using System.IO;
using Dapper;
using Microsoft.Data.Sqlite;
using ObmeVex.Cache.Factory;
using ObmeVex.Util;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObmeVex.Application.Cache.Tests
{
    /// <summary>
    /// 每个测试一个新建的数据库（schema.sql）和空缓存
    /// </summary>
    public abstract class TestDb
    {
        protected TestDb()
        {
            // Pooled connections would keep the file open and block deleting it.
            SqliteConnection.ClearAllPools();
            File.Delete("test.db");
            Exec(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
            // Removing every key keeps results cached by one test from answering the next.
            foreach (string key in CacheFactory.Cache().GetAllKeys())
            {
                CacheFactory.Cache().RemoveCache(key);
            }
        }

        protected static void Exec(string sql)
        {
            using (var db = new SqliteConnection(Config.GetValue("DbConnection")))
            {
                db.Execute(sql);
            }
        }

        /// <summary>
        /// 以示例程序运行，返回其输出
        /// </summary>
        protected static string RunExample(params string[] args)
        {
            var output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                // The example assembly's entry point receives the strings as its argument array.
                System.Reflection.Assembly.Load("example").EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                // Restored in finally, so a failing example does not leave the console redirected
                // for later tests.
                Console.SetOut(console);
            }
            return output.ToString();
        }
    }
}
