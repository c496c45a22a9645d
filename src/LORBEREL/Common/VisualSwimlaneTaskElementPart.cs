namespace LORBEREL.Common
{
    public enum VisualSwimlaneTaskElementPart
    {
        Marker,
        Title,
        StartDate,
        EndDate,
        JoinedDate,
        Duration,
        PercentCompleteText,
        PercentCompleteShape
    }
}
