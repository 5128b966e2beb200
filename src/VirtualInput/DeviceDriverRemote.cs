/*
 * Rebuilds named float arrays from received byte packets and serves them through GetDatas, so the
 * analyser classes can read remote input the same way they read a local driver. Each block in a
 * packet holds a name, an Int32 count and that many index/value pairs. Only the listed indices are
 * written, so values not mentioned in a packet keep whatever was last received.
 */
using System;
using System.Collections.Generic;

namespace MultiplyChannel.VirtualInput
{
    public class DeviceDriverRemote : INamedDataOutputer<float>
    {
        public void Update(byte[] data)
        {
            Utility.ByteStream byteStream = new Utility.ByteStream(data, data.Length, data.Length, 0);
            while(byteStream.readLeft > 0)
            {
                string name = byteStream.ReadString();
                int dataSize = byteStream.ReadInt32();
                // A name seen for the first time is stored with a null array, so GetDatas can
                // return null for it if none of its pairs were usable.
                if (!m_datasDic.ContainsKey(name))
                {
                    m_datasDic.Add(name, null);
                }
                int index = -1;
                float value = 0f;
                // Stops early when the stream runs out, even if fewer pairs than dataSize were
                // read.
                for (int i = 0; i < dataSize && byteStream.readLeft > 0; i++)
                {
                    byteStream.StreamOut(ref index).StreamOut(ref value);
                    // int.MaxValue is skipped because _safe_set allocates index + 1 slots, which
                    // would overflow to a negative size.
                    if (index < 0 || index == int.MaxValue)
                    {
                        continue;
                    }
                    m_datasDic[name] = _safe_set(m_datasDic[name], index, value);
                }
            }
        }

        public float[] GetDatas(string name)
        {
            if (m_datasDic.ContainsKey(name))
            {
                return m_datasDic[name];
            }
            return null;
        }


        /// <summary>
        /// Writes in place when index fits; otherwise it grows to index + 1. For example, a
        /// 2-element array with index 4 becomes 5 elements, keeping the two old values and zeroing
        /// slots 2 and 3. Arrays never shrink.
        /// </summary>
        private static float[] _safe_set(float[] ori, int index, float value)
        {
            if (ori == null)
            {
                float[] new_ret = new float[index + 1];
                new_ret[index] = value;
                return new_ret;
            }

            if (ori.Length > index)
            {
                ori[index] = value;
                return ori;
            }
            else
            {
                float[] new_buf = new float[index + 1];
                Array.Copy(ori, new_buf, ori.Length);
                new_buf[index] = value;
                return new_buf;
            }
        }

        private Dictionary<string, float[]> m_datasDic = new Dictionary<string, float[]>();
    }
}
