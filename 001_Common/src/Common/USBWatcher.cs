namespace Common
{
    /// <summary>
    /// 开票软件监视
    /// </summary>
    class USBWatcher
    {
        public USBWatcher()
        {
        }
    }
}
