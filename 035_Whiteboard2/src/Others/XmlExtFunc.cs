using System;
using System.Globalization;
using System.Xml;

namespace Whiteboard2.Others
{
    static class XmlExtFunc
    {
        /// <summary>
        /// 尝试从节点的属性节点上，获取指定的双精度数值。
        /// </summary>
        /// <param name="xe"></param>
        /// <param name="strName"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static  double TryToGetDoubleAttribute(this XmlElement xe, string strName, double defaultValue = 0)
        {
            double d = defaultValue;
            try
            {
                // A null element throws before TryParse runs and is caught, so d keeps
                // defaultValue. Parsing uses the invariant culture that the strokes write.
                if (!double.TryParse(xe.GetAttribute(strName).Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out d))
                    d = defaultValue;
            }
            catch (Exception)
            {
            }
            return d;
        }
    }
}
