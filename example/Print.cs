/*
 * Lists printer device paths, reports whether the printer named by the first argument is online,
 * then prints the second argument.
 */
#:project ../src/USBPrint.csproj
using System;
using USBPrint;

UsbPrint usb = new UsbPrint();
foreach (USBDevice device in usb.GetPrinters() ?? new())
{
    Console.WriteLine(device.DevicePath);
}

usb.Printer = args[0];
Console.WriteLine(usb.GetPrinterOnlineState() ? "online" : "offline");
usb.Print(args[1]);
