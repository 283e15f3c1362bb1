using System.Collections.Generic;
using System.Windows;

namespace Whiteboard2.Core.Selection
{
    /// <summary>
    /// A stroke offering snap points to a moving selection.
    /// </summary>
    public interface IAdsorbable
    {
        IList<Point> GetTargetPoints();
    }

    public enum AdsorptionMode
    {
        None,
        Horizontal,
        Vertical
    }
}
