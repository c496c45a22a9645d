namespace LORBEREL.Common
{
    public enum ShapeTypes
    {
        Rectangle,
        Diamond,
        SolidPyramid,
        OutlinePyramid,
        Flag,
        ArrowLeft,
        ArrowRight,
        ShaftDown,
        Chevron,
        FlatNotchBottom,
        RoundedGap,
        HexagonUp,
        RoundedArrowhead,
        PennantDown,
        Face,
        INVERTEDTRIANGLE,
        TRIANGLE,
        ISOSELACHE,
        LeftCallout,
        RightCallout,
        LineVertical
    }
}
