namespace LORBEREL.Core.Impa
{
    /// <summary>
    /// Options handed through to ImpaImpl.PlaceMilestones; the placement needs none yet.
    /// </summary>
    public class ImpaOptions
    {
    }
}
