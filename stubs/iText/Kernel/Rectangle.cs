// Stand-in for iText's API (itext7, not served): a rectangle in PDF units, lower left corner first.
namespace iText.Kernel.Geom
{
    public class Rectangle
    {
        internal float X { get; }
        internal float Y { get; }
        private readonly float m_width;
        private readonly float m_height;

        public Rectangle(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            m_width = width;
            m_height = height;
        }

        public float GetWidth() => m_width;

        public float GetHeight() => m_height;
    }
}
