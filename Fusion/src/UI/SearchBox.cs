using System.Windows.Controls;

namespace Fusion.UI
{
    /// <summary>
    /// A box for search text.
    /// </summary>
    public class SearchBox : TextBox
    {
    }
}
