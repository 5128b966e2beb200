/*
 * Holds a native library handle together with delegates for its dd_* entry points, one delegate
 * type for each exported signature. Valid checks only the handle, so a module can be valid while
 * some of its delegates are still null.
 */
using System;
using System.Runtime.InteropServices;

namespace MultiplyChannel.VirtualInput
{
    /// <summary>
    /// A device driver module loaded from a native library, with its dd_* functions.
    /// </summary>
    public struct DeviceModule
    {
        public delegate int InitFunc(IntPtr opt);
        public delegate void ReleaseFunc();
        public delegate void UpdateFunc(float deltaTime);
        public delegate IntPtr DeviceNameFunc();
        public delegate int InputSizeFunc();
        /// <summary>
        /// The name is marshalled as a null-terminated ANSI string.
        /// </summary>
        public delegate IntPtr GetInputFunc([MarshalAs(UnmanagedType.LPStr)] string name);
        public delegate IntPtr GetIndexInputFunc(int index);
        public delegate IntPtr GetIndexInputName(int index);

        public IntPtr hModule;
        public InitFunc initFunc;
        public ReleaseFunc releaseFunc;
        public UpdateFunc updateFunc;
        public DeviceNameFunc deviceNameFunc;
        public InputSizeFunc inputSizeFunc;
        public GetInputFunc getInputFunc;
        public GetIndexInputFunc getIndexInputFunc;
        public GetIndexInputName getIndexInputNameFunc;

        public bool Valid => hModule != IntPtr.Zero;
    }
}
