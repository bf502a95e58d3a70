/*
 * Typed data for one list row, plus the name the row shows as its label.
 */
namespace VelbeVo.UICommon
{
    public interface IInputScrollElementData<T>
    {
        T Data { get; set; }
        string Name { get; }
    }
}
