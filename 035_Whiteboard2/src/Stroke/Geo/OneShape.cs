/*
 * Holds one named shape template built from drawable cells read from XML, plus its localized
 * descriptions, thickness factor and flags for which attributes to show. Load reads the template's
 * own attributes, turns each recognised child element into a ShapeCellBase subclass, gives it a
 * back-reference to this shape and lets it parse itself, then resolves TargetPoints. The target
 * points are resolved last because the "auto" mode collects them from cells that are already
 * loaded. LoadShape reads a smaller form that keeps only the TKey text and the cells. Save writes
 * a Template element and has each cell append its own child.
 */
using System.Collections.Generic;
using System.Xml;
using System.Windows;
using System.Linq;
using Whiteboard2.WbCore;
using Whiteboard2.Core;

namespace Whiteboard2.Stroke.Geo
{
    public class OneShape
    {
        /// <summary>
        /// Backing fields for the four IsShowAttr* flags; Load writes into them through TryParse
        /// out arguments, bypassing the property setters.
        /// </summary>
        private bool _isShowAttrColor;
        private bool _isShowAttrThickness;
        private bool _isShowAttrLineType;
        private bool _isShowAttrFillColor;
        /// <summary>
        /// Filled in document order by Load or LoadShape and never cleared by them, so loading
        /// twice into one instance appends a second set of cells.
        /// </summary>
        public List<ShapeCellBase> ShapeCellList { get; private set; }
        public string ShapeName { get; set; }

        public string DescriptionCh
        {
            get;

            set;
        }

        public string DescriptionEn
        {
            get;
            set;
        }

        /// <summary>
        /// Read-only view that picks a language at each read: DescriptionEn when StaticFields
        /// reports "en", and DescriptionCh for every other value, including an unknown or empty
        /// one.
        /// </summary>
        public string Description
        {
            get
            {
                string languageType = StaticFields.GetCurLanguageType();

                if (languageType == "en")
                {
                    return DescriptionEn;
                }
                else
                {
                    return DescriptionCh;
                }
            }
        }

        /// <summary>
        /// Starts at 1 so a shape built without Load has a neutral factor; Load resets it to 1 when
        /// the attribute is missing or unparsable.
        /// </summary>
        private double _thicknessRate = 1;
        public double ThicknessRate
        {
            get
            {
                return _thicknessRate;
            }
            set
            {
                _thicknessRate = value;
            }
        }
        public bool IsShowAttrColor
        {
            get
            {
                return _isShowAttrColor;
            }
            set
            {
                _isShowAttrColor = value;
            }
        }
        public bool IsShowAttrThickness
        {
            get
            {
                return _isShowAttrThickness;
            }
            set
            {
                _isShowAttrThickness = value;
            }
        }
        public bool IsShowAttrLineType
        {
            get
            {
                return _isShowAttrLineType;
            }
            set
            {
                _isShowAttrLineType = value;
            }
        }
        public bool IsShowAttrFillColor
        {
            get
            {
                return _isShowAttrFillColor;
            }
            set
            {
                _isShowAttrFillColor = value;
            }
        }
        /// <summary>
        /// Starts empty; LoadTargetPoints clears it for the "none" and explicit modes but only
        /// appends for the "auto" mode.
        /// </summary>
        public List<Point> TargetPoints { get; set; }

        public OneShape()
        {
            this.ShapeCellList = new List<ShapeCellBase>();
            this.TargetPoints = new List<Point>();
        }


        /// <summary>
        /// Lighter loader: the TKey attribute fills both descriptions with the same text, and
        /// ShapeName, the flags, ThicknessRate and TargetPoints are left as they were.
        /// </summary>
        public void LoadShape(XmlElement xe)
        {
            this.DescriptionCh = xe.GetAttribute("TKey");
            this.DescriptionEn = this.DescriptionCh;
            foreach (var node in xe.ChildNodes)
            {
                var element = node as XmlElement;
                if (element != null)
                {
                    ShapeCellBase shapeCell = null;
                    // Element names are matched case-sensitively; an unrecognised child leaves
                    // shapeCell null and is skipped without error.
                    switch (element.Name)
                    {
                        case "ShapeCellMultiLine":
                            shapeCell = new ShapeCellMultiLine();
                            break;
                        case "ShapeCellLine":
                            shapeCell = new ShapeCellLine();
                            break;
                        case "ShapeCellEllipse":
                            shapeCell = new ShapeCellEllipse();
                            break;
                        case "ShapeCellPolygon":
                            shapeCell = new ShapeCellPolygon();
                            break;
                        case "ShapeCellPolyLine":
                            shapeCell = new ShapeCellPolyLine();
                            break;
                        case "ShapeCellArc":
                            shapeCell = new ShapeCellArc();
                            break;
                        case "ShapeCellQuadraticBezier":
                            shapeCell = new ShapeCellQuadraticBezier();
                            break;
                    }

                    if (shapeCell != null)
                    {
                        // The back-reference is set before Load so the cell can already reach its
                        // owner while parsing.
                        shapeCell.OneShape = this;
                        shapeCell.Load(element);

                        this.ShapeCellList.Add(shapeCell);
                    }
                }
            }
        }


