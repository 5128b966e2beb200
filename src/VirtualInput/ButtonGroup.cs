/*
 * Turns the "button" channel of an INamedDataOutputer into per-button edge states. Each Update
 * fetches the current values and compares each one with the value stored by the previous Update.
 * ButtonState then reads the result by index, so Update has to run once per frame before any
 * queries.
 */
namespace MultiplyChannel.VirtualInput
{
    public class ButtonGroup : IInputAnalyser
    {
        public enum State
        {
            Idle = 0,
            Down = 1,
            Up = 2,
            Hold = 3
        }

        private INamedDataOutputer<float> m_dataOuter;
        private float[] m_dataBuf;
        private State[] m_states;

        public ButtonGroup(INamedDataOutputer<float> _dataOuter)
        {
            m_dataOuter = _dataOuter;
        }

        public void Update(float deltaTime)
        {
            var v = m_dataOuter.GetDatas(DeviceDriverGlobal.DD_BUTTONINPUTNAME);
            if (v != null)
            {
                // Buffers are created on the first non-null read and afterwards only grow; old
                // values are copied over, and new slots start at zero, meaning released.
                if (m_dataBuf == null)
                {
                    m_dataBuf = new float[v.Length];
                    m_states = new State[v.Length];
                }
                else if (v.Length > m_dataBuf.Length)
                {
                    float[] newDataBuf = new float[v.Length];
                    State[] newStates = new State[v.Length];
                    System.Array.Copy(m_dataBuf, newDataBuf, m_dataBuf.Length);
                    System.Array.Copy(m_states, newStates, m_states.Length);
                    m_dataBuf = newDataBuf;
                    m_states = newStates;
                }
                for (int i = 0; i < v.Length; i++)
                {
                    // Bit 1 is the previous press and bit 0 the current one. So 0 then 1 gives 1
                    // (Down), 1 then 0 gives 2 (Up), 1 and 1 give 3 (Hold), and 0 and 0 give 0
                    // (Idle). Any non-zero float counts as pressed.
                    m_states[i] = (State)(bool2int(m_dataBuf[i] != 0f) << 1 | bool2int(v[i] != 0f));
                    m_dataBuf[i] = v[i];
                }
            }
        }

        /// <summary>
        /// Returns Idle until data has arrived, and for any id at or past the number of tracked
        /// buttons.
        /// </summary>
        public State ButtonState(int id)
        {
            if (m_states != null && id < m_states.Length)
            {
                return m_states[id];
            }
            return State.Idle;
        }

        private static int bool2int(bool b)
        {
            if (!b)
            {
                return 0;
            }
            return 1;
        }
    }
}
