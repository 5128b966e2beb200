/*
 * Per-frame hook that analysers use to refresh their view of device data.
 */
namespace MultiplyChannel.VirtualInput
{
    public interface IInputAnalyser
    {
        void Update(float deltaTime);
    }
}
