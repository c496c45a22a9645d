namespace LORBEREL.Common.Formatters.Scale
{
    public interface IScaleFormatter
    {
        string GetStringFormat(DateTimeRange interval);
    }
}
