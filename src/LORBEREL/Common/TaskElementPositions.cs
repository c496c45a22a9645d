namespace LORBEREL.Common
{
    public enum TaskElementPositions
    {
        FarLeft,
        Left,
        Above,
        Right,
        Below,
        Center,
        UpperLeft,
        LowerRight,
        Hidden,
        FarRight,
        Opposite,
        OnlyJoinedDate,
        CenterTop,
        CenterBottom,
        LeftTop,
        LeftBottom
    }
}
