/*
 * A visual that carries a typed data object in DataContext.
 */
namespace LORBEREL.Core.Visuals
{
    public class DataBoundVisual<T> : Visual
    {
        public T DataContext { get; set; }
    }
}
