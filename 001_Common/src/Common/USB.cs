namespace Common
{
    /// <summary>
    /// USB设备插拔监控。Its watcher (WMI) is joined with the device jobs; here it only lets the service start.
    /// </summary>
    public class USB
    {
    }
}
