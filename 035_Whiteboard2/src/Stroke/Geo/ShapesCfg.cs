/*
 * Holds shapes loaded from an XML file, tracks one selected shape from that list, and keeps a
 * separate dictionary keyed by Description. FromXml fills the list and selects its first entry.
 * FindOneShape searches the list before the dictionary, so shapes added by InsertOneShape can be
 * found by name but cannot become SelectedShape.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;

using WpfFrame;

namespace Whiteboard2.Stroke.Geo
{
    /// <summary>
    /// 图形配置
    /// </summary>
    public class ShapesCfg : NotificationObject
    {
        private List<OneShape> _shapeList = new List<OneShape>();

        public List<OneShape> ShapeList
        {
            get { return _shapeList; }
            set
            {
                // List does not override Equals, so only assigning the same list instance skips
                // the notification.
                if (Object.Equals(ShapeList, value))
                {
                    return;
                }
                _shapeList = value;
                OnPropertyChanged("ShapeList");
            }
        }
        /// <summary>
        /// 当前所选择的形状.
        /// </summary>
        private OneShape _selectedShape;
        public OneShape SelectedShape
        {
            get
            {
                return _selectedShape;
            }
            set
            {
                // Any value other than the current one must already be in ShapeList, so going back
                // to null throws unless the list holds a null entry.
                if (Object.Equals(_selectedShape, value))
                {
                    return;
                }
                if (ShapeList.Contains(value))
                {
                    _selectedShape = value;
                    OnPropertyChanged("SelectedShape");
                }
                else
                {
                    //不是有效的图形对象。
                    throw new InvalidOperationException("只能选择当前图形集合中的图形对象.");
                }
            }
        }

        /// <summary>
        /// 根据输入的名称查找
        /// </summary>
        /// <param name="shapeName"></param>
        /// <returns></returns>
        public OneShape FindOneShape(string shapeName)
        {
            // Any of the four name fields can match, and the first list entry wins. The
            // dictionary, keyed by Description alone, is checked only when nothing in the list
            // matches.
            var shape = ShapeList.FirstOrDefault(s => s.Description == shapeName
                        || s.ShapeName == shapeName
                        || s.DescriptionCh == shapeName
                        || s.DescriptionEn == shapeName
                        );
            if (shape != null)
            {
                return shape;
            }
            if (ShapeDictionary.ContainsKey(shapeName))
                return ShapeDictionary[shapeName];
            //不是有效的形状
            throw new ApplicationException("无法找到名称为" + shapeName + "的图形对象!");
        }

        /// <summary>
        /// 从文件加载
        /// </summary>
        /// <param name="xmlFile"></param>
        /// <returns></returns>
        public static ShapesCfg FromXml(string xmlFile)
        {
            // A missing file or a missing root element gives an empty configuration with no
            // selection; malformed XML still throws from xd.Load.
            if (!File.Exists(xmlFile))
                return new ShapesCfg();
            XmlDocument xd = new XmlDocument();
            xd.Load(xmlFile);
            XmlElement xeRoot = xd.DocumentElement;
            if (xeRoot == null)
                return new ShapesCfg();
            ShapesCfg shapes = new ShapesCfg();
            foreach (var o in xeRoot.ChildNodes)
            {
                // Names are compared case-insensitively, and non-element nodes are skipped. Shapes
                // from several ShapeData groups all go into one list in document order.
                if (o is XmlElement && string.Equals(((XmlElement)o).Name, "ShapeData", StringComparison.OrdinalIgnoreCase))
                {
                    var xe = (XmlElement)o;
                    foreach (var item in xe.ChildNodes)
                    {
                        if (item is XmlElement && string.Equals(((XmlElement)item).Name, "OneShape", StringComparison.OrdinalIgnoreCase))
                        {
                            var itemXe = (XmlElement)item;
                            OneShape one = new OneShape();
                            one.Load(itemXe);
                            shapes.ShapeList.Add(one);
                        }
                    }
                }
            }
            // Selection comes after all shapes are added, because the SelectedShape setter rejects
            // shapes not yet in ShapeList.
            if (shapes.ShapeList.Count != 0)
            {
                shapes.SelectedShape = shapes.ShapeList[0];
            }
            return shapes;
        }
        /// <summary>
        /// 常用图形字典, 便于快速 查找.
        /// </summary>
        private Dictionary<string, OneShape> ShapeDictionary { get; } = new Dictionary<string, OneShape>();

        /// <summary>
        /// 插入一个图形
        /// </summary>
        /// <param name="s"></param>
        public void InsertOneShape(OneShape s)
        {
            //插入前检查是否已经存在.
            if (ShapeDictionary.ContainsKey(s.Description))
            {
                // A later shape with the same Description replaces the earlier one, so each
                // Description maps to one shape.
                ShapeDictionary[s.Description] = s;
            }
            else
            {
                ShapeDictionary.Add(s.Description, s);
            }
        }
    }


}
