namespace LORBEREL.Common
{
    public static class TextsResources
    {
        public static string MilestoneDateFormat => "MM/dd/yyyy";

        public static string Today => "Today";
    }
}
