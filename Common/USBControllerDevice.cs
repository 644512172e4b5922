/*
 * Holds the Antecedent and Dependent strings that describe one USB device entry.
 */
using System.Management;

namespace Common
{
    ///  USB设备结构体类型
    public struct USBControllerDevice
    {
        public string Antecedent;
        public string Dependent;
    }
}
