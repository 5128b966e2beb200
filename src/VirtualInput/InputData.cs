using System;
using System.Runtime.InteropServices;

namespace MultiplyChannel.VirtualInput
{
    /// <summary>
    /// One input of a device module, as the module hands it out: channel floats at datas.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct InputData
    {
        public int channel;
        public IntPtr datas;
    }
}
