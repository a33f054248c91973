// Stand-in for the maker's unit library (position as plain numbers, for transfer): not the real product.
namespace Fei.Types.DataTransferObjects
{
    /// <summary>A stage position as plain numbers (meters, radians).</summary>
    public class PositionDto
    {
    }
}
