using System.Collections.Generic;
using System.Text;

namespace Repositories
{
	/// <summary>
	/// 存储库管理类接口
	/// </summary>
	public interface IRepositoriesManager
	{
        /// <summary>
        /// 保存建表语句
        /// </summary>
        StringBuilder CreateSQLiteBase { get; set; }

        /// <summary>
		/// 保存列不存在的情况，视实际情况，加列
		/// </summary>
		Dictionary<string, List<string>> CheckColumnExists { get; set; }
	}
}
