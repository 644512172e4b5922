using System;
using System.Linq;
using System.Net.NetworkInformation;
using Microsoft.Win32;

namespace DalmeVel.Utilities
{
    /// <summary>
    /// 本机硬件和系统信息，取不到时返回空串。
    /// </summary>
    public static class ComputerInformationHelper
    {
        public static string GetDefaultWebBrowser()
        {
            return ReadRegistry(Registry.ClassesRoot, @"http\shell\open\command", string.Empty);
        }

        public static string GetCpuName()
        {
            return ReadRegistry(Registry.LocalMachine, @"HARDWARE\DESCRIPTION\System\CentralProcessor\0", "ProcessorNameString");
        }

        public static string GetMacAddress()
        {
            try
            {
                var nic = NetworkInterface.GetAllNetworkInterfaces()
                    .FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
                return nic == null ? string.Empty : string.Join(":", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static string GetTotalPhysicalMemory()
        {
            try
            {
                return new Microsoft.VisualBasic.Devices.ComputerInfo().TotalPhysicalMemory.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static string GetSystemType()
        {
            return Environment.OSVersion + (Environment.Is64BitOperatingSystem ? " 64位" : " 32位");
        }

        public static string GetSystemResolution()
        {
            try
            {
                var bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                return bounds.Width + "*" + bounds.Height;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static string ReadRegistry(RegistryKey root, string path, string name)
        {
            try
            {
                using (RegistryKey key = root.OpenSubKey(path))
                {
                    return key?.GetValue(name)?.ToString() ?? string.Empty;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
