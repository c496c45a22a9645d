namespace LORBEREL.Common
{
    public enum VisualTaskElementPart
    {
        Title,
        StartDate,
        EndDate,
        Marker,
        Shape,
        Duration,
        PctText,
        PctShape,
        HorizontalTaskVisualStartConnectorWithTaskText,
        LeftLineVerticalConnector,
        RightLineVerticalConnector,
        VerticalTaskVisualStartConnectorForMiniTaskWithoutTaskText
    }
}
