/*
 * Sends text to a USB printer chosen by the Printer field, which must hold a device path. Print
 * adds a line feed, turns escape sequences into real characters, encodes as GB2312 and passes the
 * bytes to sendDataToUsb. sendDataToUsb picks the matching device from the usbprint-service
 * devices, then opens it, writes and closes it. GetPrinterOnlineState checks that the same path is
 * currently listed. Both report failure by returning false rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace USBPrint
{
    public class UsbPrint
    {
        //打印机名
        public string Printer;
        Encoding encode;
        /// <summary>
        /// 获取打印机
        /// </summary>
        /// <returns></returns>
        public List<USBDevice> GetPrinters()
        {
            List<USBDevice> list = WindowsUSB.GetAllUsbDevices();
            if (list == null)
            {
                return null;
            }

            //过滤
            return list.Where(o => o.Service == "usbprint").ToList();
        }

        /// <summary>
        /// 获取打印机在线状态
        /// </summary>
        /// <returns></returns>
        public bool GetPrinterOnlineState()
        {
            if(string.IsNullOrWhiteSpace(Printer))
            {
                return false;
            }
            
            try
            {
                List<USBDevice> list = GetPrinters();
                if (list == null)
                {
                    return false;
                }

                // Matches the whole path exactly and case-sensitively, so a path typed with
                // different letter case counts as offline.
                USBDevice device = list.Find((o) => o.DevicePath == Printer);
                if (device != null)
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// 直接打印
        /// </summary>
        /// <returns></returns>
        public bool sendDataToUsb(byte[] data)
        {
            USBDevice target = null;
            try
            {
                List<USBDevice> list = GetPrinters();
                // The ?. operator means a null device list, or a Printer value that matches
                // nothing, leaves target null and the method returns false.
                target = list?.Find((o) => o.DevicePath == Printer);
                if (target != null)
                {
                    target.Open();
                    target.Write(data);
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                try
                {
                    if (target != null)
                    {
                        // Runs in finally so the device is released even when Write throws; errors
                        // during cleanup are swallowed so they don't replace the result.
                        target.Close();
                        target.Dispose();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 打印
        /// </summary>
        public bool Print(string model)
        {
            if(string.IsNullOrWhiteSpace(model))
            {
                return false;
            }

            // Character 10 is a line feed, so "abc" is sent as "abc\n".
            model = model + Convert.ToChar(10);

            //因用extern C 所以对于\n字符要使用转意\\n
            try
            {
                // If unescaping throws ArgumentException, the text is sent unescaped.
                model = Regex.Unescape(model);
            }
            catch (ArgumentException)
            {
            }

            return sendDataToUsb(encode.GetBytes(model));
        }

        public UsbPrint()
        {
            // On .NET Core, GB2312 is only available after this provider is registered; without
            // it, GetEncoding throws.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            encode = Encoding.GetEncoding("GB2312");
        }
    }
}
