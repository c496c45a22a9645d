namespace LORBEREL.Core.Impa
{
    /// <summary>
    /// Where a payload box sits relative to its milestone x: centred on it (the default), ending
    /// at it (Left) or starting at it (Right).
    /// </summary>
    public enum PbbPosition
    {
        Centered,
        Left,
        Right
    }
}
