/*
 * Turns a local IDeviceDriver's inputs into compact change packets. At construction, one
 * InputChangeFinder is created per input index. Each Update asks every finder for the channels
 * that changed since its last call, and appends the input name plus that change block to one
 * stream, which it returns as a byte array. The first Update reports every channel; after that,
 * unchanged inputs add nothing to the packet.
 */
using System;
using System.Collections.Generic;

namespace MultiplyChannel.VirtualInput
{
    /// <summary>
    /// VRPN模块的服务端，负责读取虚拟设备的输入，生成发送包
    /// </summary>
    public class DeviceDriverServer
    {
        private IDeviceDriver m_dd;
        private InputChangeFinder[] m_changeFinders;

        public DeviceDriverServer(IDeviceDriver _dd)
        {
            m_dd = _dd;
            // The input count is read once here, so inputs the driver adds later are never
            // tracked.
            m_changeFinders = new InputChangeFinder[m_dd.inputSize];
            for(int i = 0; i < m_dd.inputSize; i++)
            {
                m_changeFinders[i] = new InputChangeFinder(_dd, i);
            }
        }

        public byte[] Update()
        {
            Utility.ByteStream byteStream = new Utility.ByteStream(1024);
            foreach (var item in m_changeFinders)
            {
                byte[] data = item.Update();
                if(data != null && data.Length > 0)
                {
                    byteStream.StreamIn(item.InputName()).StreamIn(data);
                }
            }
            // Returns only the bytes written so far; when nothing changed the result is empty.
            return byteStream.StreamOut(byteStream.wCursor);
        }

        private class InputChangeFinder
        {
            IDeviceDriver m_dd;
            float[] m_oldDatas;
            int m_index;
            int m_oldChannel = 0;

            public InputChangeFinder(IDeviceDriver _dd, int index)
            {
                m_dd = _dd;
                m_index = index;
            }

            /// <summary>
            /// Compares this poll's channel values with the previous poll's. On the first call,
            /// every channel counts as changed. A null result from GetInput means zero channels;
            /// that also resets the baseline, so the next non-null result reports every channel
            /// again. For example, old [0,1] and new [0,2,5] give changes at indices 1 and 2. These
            /// are written as count 2, then (2,5), then (1,2).
            /// </summary>
            public byte[] Update()
            {
                var byteStream = new Utility.ByteStream(1024);
                var datas = m_dd.GetInput(m_index);
                int channel = datas != null ? datas.Length : 0;
                List<int> changeChannel = new List<int>();
                if (m_oldDatas == null)
                {
                    if (datas != null)
                        for (int i = 0; i < channel; i++)
                        {
                            //发生变化
                            changeChannel.Add(i);
                        }
                }
                else
                {
                    for (int i = 0; i < channel; i++)
                    {
                        // The exact float comparison means any difference at all, however small,
                        // is sent.
                        if (i >= m_oldChannel || datas[i] != m_oldDatas[i])
                        {
                            //发生变化
                            changeChannel.Add(i);
                        }
                    }
                }
                m_oldDatas = datas;
                m_oldChannel = channel;
                if (changeChannel.Count != 0)
                {
                    // Putting the highest index first means a receiver that grows its arrays per
                    // index, such as DeviceDriverRemote, only resizes once.
                    changeChannel.Reverse();
                    byteStream.StreamIn(changeChannel.Count);
                    foreach (var channelIndex in changeChannel)
                    {
                        byteStream.StreamIn(channelIndex);
                        byteStream.StreamIn(datas[channelIndex]);
                    }
                    return byteStream.StreamOut(byteStream.wCursor);
                }
                return null;
            }

            public string InputName()
            {
                // The name is fetched from the driver on each call rather than cached.
                return m_dd.GetInputName(m_index);
            }
        }
    }
}
