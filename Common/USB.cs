using System;
using System.Management;
using MelreMex;

namespace Common
{
    /// <summary>
    /// 开票软件监视：税控设备插入和拔出的USB事件(WMI中Win32_USBControllerDevice的创建和删除)
    /// </summary>
    public class USB
    {
        /// <summary>
        /// USB插入、拔出事件的监视器
        /// </summary>
        private ManagementEventWatcher insertWatcher;

        private ManagementEventWatcher removeWatcher;

        public USB()
        {
        }

        /// <summary>
        /// 开始监视USB插入和拔出事件
        /// </summary>
        /// <param name="usbInsertHandler">插入事件处理</param>
        /// <param name="usbRemoveHandler">拔出事件处理</param>
        /// <param name="withinInterval">WMI检查设备变化的间隔</param>
        public void AddUSBEventWatcher(EventArrivedEventHandler usbInsertHandler, EventArrivedEventHandler usbRemoveHandler, TimeSpan withinInterval)
        {
            try
            {
                // Both queries are made before any watcher: where WMI is missing (Mono) they throw, so no watcher
                // exists whose finalizer would throw on the finalizer thread and end the process.
                WqlEventQuery insertQuery = new WqlEventQuery("__InstanceCreationEvent", withinInterval, "TargetInstance ISA 'Win32_USBControllerDevice'");
                WqlEventQuery removeQuery = new WqlEventQuery("__InstanceDeletionEvent", withinInterval, "TargetInstance ISA 'Win32_USBControllerDevice'");
                insertWatcher = new ManagementEventWatcher(insertQuery);
                insertWatcher.EventArrived += usbInsertHandler;
                insertWatcher.Start();
                removeWatcher = new ManagementEventWatcher(removeQuery);
                removeWatcher.EventArrived += usbRemoveHandler;
                removeWatcher.Start();
            }
            catch (Exception ex)
            {
                // Without the watcher the service runs on; devices are then seen only by the extraction passes.
                Util.WriteLog("USB插拔监视启动失败：" + ex.Message);
            }
        }
    }
}
