/*
 * Lists present USB device interfaces through the Windows SetupAPI, giving each one's device path
 * and registry service name as a USBDevice. One device info set is built, walked by index until
 * enumeration returns false, then destroyed. One 1024-byte unmanaged buffer is reused for every
 * interface's detail data.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace USBPrint
{
    public static class WindowsUSB
    {
        //SP_DEVICE_INTERFACE_DATA 或 SP_DEVINFO_DATA
        struct SP_DATA
        {
            public int cbSize;
            public Guid ClassGuid;
            public int Flags;
            public IntPtr Reserved;
        }

        [DllImport("setupapi.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SetupDiGetClassDevs(ref Guid guid, IntPtr enumerator, IntPtr parent, int flags);
        [DllImport("setupapi.dll")]
        static extern bool SetupDiEnumDeviceInterfaces(IntPtr set, IntPtr devInfo, ref Guid guid, int index, ref SP_DATA data);
        [DllImport("setupapi.dll", CharSet = CharSet.Auto)]
        static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr set, ref SP_DATA data, IntPtr detail, int size, IntPtr required, ref SP_DATA devInfo);
        [DllImport("setupapi.dll", CharSet = CharSet.Auto)]
        static extern bool SetupDiGetDeviceRegistryProperty(IntPtr set, ref SP_DATA devInfo, int property, IntPtr type, StringBuilder buffer, int size, IntPtr required);
        [DllImport("setupapi.dll")]
        static extern bool SetupDiDestroyDeviceInfoList(IntPtr set);

        /// <summary>
        /// 获取所有USB设备
        /// </summary>
        public static List<USBDevice> GetAllUsbDevices()
        {
            //GUID_DEVINTERFACE_USB_DEVICE
            Guid guid = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");
            //DIGCF_PRESENT | DIGCF_DEVICEINTERFACE
            IntPtr set = SetupDiGetClassDevs(ref guid, IntPtr.Zero, IntPtr.Zero, 0x12);
            // An invalid handle value means no set was built; callers get null rather than an
            // empty list, so they must handle both.
            if (set == new IntPtr(-1))
            {
                return null;
            }

            List<USBDevice> list = new List<USBDevice>();
            IntPtr detail = Marshal.AllocHGlobal(1024);
            SP_DATA data = new SP_DATA { cbSize = Marshal.SizeOf<SP_DATA>() };
            for (int index = 0; SetupDiEnumDeviceInterfaces(set, IntPtr.Zero, ref guid, index, ref data); index++)
            {
                // The copy already carries a valid cbSize, and the two structures share one
                // layout, so the detail call can fill it with the device info that the registry
                // lookup needs.
                SP_DATA devInfo = data;
                // The detail structure's cbSize must be the size of its fixed part, which is 8
                // bytes in a 64-bit process and 6 in a 32-bit one, not the buffer length.
                Marshal.WriteInt32(detail, IntPtr.Size == 8 ? 8 : 6);
                SetupDiGetDeviceInterfaceDetail(set, ref data, detail, 1024, IntPtr.Zero, ref devInfo);
                StringBuilder service = new StringBuilder(1024);
                //SPDRP_SERVICE
                SetupDiGetDeviceRegistryProperty(set, ref devInfo, 4, IntPtr.Zero, service, 1024, IntPtr.Zero);
                // The device path string starts right after the 4-byte cbSize field of the detail
                // buffer.
                list.Add(new USBDevice { DevicePath = Marshal.PtrToStringAuto(detail + 4), Service = service.ToString() });
            }

            // The buffer and the set are released only after the loop, so both stay valid for
            // every iteration.
            Marshal.FreeHGlobal(detail);
            SetupDiDestroyDeviceInfoList(set);
            return list;
        }
    }
}
