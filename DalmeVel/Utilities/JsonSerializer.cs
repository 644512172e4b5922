using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace DalmeVel.Utilities
{
    /// <summary>
    /// JSON序列化类。反序列化失败时返回null。
    /// </summary>
    public static class JsonSerializer
    {
        /// <summary>
        /// 对象转JSON字符串。
        /// </summary>
        public static string Serialize<T>(this T obj)
        {
            return new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Serialize(obj);
        }

        /// <summary>
        /// JSON字符串转对象，空串或失败返回null。
        /// </summary>
        public static T Deserialize<T>(this string json) where T : class
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                return new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Deserialize<T>(json);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogLevel.ERROR, "DalmeVel.Utilities,JsonSerializer,Deserialize," + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// JSON字符串转字典，嵌套的对象也是字典。失败返回null。
        /// </summary>
        public static Dictionary<string, object> ToDictionary(string json)
        {
            return Deserialize<Dictionary<string, object>>(json);
        }

        /// <summary>
        /// 字典转JSON字符串。
        /// </summary>
        public static string SerializeDic(Dictionary<string, object> dic)
        {
            return Serialize(dic);
        }
    }
}
