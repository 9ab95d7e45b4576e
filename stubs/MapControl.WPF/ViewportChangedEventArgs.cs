// Stand-in for the XAML Map Control library (MapControl.WPF): the viewport maths are real (Web Mercator); no map tiles are drawn.
using System;

namespace MapControl
{
    public class ViewportChangedEventArgs : EventArgs
    {
    }
}
