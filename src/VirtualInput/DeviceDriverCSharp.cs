/*
 * Loads a native device-driver library through the Win32 loader and exposes its float input
 * channels to managed code. The factory loads the file, binds the dd_* exports into a
 * DeviceModule's delegates and calls dd_init with an options string. Only when dd_init returns 0
 * does it hand out a driver. After that, callers use TryUpdate to let the native side refresh,
 * then read channels by name or by index. Each read copies the native InputData's channel count of
 * floats into a new managed array. Dispose calls dd_release and then unloads the library, so it
 * must come after every other call.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using Newtonsoft.Json;

namespace MultiplyChannel.VirtualInput
{
    public class DeviceDriverCSharp : INamedDataOutputer<float>, IDisposable
    {
        /// <summary>
        /// Same names and values as the constants in DeviceDriverGlobal; the analyser classes read
        /// the DeviceDriverGlobal copies.
        /// </summary>
        public const string DD_BUTTONINPUTNAME = "button";
        public const string DD_JOYSTICKINPUTNAME = "stick";
        public const string DD_6DOFTRACKERINPUTNAME = "6dof_tracker";
        public const string DD_6DOFTRACKERVELINPUTNAME = "6dof_trackervel";
        public const string DD_6DOFTRACKERACCINPUTNAME = "6dof_trackeracc";

        /// <summary>
        /// Holds the module handle and the bound native delegates; Dispose zeroes hModule after
        /// unloading.
        /// </summary>
        DeviceModule m_dm;

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        private static extern IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPStr)] string szLibName);// 动态链接库路径名

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        private static extern IntPtr GetProcAddress(IntPtr hModule, // 已加载的模块句柄
                                                    [MarshalAs(UnmanagedType.LPStr)] string szFuncName);// 函数名称

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        private static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// Returns null for a null or empty path, when the library fails to load, or when dd_init
        /// returns anything other than 0. In that last case the library is freed first. For
        /// example, a dd_init result of -1 unloads the module and yields null.
        /// </summary>
        public static DeviceDriverCSharp CreateDeviceDriverFromFile(string path, string opt)
        {
            if (path != null && path.Length > 0)
            {
                DeviceModule dm = load_module(path);
                if (dm.hModule != IntPtr.Zero)
                {
                    // The ANSI copy of opt is freed as soon as dd_init returns, so the pointer is
                    // only valid during that call.
                    IntPtr opt_c = Marshal.StringToHGlobalAnsi(opt);
                    int result = dm.initFunc(opt_c);
                    Marshal.FreeHGlobal(opt_c);
                    if (result == 0)
                    {
                        return new DeviceDriverCSharp(dm);
                    }
                    FreeLibrary(dm.hModule);
                }
            }
            return null;
        }

        /// <summary>
        /// The native export returns a pointer to an InputData whose floats are copied into a fresh
        /// array. A channel count of zero or less yields null rather than an empty array.
        /// </summary>
        public float[] GetDatas(string name)
        {
            IntPtr ptr_input = m_dm.getInputFunc(name);
            InputData inputData = (InputData)Marshal.PtrToStructure(ptr_input, typeof(InputData));
            if (inputData.channel > 0)
            {
                float[] datas = new float[inputData.channel];
                Marshal.Copy(inputData.datas, datas, 0, inputData.channel);
                return datas;
            }
            return null;
        }

        /// <summary>
        /// Same as GetDatas but looked up by position; a zero pointer from the native side also
        /// yields null.
        /// </summary>
        public float[] GetInputData(int index)
        {
            IntPtr ptr_input = m_dm.getIndexInputFunc(index);
            if (ptr_input != IntPtr.Zero)
            {
                InputData inputData = (InputData)Marshal.PtrToStructure(ptr_input, typeof(InputData));
                if (inputData.channel > 0)
                {
                    float[] datas = new float[inputData.channel];
                    Marshal.Copy(inputData.datas, datas, 0, inputData.channel);
                    return datas;
                }
            }
            return null;
        }

        public int InputCount()
        {
            return m_dm.inputSizeFunc();
        }

        /// <summary>
        /// Returns null when the native side gives no name; DeviceDriverGlobal's version returns an
        /// empty string instead.
        /// </summary>
        public string InputName(int index)
        {
            IntPtr inptr = m_dm.getIndexInputNameFunc(index);
            if (inptr != IntPtr.Zero)
            {
                return Marshal.PtrToStringAnsi(inptr);
            }
            return null;
        }

        public void TryUpdate(float deltaTime)
        {
            // dd_update is optional: the delegate is bound only when the export exists, so drivers
            // without it are simply not ticked.
            if (m_dm.updateFunc != null)
                m_dm.updateFunc(deltaTime);
        }

        public void Dispose()
        {
            if (m_dm.Valid)
            {
                // dd_release runs before FreeLibrary, because the delegates point into the
                // module's code and cannot be called once it is unloaded.
                m_dm.releaseFunc();
                FreeLibrary(m_dm.hModule);
                m_dm.hModule = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Private, so instances only come from the factory, after dd_init has succeeded.
        /// </summary>
        private DeviceDriverCSharp(DeviceModule _dm)
        {
            m_dm = _dm;
        }

        /// <summary>
        /// When LoadLibrary fails, this returns a default DeviceModule whose hModule is zero, and
        /// the factory checks for that. Every export except dd_update is treated as required: a
        /// zero address from GetProcAddress makes GetDelegateForFunctionPointer throw.
        /// </summary>
        private static DeviceModule load_module(string _szLibName)
        {
            IntPtr hModule = LoadLibrary(_szLibName);
            DeviceModule dm = new DeviceModule();
            if (hModule != IntPtr.Zero)
            {
                IntPtr pFunc = IntPtr.Zero;
                dm.hModule = hModule;
                pFunc = GetProcAddress(hModule, "dd_init");
                dm.initFunc = (DeviceModule.InitFunc)Marshal.GetDelegateForFunctionPointer(pFunc,
                                                                                           typeof(DeviceModule.InitFunc));
                pFunc = GetProcAddress(hModule, "dd_release");
                dm.releaseFunc = (DeviceModule.ReleaseFunc)Marshal.GetDelegateForFunctionPointer(pFunc,
                                                                                                 typeof(DeviceModule.ReleaseFunc));
                pFunc = GetProcAddress(hModule, "dd_update");
                if (pFunc != IntPtr.Zero)
                    dm.updateFunc = (DeviceModule.UpdateFunc)Marshal.GetDelegateForFunctionPointer(pFunc,
                                                                                                   typeof(DeviceModule.UpdateFunc));
                pFunc = GetProcAddress(hModule, "dd_deviceName");
                dm.deviceNameFunc = (DeviceModule.DeviceNameFunc)Marshal.GetDelegateForFunctionPointer(pFunc,
                                                                                                       typeof(DeviceModule.DeviceNameFunc));
                pFunc = GetProcAddress(hModule, "dd_inputSize");
                dm.inputSizeFunc = (DeviceModule.InputSizeFunc)Marshal.GetDelegateForFunctionPointer(pFunc,
                                                                                                     typeof(DeviceModule.InputSizeFunc));
                pFunc = GetProcAddress(hModule, "dd_getInput");
                dm.getInputFunc = (DeviceModule.GetInputFunc)Marshal.GetDelegateForFunctionPointer(pFunc,
                                                                                                   typeof(DeviceModule.GetInputFunc));
                pFunc = GetProcAddress(hModule, "dd_getIndexInput");
                dm.getIndexInputFunc = (DeviceModule.GetIndexInputFunc)Marshal.GetDelegateForFunctionPointer(pFunc,
                                                                                                             typeof(DeviceModule.GetIndexInputFunc));
                pFunc = GetProcAddress(hModule, "dd_getIndexInputName");
                dm.getIndexInputNameFunc = (DeviceModule.GetIndexInputName)Marshal.GetDelegateForFunctionPointer(pFunc,
                                                                                                                 typeof(DeviceModule.GetIndexInputName));
            }
            return dm;
        }
    }
}
