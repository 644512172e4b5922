/*
 * Finds the file in a folder that names the tax-control disk. It prefers a file whose name before
 * the first dot is 12 characters, then falls back to any file except two fixed log and system
 * files.
 */
using System;
using System.IO;
namespace ReadAreaCode
{
    /// <summary>
    /// 帮助类
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// 获取税控盘编号
        /// </summary>
        /// <param name="directory">文件夹目录信息</param>
        /// <param name="pattern">pattern</param>
        public static string Getskpbh(DirectoryInfo directory, string pattern)
        {
            string skpbh = string.Empty;
            // A missing folder or a blank pattern returns the empty string without a search; a
            // null folder or pattern throws.
            if (directory.Exists && pattern.Trim() != string.Empty)
            {
                FileInfo[] fileInfos = directory.GetFiles(pattern);
                foreach (FileInfo fileInfo in fileInfos)
                {
                    // For "123456789012.dat", Split('.')[0] is "123456789012", which has length
                    // 12, so its full path is returned.
                    if (fileInfo.Name.Split('.')[0].Length == 12)
                    {
                        skpbh = fileInfo.FullName.ToString();
                        break;
                    }
                }
                if (string.IsNullOrEmpty(skpbh))
                {
                    //税控盘目录下存在配置文件，im,lockinfo，pin,与纳税人识别号不一样
                    //配置文件的创建时间是税控盘的发行时间
                    foreach (FileInfo fileInfo in fileInfos)
                    {
                        // If only these two files match, the result stays empty.
                        if (fileInfo.Name == "log.dat" || fileInfo.Name == "system.dat")
                            continue;
                        skpbh = fileInfo.FullName.ToString();
                        break;
                    }
                }
            }
            return skpbh;
        }
    }
}