        public void Load(XmlElement xe)
        {
            string tmpShapeName = xe.GetAttribute("ShapeName");
            // The stored name carries a fixed prefix, e.g. ShapeName="Star" becomes
            // "FunTypeShape.Star", and Save writes this prefixed form as TKey.
            this.ShapeName = "FunTypeShape." + tmpShapeName;
            this.DescriptionCh = xe.GetAttribute("DescriptionCH");
            this.DescriptionEn = xe.GetAttribute("DescriptionEN");
            // Parsed with the invariant culture, so "1.5" gives 1.5 on any locale. A failed
            // TryParse leaves 0 in the field, so the property is set back to 1 afterwards.
            if (!double.TryParse(xe.GetAttribute("ThicknessRate"), System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out _thicknessRate))
            {
                this.ThicknessRate = 1;
            }
            // bool.TryParse accepts "true"/"false" in any case; a missing or other value leaves
            // false, which the branch sets again explicitly.
            if (!bool.TryParse(xe.GetAttribute("IsShowAttrColor"), out _isShowAttrColor))
            {
                this.IsShowAttrColor = false;
            }
            if (!bool.TryParse(xe.GetAttribute("IsShowAttrFillColor"), out _isShowAttrFillColor))
            {
                this.IsShowAttrFillColor = false;
            }
            if (!bool.TryParse(xe.GetAttribute("IsShowAttrThickness"), out _isShowAttrThickness))
            {
                this.IsShowAttrThickness = false;
            }
            if (!bool.TryParse(xe.GetAttribute("IsShowAttrLineType"), out _isShowAttrLineType))
            {
                this.IsShowAttrLineType = false;
            }
            foreach (var node in xe.ChildNodes)
            {
                var element = node as XmlElement;
                if (element != null)
                {
                    ShapeCellBase shapeCell = null;
                    switch (element.Name)
                    {
                        case "ShapeCellMultiLine":
                            shapeCell = new ShapeCellMultiLine();
                            break;
                        case "ShapeCellLine":
                            shapeCell = new ShapeCellLine();
                            break;
                        case "ShapeCellEllipse":
                            shapeCell = new ShapeCellEllipse();
                            break;
                        case "ShapeCellPolygon":
                            shapeCell = new ShapeCellPolygon();
                            break;
                        case "ShapeCellPolyLine":
                            shapeCell = new ShapeCellPolyLine();
                            break;
                        case "ShapeCellArc":
                            shapeCell = new ShapeCellArc();
                            break;
                        case "ShapeCellQuadraticBezier":
                            shapeCell = new ShapeCellQuadraticBezier();
                            break;
                    }

                    if (shapeCell != null)
                    {
                        shapeCell.OneShape = this;
                        shapeCell.Load(element);

                        this.ShapeCellList.Add(shapeCell);
                    }
                }
            }
            // Must run after the cell loop, because the auto mode reads the target points from
            // ShapeCellList.
            LoadTargetPoints(xe);
        }

        private void LoadTargetPoints(XmlElement xe)
        {
            // Lower-cased and trimmed up front, so the mode words match in any case and the
            // explicit list is parsed from the lower-cased text.
            string targetPointsString = xe.GetAttribute("TargetPoints").ToLower().Trim();

            if (string.Equals(targetPointsString, "none", System.StringComparison.OrdinalIgnoreCase))
            {
                // Explicitly no target points
                TargetPoints.Clear();
            }
            else if (string.IsNullOrWhiteSpace(targetPointsString) || string.Equals(targetPointsString, "auto", System.StringComparison.OrdinalIgnoreCase))
            {
                // Auto-generate from child shape cells
                var generatedPoints = ShapeCellList
                    .Where(s => s.GetTargetPoints() != null)
                    .SelectMany(s => s.GetTargetPoints())
                    .ToList();

                if (generatedPoints.Count > 0)
                {
                    foreach (var pt in generatedPoints)
                    {
                        TargetPoints.Add(pt);
                    }
                }
            }
            else
            {
                // Explicit points string
                TargetPoints.Clear();
                // Entries are separated by single spaces and each must be "x,y", e.g. "0,0 1,0.5"
                // gives two points. A malformed entry makes Point.Parse throw, and nothing here
                // catches it, so the exception leaves Load.
                string[] pointStrings = targetPointsString.Split(' ');
                foreach (string pStr in pointStrings)
                {
                    TargetPoints.Add(Point.Parse(pStr));
                }
            }
        }

        /// <summary>
        /// Only the prefixed ShapeName and the cells are written; descriptions, flags,
        /// ThicknessRate and TargetPoints are not stored in the Template element.
        /// </summary>
        public void Save(XmlElement xe)
        {
            XmlDocument doc = xe.OwnerDocument;
            // The new element must be created by the parent's document before it can be appended
            // to it; with no owner document this throws instead.
            if (doc == null) throw new System.ApplicationException("无法获取 OwnerDocument");
            XmlElement xeShape = doc.CreateElement("Template");
            xeShape.SetAttribute("TKey", this.ShapeName);

            foreach (var shapeCell in this.ShapeCellList)
            {
                shapeCell.Save(xeShape);
            }
            xe.AppendChild(xeShape);
        }

    }
}
