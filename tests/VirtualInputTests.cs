/*
 * Loads the device module from the module folder beside the tests and plays back recordings
 * written to temporary files. A recording is a list of frames separated by a line of ---, and each
 * frame line holds an input name followed by its channel values. The tests check both driver
 * wrappers, the changes-only packets that DeviceDriverServer builds and DeviceDriverRemote
 * applies, and the button, stick and tracker groups that read from the remote. Each TryUpdate on
 * the device moves to the next recorded frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MultiplyChannel.VirtualInput;
using UnityEngine;
using Xunit;

namespace MultiplyChannel.Tests
{
    /// <summary>
    /// The device stand-in plays back recordings that the tests write; one class, as the module's
    /// state is shared by every load of it in the process.
    /// </summary>
    public class VirtualInputTests
    {
        private static readonly string s_modulePath = Path.Combine(AppContext.BaseDirectory, DeviceDriverGlobal.DD_MODULE_PATH, "device.so");

        /// <summary>
        /// GetTempFileName creates an empty file and returns its path, and the joined frames then
        /// replace its content; three frames give two separators.
        /// </summary>
        private static string writeRecording(params string[] _frames)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, string.Join("\n---\n", _frames));
            return path;
        }

        private static IDeviceDriver openDevice(params string[] _frames)
        {
            IDeviceDriver device = DeviceDriverGlobal.CreateDriverFromFile(s_modulePath);
            Assert.Equal(0, device.Init(writeRecording(_frames)));
            return device;
        }

        /// <summary>The input names in a packet, each with the count of channels it carries.</summary>
        private static List<(string, int)> packetChannels(byte[] _packet)
        {
            // The write cursor is placed at the end and the read cursor at zero, so every byte of
            // the packet is readable.
            Utility.ByteStream stream = new Utility.ByteStream(_packet, _packet.Length, _packet.Length, 0);
            List<(string, int)> channels = new List<(string, int)>();
            while (stream.readLeft > 0)
            {
                string name = stream.ReadString();
                int count = stream.ReadInt32();
                channels.Add((name, count));
                // Each entry is a name and a count followed by count pairs of an int32 and a
                // float, eight bytes per pair; this skips the pairs, 16 bytes for a two-channel
                // button.
                stream.StreamOut(count * (sizeof(int) + sizeof(float)));
            }
            return channels;
        }

        [Fact]
        public void GlobalDriverReadsTheModule()
        {
            // Two frames, each with a two-channel button input and then a two-channel stick input,
            // so index 1 is the stick.
            using (IDeviceDriver device = openDevice("button 0 1\nstick 0.5 -0.5", "button 1 1\nstick 0.25 0"))
            {
                Assert.Equal("Recording playback device", device.deviceName);
                Assert.Equal(2, device.inputSize);
                Assert.Equal("stick", device.GetInputName(1));
                // An index past the last input gives an empty name but null data from this driver;
                // the C# driver below gives null for both.
                Assert.Equal("", device.GetInputName(2));
                Assert.Equal(new[] { 0f, 1f }, device.GetInput(0));
                Assert.Null(device.GetInput(2));
                // GetDatas finds an input through the DD_*INPUTNAME constant, and an input the
                // recording lacks gives null.
                Assert.Equal(new[] { 0.5f, -0.5f }, device.GetDatas(DeviceDriverGlobal.DD_JOYSTICKINPUTNAME));
                Assert.Null(device.GetDatas(DeviceDriverGlobal.DD_6DOFTRACKERINPUTNAME));
                // Each TryUpdate moves one recorded frame: the button goes from 0 1 to 1 1, and
                // then the stick goes from 0.5 -0.5 to 0.25 0.
                device.TryUpdate(0.1f);
                Assert.Equal(new[] { 1f, 1f }, device.GetInput(0));
                device.TryUpdate(0.1f);
                Assert.Equal(new[] { 0.25f, 0f }, device.GetDatas(DeviceDriverGlobal.DD_JOYSTICKINPUTNAME));
            }
            using (IDeviceDriver missing = DeviceDriverGlobal.CreateDriverFromFile("/nonexistent/device.so"))
            {
                // A missing module file still yields a driver object; the failure shows only as
                // Init returning -1.
                Assert.Equal(-1, missing.Init("opt"));
            }
        }

        [Fact]
        public void CSharpDriverReadsTheModule()
        {
            string recording = writeRecording("button 1\nstick 0.5 -0.5", "button 0\nstick 0 0");
            using (DeviceDriverCSharp device = DeviceDriverCSharp.CreateDeviceDriverFromFile(s_modulePath, recording))
            {
                Assert.Equal(2, device.InputCount());
                Assert.Equal("stick", device.InputName(1));
                Assert.Null(device.InputName(2));
                // In this recording the button has one channel per frame, so its data is a single
                // float.
                Assert.Equal(new[] { 1f }, device.GetInputData(0));
                Assert.Null(device.GetInputData(2));
                Assert.Equal(new[] { 0.5f, -0.5f }, device.GetDatas(DeviceDriverCSharp.DD_JOYSTICKINPUTNAME));
                device.TryUpdate(0.1f);
                Assert.Equal(new[] { 0f }, device.GetDatas(DeviceDriverCSharp.DD_BUTTONINPUTNAME));
            }
            // The C# driver returns null instead when the module file is missing.
            Assert.Null(DeviceDriverCSharp.CreateDeviceDriverFromFile("/nonexistent/device.so", recording));
        }

        [Fact]
        public void ServerPacketsCarryOnlyTheChangedChannels()
        {
            // Between the first two frames only the button's second channel changes, and the last
            // two frames are identical.
            using (IDeviceDriver device = openDevice("button 0 1\nstick 0.5 -0.5", "button 0 0\nstick 0.5 -0.5", "button 0 0\nstick 0.5 -0.5"))
            {
                DeviceDriverServer server = new DeviceDriverServer(device);
                DeviceDriverRemote remote = new DeviceDriverRemote();
                byte[] packet = server.Update();
                // The first packet carries every channel of every input: 2 button channels and 2
                // stick channels.
                Assert.Equal(new[] { ("button", 2), ("stick", 2) }, packetChannels(packet));
                remote.Update(packet);
                Assert.Equal(new[] { 0f, 1f }, remote.GetDatas(DeviceDriverGlobal.DD_BUTTONINPUTNAME));

                device.TryUpdate(0.1f);
                packet = server.Update();
                // Only the button's second channel went from 1 to 0, so the packet holds that one
                // channel and no stick entry.
                Assert.Equal(new[] { ("button", 1) }, packetChannels(packet));
                remote.Update(packet);
                // The remote keeps channels it was not sent, so the button's first channel stays 0
                // and the stick keeps its earlier values.
                Assert.Equal(new[] { 0f, 0f }, remote.GetDatas(DeviceDriverGlobal.DD_BUTTONINPUTNAME));
                Assert.Equal(new[] { 0.5f, -0.5f }, remote.GetDatas(DeviceDriverGlobal.DD_JOYSTICKINPUTNAME));

                device.TryUpdate(0.1f);
                // With nothing changed the packet is empty, zero bytes.
                Assert.Empty(server.Update());
            }
        }

        [Fact]
        public void ButtonGroupFollowsPressAndRelease()
        {
            // Over five frames the button reads 0, 1, 1, 0, 0, which should give Idle, Down, Hold,
            // Up, Idle.
            using (IDeviceDriver device = openDevice("button 0", "button 1", "button 1", "button 0", "button 0"))
            {
                DeviceDriverServer server = new DeviceDriverServer(device);
                DeviceDriverRemote remote = new DeviceDriverRemote();
                ButtonGroup buttons = new ButtonGroup(remote);
                List<ButtonGroup.State> states = new List<ButtonGroup.State>();
                for (int frame = 0; frame < 5; frame++)
                {
                    remote.Update(server.Update());
                    buttons.Update(0.1f);
                    states.Add(buttons.ButtonState(0));
                    device.TryUpdate(0.1f);
                }
                Assert.Equal(new[] { ButtonGroup.State.Idle, ButtonGroup.State.Down, ButtonGroup.State.Hold, ButtonGroup.State.Up, ButtonGroup.State.Idle }, states);
                // A button index with no channel reports Idle.
                Assert.Equal(ButtonGroup.State.Idle, buttons.ButtonState(1));
            }
        }

        [Fact]
        public void StickAndTrackerGroupsReadWholeSetsOnly()
        {
            // The stick input has three channels and the tracker eight; only a whole pair or a
            // whole set of seven is read, and the extra channel is ignored.
            using (IDeviceDriver device = openDevice("stick 0.5 -0.5 1\n6dof_tracker 1 2 3 0 0 0.7071 0.7071 9"))
            {
                DeviceDriverRemote remote = new DeviceDriverRemote();
                JoyStickGroup sticks = new JoyStickGroup(remote);
                Track6DofGroup trackers = new Track6DofGroup(remote);
                // The first packet from a new server carries all channels.
                remote.Update(new DeviceDriverServer(device).Update());
                sticks.Update(0.1f);
                trackers.Update(0.1f);
                Assert.Equal(new Vector2(0.5f, -0.5f), sticks.JoyStickValue(0));
                // Stick 1 would need channels 2 and 3, but only channel 2 exists, so it reads
                // zero.
                Assert.Equal(Vector2.zero, sticks.JoyStickValue(1));
                Assert.Equal(new Vector3(1f, 2f, 3f), trackers.GetTrackerPosition(0));
                // Tracker channels run position x, y, z and then rotation x, y, z, w.
                Assert.Equal(new Quaternion(0f, 0f, 0.7071f, 0.7071f), trackers.GetTrackerRotation(0));
                Assert.Equal(Vector3.zero, trackers.GetTrackerPosition(1));
                // A tracker without a full set of channels reads zero position and identity
                // rotation.
                Assert.Equal(Quaternion.identity, trackers.GetTrackerRotation(1));
            }
        }
    }
}
