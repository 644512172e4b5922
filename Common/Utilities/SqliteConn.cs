/*
 * Keeps one shared, password-protected SQLite connection for each of the two ConnName entries,
 * Client and Service, and guards each one with its own ReaderWriterLock. Both connections are
 * opened when the singleton is first built. Callers get the singleton from GetInstance and call
 * GetConnection, which takes that name's writer lock and returns the connection. They must then
 * call ReleaseConn with the same name so other threads can continue. The parameterless overloads
 * use AppData.ConnName, and Dispose or CloseConn closes every pooled connection.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Threading;
using MelreMex;
using MelreMex.NetworkService;

namespace Common.Utilities
{
	/// <summary>
	/// sqliteDB连接
	/// </summary>
	public sealed class SqliteConn
	{
		private bool m_disposed;
		private static Dictionary<string, SQLiteConnection> connPool = new Dictionary<string, SQLiteConnection>();
		private static Dictionary<string, ReaderWriterLock> rwl = new Dictionary<string, ReaderWriterLock>();
		/// <summary>
		/// Declared after connPool and rwl because static initializers run in textual order, so
		/// both dictionaries exist before the private constructor fills them.
		/// </summary>
		private static readonly SqliteConn instance = new SqliteConn();

		/// <summary>
		/// 创建SQLITE数据库连接
		/// </summary>
		/// <returns></returns>
		public static SQLiteConnection CreateConn()
		{
			string DbPath = "\\Ftsp.db";
			SQLiteConnection dbConnection = new SQLiteConnection();
			try
			{
				// The database path is BaseDirectory plus DbPath, and an empty database file is
				// created there if none exists.
				if (!File.Exists(AppDomain.CurrentDomain.BaseDirectory + DbPath))
				{
					SQLiteConnection.CreateFile(AppDomain.CurrentDomain.BaseDirectory + DbPath);
				}
				string pwd = Util.MD5Encrypt16("YOUR_DATABASE_PASSPHRASE", new System.Text.UTF8Encoding());
				SQLiteConnectionStringBuilder connStr = new SQLiteConnectionStringBuilder();
				connStr.DataSource = AppDomain.CurrentDomain.BaseDirectory + DbPath;
				dbConnection.ConnectionString = connStr.ToString();
				// The password is set before Open so the connection opens with that key, which is
				// whatever Util.MD5Encrypt16 returns for the fixed string.
				dbConnection.SetPassword(pwd);
				dbConnection.Open();
				return dbConnection;
			}
			catch (Exception e)
			{
				Util.WriteLog("===连接创建出现异常====\r\n" + e.ToString());
				// The constructor stores this null in the pool, so GetConnection later returns
				// null for that name.
				return null;
			}
		}

		/// <summary>
		/// 关闭DB连接，释放资源
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// 释放资源函数
		/// </summary>
		/// <param name="disposing"></param>
		protected void Dispose(bool disposing)
		{
			if (!m_disposed)
			{
				if (disposing)
				{
					CloseConn();
				}
				m_disposed = true;
			}
		}

		/// <summary>
		/// The finalizer passes false, so CloseConn runs only through an explicit Dispose call.
		/// </summary>
		~SqliteConn()
		{
			// 不要改变此代码。将清除代码放
			// 到 Dispose(bool disposing) 中。
			Dispose(false);
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		private SqliteConn()
		{
			rwl.Add(ConnName.Client.ToString(), new ReaderWriterLock());
			rwl.Add(ConnName.Service.ToString(), new ReaderWriterLock());
			connPool.Add(ConnName.Client.ToString(), CreateConn());
			connPool.Add(ConnName.Service.ToString(), CreateConn());
		}
		/// <summary>
		/// 关闭数据库的所有连接
		/// </summary>
		public void CloseConn()
		{
			foreach (KeyValuePair<string, SQLiteConnection> pair in connPool)
			{
				SQLiteConnection conn = pair.Value;
				string name = pair.Key;
				// Null entries and already closed connections are skipped, so a second call does
				// nothing for them.
				if (conn != null && conn.State != System.Data.ConnectionState.Closed)
				{
					try
					{
						conn.Close();
						conn.Dispose();
						conn = null;
					}
					catch (Exception ex)
					{
						Util.WriteLog("严重异常: 无法关闭本地DB  " + name + " 的连接。");
						ex.ToString();
					}
					finally
					{
						conn = null;
					}
				}
			}
		}

		/// <summary>
		/// 获取单例实例
		/// </summary>
		/// <returns></returns>
		public static SqliteConn GetInstance()
		{
			return instance;
		}

		/// <summary>
		/// 获取数据库连接
		/// </summary>
		/// <param name="name">连接名称，与ConnName多有枚举一致</param>
		public SQLiteConnection GetConnection(string name)
		{
			// An unknown name throws KeyNotFoundException here, because this lookup sits outside
			// the try.
			SQLiteConnection conn = connPool[name];
			try
			{
				if (conn != null)
				{
					Console.WriteLine("TRY GET LOCK");
					// A writer lock is taken even for reads, so all users of one name are
					// serialized. If the lock is not granted within 3000 ms, the call throws and
					// null is returned.
					rwl[name].AcquireWriterLock(3000);
					return conn;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("===GET CONN ERR====\r\n{0}", e.StackTrace);
				return null;
			}
			return null;
		}
		/// <summary>
		/// 释放连接
		/// </summary>
		/// <param name="name">连接名称，与ConnName多有枚举一致</param>
		public void ReleaseConn(string name)
		{
			try
			{
				// This must follow a successful GetConnection on the same thread. Any exception,
				// such as the one thrown when no lock is held, is ignored.
				rwl[name].ReleaseLock();
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// 获取数据库连接
		/// </summary>
		public SQLiteConnection GetConnection()
		{
			return GetConnection(AppData.ConnName.ToString());
		}
		/// <summary>
		/// 释放连接
		/// </summary>
		public void ReleaseConn()
		{
			ReleaseConn(AppData.ConnName.ToString());
		}
	}
}
