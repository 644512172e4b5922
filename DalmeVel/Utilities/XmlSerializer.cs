using System;
using System.IO;

namespace DalmeVel.Utilities
{
    /// <summary>
    /// XML反序列化类，失败时返回null。
    /// </summary>
    public static class XmlSerializer
    {
        /// <summary>
        /// XML字符串转对象，根节点名与类名相同。
        /// </summary>
        public static T Deserialize<T>(string xml) where T : class
        {
            try
            {
                using (StringReader reader = new StringReader(xml))
                {
                    return (T)new System.Xml.Serialization.XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogLevel.ERROR, "DalmeVel.Utilities,XmlSerializer,Deserialize," + ex.Message);
                return null;
            }
        }
    }
}
