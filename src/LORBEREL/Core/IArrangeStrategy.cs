namespace LORBEREL.Core
{
    /// <summary>
    /// An arrange strategy a caller may hand to a panel.
    /// </summary>
    public interface IArrangeStrategy
    {
    }
}
