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
        private ButtonGroup.State[] m_states;

        public ButtonGroup(INamedDataOutputer<float> _dataOuter)
        {
            m_dataOuter = _dataOuter;
        }

        public void Update(float deltaTime)
        {
            var v = m_dataOuter.GetDatas(DeviceDriverGlobal.DD_BUTTONINPUTNAME);
            if (v != null)
            {
                if (m_dataBuf == null)
                {
                    m_dataBuf = new float[v.Length];
                    m_states = new ButtonGroup.State[v.Length];
                }
                else if (v.Length > m_dataBuf.Length)
                {
                    float[] newDataBuf = new float[v.Length];
                    ButtonGroup.State[] newStates = new ButtonGroup.State[v.Length];
                    System.Array.Copy(m_dataBuf, newDataBuf, (long)m_dataBuf.Length);
                    System.Array.Copy(m_states, newStates, (long)m_states.Length);
                    m_dataBuf = newDataBuf;
                    m_states = newStates;
                }
                for (int i = 0; i < v.Length; i++)
                {
                    this.m_states[i] = (ButtonGroup.State)(ButtonGroup.bool2int(this.m_dataBuf[i] != 0f) << 1 | ButtonGroup.bool2int(v[i] != 0f));
                    this.m_dataBuf[i] = v[i];
                }
            }
        }

        public ButtonGroup.State ButtonState(int id)
        {
            if (this.m_states != null && id < this.m_states.Length)
            {
                return this.m_states[id];
            }
            return ButtonGroup.State.Idle;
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
