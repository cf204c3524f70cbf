/*
 * Runs UsbPrint against a device list written to the file named by USBPRINT_DEVICES: a usbprint
 * entry for a temporary file the tests read back, plus a usbstor entry for /dev/null.
 */
using System;
using System.IO;
using USBPrint;
using Xunit;

public class UsbPrintTests
{
    string devices = Environment.GetEnvironmentVariable("USBPRINT_DEVICES");
    string printer = Path.GetTempFileName();
    UsbPrint usb = new UsbPrint();
    byte[] data = { 27, 64 };

    public UsbPrintTests()
    {
        File.WriteAllText(devices, "usbprint " + printer + "\nusbstor /dev/null");
        usb.Printer = printer;
    }

    [Fact]
    public void PrintsGB2312()
    {
        usb.Print(" ");
        usb.Print(@"\p");
        usb.Print(@"中\t");
        // The expected bytes are the GB2312 code for 中, then a tab and a newline.
        Assert.Equal(new byte[] { 0xd6, 0xd0, 9, 10 }, File.ReadAllBytes(printer));
    }

    [Fact]
    public void ListsPrinters()
    {
        Assert.Equal(printer, Assert.Single(usb.GetPrinters()).DevicePath);
        Assert.True(usb.GetPrinterOnlineState());
        // Once the list file is deleted, GetPrinters returns null and the printer reads as
        // offline.
        File.Delete(devices);
        Assert.Null(usb.GetPrinters());
        Assert.False(usb.GetPrinterOnlineState());
    }

    [Fact]
    public void SendsBytes()
    {
        Assert.True(usb.sendDataToUsb(data));
        Assert.Equal(data, File.ReadAllBytes(printer));
        // /dev/null appears only under usbstor, and sending to it must return false.
        usb.Printer = "/dev/null";
        Assert.False(usb.sendDataToUsb(data));
    }
}
