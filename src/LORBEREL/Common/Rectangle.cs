namespace LORBEREL.Common
{
    public struct Rectangle
    {
        public Rectangle(Point position, Size size)
        {
            Position = position;
            Size = size;
        }

        public Point Position { get; }

        public Size Size { get; }
    }
}
