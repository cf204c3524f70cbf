/*
 * Wraps a write-only file stream on DevicePath. Open must run before Write, and each Write flushes
 * at once; Close and Dispose also work when the stream was never opened.
 */
using System;
using System.IO;

namespace USBPrint
{
    public class USBDevice : IDisposable
    {
        public string DevicePath;
        public string Service;
        FileStream stream;

        public void Open()
        {
            stream = new FileStream(DevicePath, FileMode.Open, FileAccess.Write);
        }

        public void Write(byte[] data)
        {
            stream.Write(data, 0, data.Length);
            stream.Flush();
        }

        public void Close()
        {
            stream?.Close();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
