using System.Windows;

namespace SeldaNia
{
    public class PlanetWindow : Window
    {
        public Point Center
        {
            get
            {
                return new Point(Width / 2 + Left, Height / 2 + Top);
            }
            set
            {
                // again don't forget to account for width and height
                Left = value.X - (Width / 2);
                Top = value.Y - (Height / 2);
            }
        }
    }

}
