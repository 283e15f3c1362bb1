/*
 * Base for the drawable cells of a shape template; each default does nothing, reports a successful
 * load, or returns null target points, which OneShape treats as contributing none.
 */
using System.Collections.Generic;
using System.Windows;
using System.Xml;
using System.Windows.Media;
using Whiteboard2.Core;
using Whiteboard2.Stroke.Geo;


namespace Whiteboard2.Stroke.Geo
{
	public class ShapeCellBase
	{
        /// <summary>
        /// Owning shape, set by OneShape before the cell's Load runs.
        /// </summary>
        public OneShape OneShape { get; set; }

		public virtual void Draw(DrawingAttributesExt attr, DrawingContext dc, Point ptStart, Point ptEnd)
		{
		}
		
		public virtual bool Load(XmlElement xe)
		{
			return true;
		}
		
		public virtual void Save(XmlElement xe)
		{

		}

        public virtual List<Point> GetTargetPoints()
        {
            return null;
        }
		
	}	
}
