namespace LORBEREL.Common
{
    public enum TaskElementType
    {
        Title,
        StartDate,
        EndDate,
        JoinedDate,
        Duration,
        PercentageCompleted,
        Dates,
        Marker,
        TaskText
    }
}
