namespace LORBEREL.Common
{
    public enum MilestoneShapes
    {
        Diamond,
        Connector,
        SolidArrow,
        OutlineArrow,
        ArrowLeft,
        ClosedLeftHalfRoundedRecCallout,
        ClosedLeftRoundedRecCallout,
        ClosedRightHalfRoundedRecCallout,
        LineVertical
    }
}
