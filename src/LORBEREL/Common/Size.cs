namespace LORBEREL.Common
{
    public struct Size
    {
        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public Size(Size other) : this(other.Width, other.Height)
        {
        }

        public double Width { get; set; }

        public double Height { get; set; }

        /// <summary>
        /// Left x that centres this size within a container of the given width.
        /// </summary>
        public double GetLeftOffset(double containerWidth) => (containerWidth - Width) / 2;
    }
}
