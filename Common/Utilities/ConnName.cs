namespace Common.Utilities
{
    /// <summary>
    /// 数据库连接名称
    /// </summary>
    public enum ConnName
    {
        /// <summary>
        /// Values start at 1, so default(ConnName) matches no member.
        /// </summary>
        Client = 1,//客户端连接数据库
        Service = 2,//服务端连接数据库
        /// <summary>
        /// The service's own connection under the name it sets; declared after Service so that its name, the pool
        /// key, is "Service".
        /// </summary>
        SQLite = Service
    }
}
