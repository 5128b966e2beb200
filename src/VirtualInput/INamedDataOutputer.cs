/*
 * Source of typed data arrays looked up by an input name such as "button".
 */
namespace MultiplyChannel.VirtualInput
{
    public interface INamedDataOutputer<T>
    {
        T[] GetDatas(string name);
    }
}
