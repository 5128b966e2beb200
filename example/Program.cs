/*
 * Runs one of two console modes picked by the arguments. The input mode loads the device module
 * from the module folder beside the program and initializes it with a recording. Each frame it
 * advances the device, has DeviceDriverServer turn the device state into a packet, applies that
 * packet to a DeviceDriverRemote, updates the button, stick and tracker groups that read from the
 * remote, and prints them. The inspector mode builds a DS_Client and its inspector, then polls the
 * client and draws the inspector once for each line read from standard input.
 */
using System;
using System.IO;
using System.Reflection;
using MultiplyChannel.VirtualInput;
using UnityEngine;

namespace MultiplyChannel.Example
{
    /// <summary>
    /// Does the engine's part for the scripts:
    ///   input &lt;recording&gt; &lt;frames&gt;  plays a recording through the virtual input chain;
    ///   inspector &lt;ip&gt; &lt;port&gt;        draws the DS_Client inspector once for each line read, "click" presses its button.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Fixed step handed to the device and to each group every frame: one sixtieth of a second.
        /// </summary>
        private const float c_deltaTime = 1f / 60f;

        private static int Main(string[] _args)
        {
            // Anything but exactly three arguments with a known mode word falls through to the
            // usage text and exit code 2; int.Parse throws on a count or port that is not a
            // number.
            if (_args.Length == 3 && _args[0] == "input")
            {
                return runInput(_args[1], int.Parse(_args[2]));
            }
            if (_args.Length == 3 && _args[0] == "inspector")
            {
                return runInspector(_args[1], int.Parse(_args[2]));
            }
            Console.Error.WriteLine("usage: input <recording> <frames> | inspector <ip> <port>");
            return 2;
        }

        private static int runInput(string _recording, int _frames)
        {
            string modulePath = Path.Combine(AppContext.BaseDirectory, DeviceDriverGlobal.DD_MODULE_PATH, "device.so");
            // The using block disposes the driver on every path out, including the early return
            // when Init fails.
            using (IDeviceDriver device = DeviceDriverGlobal.CreateDriverFromFile(modulePath))
            {
                // Init counts as failed on any nonzero result, which ends the run with exit code
                // 1.
                if (device.Init(_recording) != 0)
                {
                    Console.Error.WriteLine($"the device did not init with {_recording}");
                    return 1;
                }
                Console.WriteLine($"device: {device.deviceName}");
                for (int i = 0; i < device.inputSize; i++)
                {
                    Console.WriteLine($"input {i}: {device.GetInputName(i)}");
                }
                DeviceDriverServer server = new DeviceDriverServer(device);
                DeviceDriverRemote remote = new DeviceDriverRemote();
                ButtonGroup buttons = new ButtonGroup(remote);
                JoyStickGroup sticks = new JoyStickGroup(remote);
                Track6DofGroup trackers = new Track6DofGroup(remote);
                // Order matters each frame: the device steps first so the packet reflects the new
                // state, the remote applies the packet, and only then do the groups read from the
                // remote.
                for (int frame = 1; frame <= _frames; frame++)
                {
                    device.TryUpdate(c_deltaTime);
                    byte[] packet = server.Update();
                    remote.Update(packet);
                    buttons.Update(c_deltaTime);
                    sticks.Update(c_deltaTime);
                    trackers.Update(c_deltaTime);
                    Console.WriteLine($"frame {frame}: packet of {packet.Length} bytes");
                    // channelCount is re-evaluated on every loop test; an input the remote has not
                    // received gives zero, so nothing is printed for it.
                    for (int i = 0; i < channelCount(remote, DeviceDriverGlobal.DD_BUTTONINPUTNAME); i++)
                    {
                        Console.WriteLine($"  button {i}: {buttons.ButtonState(i)}");
                    }
                    // Sticks use two channels each and trackers seven, and the division is
                    // integer: with 5 stick channels, 5 / 2 gives 2 sticks and the odd channel is
                    // not printed.
                    for (int i = 0; i < channelCount(remote, DeviceDriverGlobal.DD_JOYSTICKINPUTNAME) / 2; i++)
                    {
                        Console.WriteLine($"  stick {i}: {sticks.JoyStickValue(i)}");
                    }
                    for (int i = 0; i < channelCount(remote, DeviceDriverGlobal.DD_6DOFTRACKERINPUTNAME) / 7; i++)
                    {
                        Console.WriteLine($"  tracker {i}: position {trackers.GetTrackerPosition(i)} rotation {trackers.GetTrackerRotation(i)}");
                    }
                }
            }
            return 0;
        }

        private static int channelCount(DeviceDriverRemote _remote, string _name)
        {
            // A null from GetDatas, meaning there is no data under that name, is counted as zero
            // channels.
            float[] datas = _remote.GetDatas(_name);
            return datas != null ? datas.Length : 0;
        }

        private static int runInspector(string _ip, int _port)
        {
            DS_Client client = new DS_Client { serverIp = _ip, serverPort = _port };
            DS_Client_Inspector inspector = new DS_Client_Inspector { target = client };
            // OnEnable is non-public, so it is found by reflection and run once before the first
            // draw.
            typeof(DS_Client_Inspector).GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(inspector, null);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // The client is polled before each draw so the inspector shows the state from
                // answers already received.
                client.Update();
                // The flag lasts for one draw only, because the GUILayout.Button in this build
                // clears it after the first button it draws.
                GUILayout.press = line.Trim() == "click";
                Console.WriteLine("--");
                inspector.OnInspectorGUI();
            }
            return 0;
        }
    }
}
