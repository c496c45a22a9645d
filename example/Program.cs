namespace LORBEREL.Example
{
    public static class Program
    {
        public static void Main()
        {
        }
    }
}
