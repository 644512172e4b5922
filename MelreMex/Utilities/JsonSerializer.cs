namespace MelreMex.Utilities
{
    /// <summary>
    /// JSON序列化类，交给DalmeVel的JsonSerializer。反序列化失败时返回null。
    /// </summary>
    public static class JsonSerializer
    {
        public static string Serialize(object obj)
        {
            return DalmeVel.Utilities.JsonSerializer.Serialize(obj);
        }

        public static T Deserialize<T>(string json) where T : class
        {
            return DalmeVel.Utilities.JsonSerializer.Deserialize<T>(json);
        }
    }
}
