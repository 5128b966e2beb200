/*
 * Reads the "6dof_tracker" channel as blocks of seven floats per tracker: a position followed by a
 * rotation. Update replaces the array each frame, and the getters slice it by tracker index. Any
 * tracker whose block is incomplete falls back to a neutral position or rotation.
 */
using UnityEngine;

namespace MultiplyChannel.VirtualInput
{
    public class Track6DofGroup : IInputAnalyser
    {
        private INamedDataOutputer<float> m_dataOuter;
        private float[] m_datas;

        public Track6DofGroup(INamedDataOutputer<float> _dataOuter)
        {
            m_dataOuter = _dataOuter;
        }

        public void Update(float deltaTime)
        {
            m_datas = m_dataOuter.GetDatas(DeviceDriverGlobal.DD_6DOFTRACKERINPUTNAME);
        }

        public Vector3 GetTrackerPosition(int index)
        {
            // Tracker 2 starts at element 14 and needs at least 21 elements; otherwise the result
            // is Vector3.zero.
            int base_ = index * 7;
            if (m_datas != null && base_ + 7 <= m_datas.Length)
            {
                return new Vector3(m_datas[base_], m_datas[base_ + 1], m_datas[base_ + 2]);
            }
            else
            {
                return Vector3.zero;
            }
        }

        public Quaternion GetTrackerRotation(int index)
        {
            int base_ = index * 7;
            if (m_datas != null && base_ + 7 <= m_datas.Length)
            {
                // Unity's Quaternion constructor takes x, y, z, w, so element 3 is x and element 6
                // is w. An incomplete block gives Quaternion.identity.
                return new Quaternion(m_datas[base_ + 3], m_datas[base_ + 4], m_datas[base_ + 5], m_datas[base_ + 6]);
            }
            else
            {
                return Quaternion.identity;
            }
        }

    }
}
