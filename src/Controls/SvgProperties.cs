/*
 * Holds the parsed attributes of one SVG element and turns them into GDI+ values such as colours,
 * fonts, line caps and matrices. The XElement constructor sends every attribute through
 * SetProperty, except one name whose value ParseStyleString splits into declarations first.
 * SetProperty records the raw pair in Attributes, then dispatches on name length and a key
 * character to fill a typed field, with ParseNumber storing unit suffixes in UnitStrings.
 * ApplyAttributes replays those raw pairs, and ApplyClassStyles and CopyAttributesFrom build on
 * it. MergeWith returns a copy that inherits unset paint, stroke, font, clip-path and transform
 * values from a parent element's properties.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using App.Controls;
using App.Text;

using Drawing = System.Drawing;

namespace Controls
{
    /// <summary>
    /// Mutable per-element state. Callers share one instance by reference unless they use Clone or
    /// MergeWith, and both of those return a new object.
    /// </summary>
    internal class SvgProperties
    {
         /// <summary>
         /// Null means the element has no transform. MergeWith and PrependTransform compose into
         /// this matrix, and CopyTo clones it because a Matrix is a mutable, disposable object.
         /// </summary>
         public Matrix Transform;
         /// <summary>
         /// Built from the trimmed value of the single 19-character name SetProperty recognises.
         /// CopyTo does not copy it, so Clone and MergeWith drop it.
         /// </summary>
         public SpacePairParser AspectRatio;
         /// <summary>
         /// Parsed from the trimmed value of the seven-character name that starts with 'v'. Like
         /// AspectRatio, CopyTo does not carry it.
         /// </summary>
         public ViewBox ViewBox;
         /// <summary>
         /// Set the same way as Transform, and its Attributes entry is also rewritten in matrix
         /// form. MergeWith never inherits it and CopyTo does not copy it.
         /// </summary>
         public Matrix GradientTransform;
         /// <summary>
         /// Two different names fill this field: a four-character one starting with 'h' and a
         /// ten-character one starting with 'x'. Whichever of them is parsed last wins.
         /// </summary>
         public string Href;
         public float Offset;
         public string StopColor;
         /// <summary>
         /// -1 means "not given". ResolveColor only applies an opacity of zero or more, and
         /// MergeWith only inherits into a negative value. FillOpacity, StrokeOpacity and Opacity
         /// follow the same rule.
         /// </summary>
         public float StopOpacity = -1F;
         /// <summary>
         /// Flat list of numbers in source order, split on commas and spaces. For example, "10,20
         /// 30,40" becomes [10, 20, 30, 40]. CopyTo shares this array and the other array fields
         /// rather than copying them.
         /// </summary>
         public float[] Points;
         public string FillRule;
         public float FillOpacity = -1F;
         public string StrokeLinecap;
         public string StrokeLinejoin;
         /// <summary>
         /// For MergeWith, 0 counts as unset, so an explicit 0 is also replaced by the parent's
         /// positive value.
         /// </summary>
         public float StrokeMiterlimit;
         public float[] StrokeDasharray;
         /// <summary>
         /// Parsed as a list, the same way as StrokeDasharray, so it bypasses ParseNumber and
         /// records no unit in UnitStrings.
         /// </summary>
         public float[] StrokeDashoffset;
         public float StrokeOpacity = -1F;
         /// <summary>
         /// Element-wide opacity. When it is set, ResolveColor uses it to replace the alpha that
         /// came from the fill, stroke or stop opacity, rather than multiplying with it.
         /// </summary>
         public float Opacity = -1F;
         /// <summary>
         /// Rounded from ParseNumber's float by Convert.ToInt32, which rounds halves to even: 12.5
         /// gives 12 and 13.5 gives 14. A value of 0 means unset, and CreateFont then uses 16.
         /// </summary>
         public int FontSize;
         public string FontFamily;
         public string FontWeight;
         public float[] Rotate;
         public string TextDecoration;
         public string GradientUnits;
         public string SpreadMethod;
         /// <summary>
         /// Trimmed raw path text taken from the single-letter 'd' name. It is not parsed here and
         /// CopyTo does not copy it.
         /// </summary>
         public string PathData;
         /// <summary>
         /// Maps an attribute name to the text ParseNumber left beside the number, or to the whole
         /// trimmed value when no number remained. Only names parsed through ParseNumber get an
         /// entry, and IsUnset and IsNoneValue read it.
         /// </summary>
         public Dictionary<string, string> UnitStrings = new Dictionary<string, string>();
         /// <summary>
         /// Holds only the text the StringTable pattern matched in the raw value. When nothing
         /// matches, this is an empty string, so HasClipPath reports false.
         /// </summary>
         public string ClipPath;
         /// <summary>
         /// Raw name-to-value pairs in the order they were seen, with later values for the same
         /// name overwriting earlier ones. Transform values are stored in matrix form.
         /// ApplyAttributes replays this map to rebuild the typed fields.
         /// </summary>
         public Dictionary<string, string> Attributes = new Dictionary<string, string>();
         /// <summary>
         /// Attribute names as literal constants. SetProperty matches names against StringTable
         /// values, so editing a constant here does not change what SetProperty parses.
         /// </summary>
         public const string IdAttr = "id";
    public const string NameAttr = "name";
    public const string WidthAttr = "width";
    public const string HeightAttr = "height";
    public const string RAttr = "r";
    public const string CxAttr = "cx";
    public const string CyAttr = "cy";
    public const string RxAttr = "rx";
    public const string RyAttr = "ry";
    public const string XAttr = "x";
    public const string YAttr = "y";
    public const string X1Attr = "x1";
    public const string Y1Attr = "y1";
    public const string X2Attr = "x2";
    public const string Y2Attr = "y2";
    public const string DxAttr = "dx";
    public const string DyAttr = "dy";
    public const string FxAttr = "fx";
    public const string FyAttr = "fy";
    public const string FillAttr = "fill";
    public const string StrokeAttr = "stroke";
    public const string StrokeWidthAttr = "stroke-width";
    public const string TransformAttr = "transform";
    public const string PreserveAspectRatioAttr = "preserveAspectRatio";
    public const string ViewBoxAttr = "viewBox";
    public const string HrefAttr = "href";
    public const string XlinkHrefAttr = "xlink:href";
    public const string OffsetAttr = "offset";
    public const string StopColorAttr = "stop-color";
    public const string StopOpacityAttr = "stop-opacity";
    public const string PointsAttr = "points";
    public const string FillRuleAttr = "fill-rule";
    public const string FillOpacityAttr = "fill-opacity";
    public const string StrokeLinecapAttr = "stroke-linecap";
    public const string StrokeLinejoinAttr = "stroke-linejoin";
    public const string StrokeMiterlimitAttr = "stroke-miterlimit";
    public const string StrokeDasharrayAttr = "stroke‑dasharray";
    public const string StrokeDashoffsetAttr = "stroke-dashoffset";
    public const string StrokeOpacityAttr = "stroke-opacity";
    public const string FontSizeAttr = "font-size";
    public const string FontFamilyAttr = "font-family";
    public const string FontWeightAttr = "font-weight";
    public const string RotateAttr = "rotate";
    public const string TextDecorationAttr = "text‑decoration";
    public const string SpreadMethodAttr = "spreadMethod";
    public const string GradientUnitsAttr = "gradientUnits";
    public const string PathDataAttr = "d";
    public const string GradientTransformAttr = "gradientTransform";
    public const string ClassAttr = "class";
    public const string DisplayAttr = "display";
    public const string ClipPathAttr = "clip-path";
    public const string OpacityAttr = "opacity";
    /// <summary>
    /// Set whenever SetProperty matches the id name, including during ApplyAttributes.
    /// ApplyClassStyles saves and restores it around its replays. CopyTo does not copy it.
    /// </summary>
    public string Id;
    /// <summary>
    /// Space-separated class list, read by GetClassNames and ApplyClassStyles. CopyTo does not copy
    /// it.
    /// </summary>
    public string Class;
    public string Display;
    public string Name;
    /// <summary>
    /// The geometry floats below all come from ParseNumber. Each one stays 0 both when its
    /// attribute is absent and when its value held no number.
    /// </summary>
    public float Width;
    public float Height;
    public float Radius;
    public float CenterX;
    public float CenterY;
    public float RadiusX;
    public float RadiusY;
    public float X;
    public float Y;
    public float DeltaX;
    public float DeltaY;
    public float X1;
    public float Y1;
    public float X2;
    public float Y2;
    public float FocusX;
    public float FocusY;
    /// <summary>
    /// Raw trimmed paint text. ResolveColor turns it into a Color, and HasFill checks it against
    /// the StringTable sentinel.
    /// </summary>
    public string Fill;
    public string Stroke;
    /// <summary>
    /// 0 counts as unset for MergeWith inheritance, just like StrokeMiterlimit.
    /// </summary>
    public float StrokeWidth;
        /// <summary>
        /// Leaves every opacity at -1 and both dictionaries empty. Clone uses this constructor
        /// before CopyTo fills the new object.
        /// </summary>
        public SvgProperties()
        {
        }

        /// <summary>
        /// Processes the attributes in document order, so a later attribute overwrites a field an
        /// earlier one set, including fields set from inside the style declarations.
        /// </summary>
        public SvgProperties(XElement _el)
        {
            foreach (XAttribute _xa in _el.Attributes())
            {
                // A namespaced attribute is renamed to "prefix:local" using the prefix in scope,
                // so that it reaches SetProperty under its qualified, prefixed name. When no
                // prefix is found, only the local name is used.
                string _xaPrefix = _xa.Name.Namespace == XNamespace.None ? null : _el.GetPrefixOfNamespace(_xa.Name.Namespace);
                string _xaName = string.IsNullOrEmpty(_xaPrefix) ? _xa.Name.LocalName : _xaPrefix + ":" + _xa.Name.LocalName;
                string _xaValue = _xa.Value;
                // Only this one StringTable name is treated as a declaration list. Its value is
                // expanded into separate SetProperty calls instead of being stored as a single
                // pair.
                if (_xaName.Equals(StringTable.GetString129()))
                {
                    ParseStyleString(_xaValue);
                }
                else
                {
                    // Passing false keeps the id pair in Attributes, so later replays through
                    // ApplyAttributes can see it and set Id.
                    SetProperty(_xaName, _xaValue, false);
                }
            }
        }

        /// <summary>
        /// 设置样式的属性。
        /// </summary>
        /// <param name="_value">属性字符串。。</param>
        public void ParseStyleString(string _value)
        {
            // For example, "fill:red; stroke : blue" yields two declarations. Empty pieces between
            // consecutive semicolons are dropped.
            string[] _kvs = _value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string _kvs0 in _kvs)
            {
                string[] _kv = _kvs0.Split(new char[] { ':' });
                // A declaration with no colon, or with more than one colon, is silently ignored,
                // so values that contain a colon are lost.
                if (_kv.Length == 2)
                {
                    // Uses the default _skipId of true, so an id given inside the declarations
                    // sets Id but is not recorded in Attributes.
                    SetProperty(_kv[0].Trim(), _kv[1].Trim());
                }
            }
        }

        /// <summary>
        /// 设置样式的属性。
        /// </summary>
        /// <param name="_name">属性名称。</param>
        /// <param name="_value">节点的值。</param>
        public void SetProperty(string _name, string _value, bool _skipId = true)
        {
            // The pair is recorded before any parsing. Names that match no case below are
            // therefore still kept in Attributes and survive ApplyAttributes replays.
            if (!_skipId || _name != StringTable.GetString130())
            {
                Attributes[_name] = _value;
            }
            if (_name == null)
            {
                return;
            }

            // 根据属性字符串的长度确定提升效率
            switch (_name.Length)
            {
                // Each length group picks a candidate by one character, then confirms the full
                // name with an equality check. A name that fails the check just returns without
                // setting any field.
                case 2:
                    switch (_name[0])
                    {
                        case 'i': // id
                            if (_name == StringTable.GetString130())
                            {
                                Id = _value;
                            }

                            return;
                        case 'r': // rx,ry
                            if (_name == StringTable.GetString133())
                            {
                                RadiusX = ParseNumber(_name, _value);
                            }
                            else if (_name == StringTable.GetString134())
                            {
                                RadiusY = ParseNumber(_name, _value);
                            }
                            return;
                        case 'c': // cx,cy
                            if (_name == StringTable.GetString131())
                            {
                                CenterX = ParseNumber(_name, _value);
                            }
                            else if (_name == StringTable.GetString132())
                            {
                                CenterY = ParseNumber(_name, _value);
                            }
                            return;
                        case 'x': // x1,x2
                            if (_name == StringTable.GetString135())
                            {
                                X1 = ParseNumber(_name, _value);
                            }
                            else if (_name == StringTable.GetString136())
                            {
                                X2 = ParseNumber(_name, _value);
                            }
                            return;
                        case 'y': // y1,y2
                            if (_name == StringTable.GetString137())
                            {
                                Y1 = ParseNumber(_name, _value);
                            }
                            else if (_name == StringTable.GetString138())
                            {
                                Y2 = ParseNumber(_name, _value);
                            }
                            return;
                        case 'd': // dx,dy
                            if (_name == StringTable.GetString139())
                            {
                                DeltaX = ParseNumber(_name, _value);
                            }
                            else if (_name == StringTable.GetString140())
                            {
                                DeltaY = ParseNumber(_name, _value);
                            }
                            return;
                        case 'f': // fx,fy
                            if (_name == StringTable.GetString141())
                            {
                                FocusX = ParseNumber(_name, _value);
                            }
                            else if (_name == StringTable.GetString142())
                            {
                                FocusY = ParseNumber(_name, _value);
                            }
                            return;
                    }
                    break;
                case 4:
                    switch (_name[0])
                    {
                        case 'f': // fill
                            if (_name == StringTable.GetString117())
                            {
                                Fill = _value.Trim();
                            }
                            return;
                        case 'h': // href
                            if (_name == StringTable.GetString149())
                            {
                                Href = _value.Trim();
                            }
                            return;
                        case 'n': // name
                            if (_name == StringTable.GetString148())
                            {
                                Name = _value;
                            }
                            return;
                    }
                    break;
                // Single-character names need no equality check, because the first character is
                // the whole name.
                case 1:
                    switch (_name[0])
                    {
                        case 'r': // r
                            Radius = ParseNumber(_name, _value);
                            return;
                        case 'd': // d
                            PathData = _value.Trim();
                            return;
                        case 'x': // x
                            X = ParseNumber(_name, _value);
                            return;
                        case 'y': // y
                            Y = ParseNumber(_name, _value);
                            return;
                    }
                    break;
                case 5:
                    switch (_name[0])
                    {
                        case 'w':// width
                            if (_name == StringTable.GetString144())
                            {
                                Width = ParseNumber(_name, _value);
                            }
                            return;
                        case 'c':
                            if (_name == StringTable.GetString143())
                            {
                                Class = _value;
                            }
                            return;
                    }
                    break;
                case 6:
                    switch (_name[0])
                    {
                        case 'h':// height
                            if (_name == StringTable.GetString150())
                            {
                                Height = ParseNumber(_name, _value);
                            }
                            return;
                        case 's':
                            if (_name == StringTable.GetString118())
                            {
                                Stroke = _value.Trim();
                            }
                            return;
                        case 'r':
                            if (_name == StringTable.GetString153())
                            {
                                // Convert.ToSingle with the invariant culture throws
                                // FormatException on any token that is not a number. Tabs and
                                // newlines are not separators, so "1\t2" is a single bad token.
                                Rotate = _value.Trim().Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(_s => Convert.ToSingle(_s, CultureInfo.InvariantCulture)).ToArray();
                            }
                            return;
                        case 'o':
                            if (_name == StringTable.GetString151())
                            {
                                Offset = ParseNumber(_name, _value);
                            }
                            return;
                        case 'p':
                            if (_name == StringTable.GetString152())
                            {
                                Points = _value.Trim().Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(_s => Convert.ToSingle(_s, CultureInfo.InvariantCulture)).ToArray();
                            }
                            return;
                    }
                    break;
                case 7:
                    switch (_name[0])
                    {
                        case 'd':
                            if (_name == StringTable.GetString145())
                            {
                                Display = _value;
                            }
                            return;
                        case 'o':
                            if (_name == StringTable.GetString146())
                            {
                                Opacity = ParseNumber(_name, _value);
                            }
                            return;
                        case 'v':
                            if (_name == StringTable.GetString147())
                            {
                                ViewBox = new ViewBox(_value.Trim());
                            }
                            return;
                    }
                    break;
                // Names of length 11 differ at index 5, not at their first character, so the
                // dispatch looks there.
                case 11:
                    switch (_name[5])
                    {
                        case 'f':
                            if (_name == StringTable.GetString172())
                            {
                                FontFamily = _value.Trim();
                            }
                            return;
                        case 'w':
                            if (_name == StringTable.GetString173())
                            {
                                FontWeight = _value.Trim();
                            }
                            return;
                    }
                    break;
                // Names of length 9 are told apart by their second character, index 1.
                case 9:
                    switch (_name[1])
                    {
                        case 'i':
                            if (_name == StringTable.GetString160())
                            {
                                FillRule = _value.Trim();
                            }
                            return;
                        case 'l':
                            if (_name == StringTable.GetString162())
                            {
                                // Keeps only the matched substring of the raw value, and the value
                                // is not trimmed first.
                                ClipPath = Regex.Match(_value, StringTable.GetString176()).Value;
                            }
                            return;
                        case 'o':
                            if (_name == StringTable.GetString161())
                            {
                                // The font-size unit still lands in UnitStrings under this name,
                                // and CreateFont later reads it to choose between points and
                                // pixels.
                                FontSize = Convert.ToInt32(ParseNumber(_name, _value));
                            }
                            return;
                        case 'r':
                            if (_name == StringTable.GetString163())
                            {
                                // SvgTransform folds the whole transform list into one matrix,
                                // which replaces any earlier Transform without composing with it.
                                SvgTransform _transform = new SvgTransform(_value.Trim());
                                Transform = _transform.CombinedMatrix;
                                // Overwrites the Attributes entry that was stored above with the
                                // six matrix elements in invariant format. A replay through
                                // ApplyAttributes then re-parses the already combined matrix, not
                                // the original list.
                                Attributes[_name] = StringTable.GetString177() + string.Join(StringTable.GetString40(), Transform.Elements.Select(_e => _e.ToString(CultureInfo.InvariantCulture))) + StringTable.GetString81();
                            }
                            return;
                    }
                    break;
                // Names of length 14 are distinguished at index 7. Names of length 12 use index 3
                // and names of length 17 use index 7.
                case 14:
                    switch (_name[7])
                    {
                        case 'l':
                            if (_name == StringTable.GetString164())
                            {
                                StrokeLinecap = _value.Trim();
                            }
                            return;
                        case 'o':
                            if (_name == StringTable.GetString165())
                            {
                                StrokeOpacity = ParseNumber(_name, _value);
                            }
                            return;
                    }
                    break;
                case 12:
                    switch (_name[3])
                    {
                        case 'l':
                            if (_name == StringTable.GetString156())
                            {
                                FillOpacity = ParseNumber(_name, _value);
                            }
                            return;
                        case 'p':
                            if (_name == StringTable.GetString155())
                            {
                                StopOpacity = ParseNumber(_name, _value);
                            }
                            return;
                        case 'o':
                            if (_name == StringTable.GetString154())
                            {
                                StrokeWidth = ParseNumber(_name, _value);
                            }
                            return;
                        case 'e':
                            if (_name == StringTable.GetString157())
                            {
                                SpreadMethod = _value.Trim();
                            }
                            return;
                    }
                    break;
                case 13:
                    if (_name == StringTable.GetString174())
                    {
                        GradientUnits = _value.Trim();
                    }
                    return;
                case 10:
                    switch (_name[0])
                    {
                        case 's':
                            if (_name == StringTable.GetString159())
                            {
                                StopColor = _value.Trim();
                            }
                            return;
                        case 'x':
                            if (_name == StringTable.GetString158())
                            {
                                Href = _value.Trim();
                            }
                            return;
                    }
                    break;
                case 16:
                    if (_name == StringTable.GetString171())
                    {
                        StrokeDasharray = _value.Trim().Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(_s => Convert.ToSingle(_s, CultureInfo.InvariantCulture)).ToArray();
                    }
                    return;
                case 15:
                    switch (_name[0])
                    {
                        case 's':
                            if (_name == StringTable.GetString166())
                            {
                                StrokeLinejoin = _value.Trim();
                            }
                            return;
                        case 't':
                            if (_name == StringTable.GetString167())
                            {
                                TextDecoration = _value.Trim();
                            }
                            return;
                    }
                    break;
                case 17:
                    switch (_name[7])
                    {
                        case 'm':
                            if (_name == StringTable.GetString168())
                            {
                                StrokeMiterlimit = ParseNumber(_name, _value);
                            }
                            return;
                        case 'd':
                            if (_name == StringTable.GetString169())
                            {
                                StrokeDashoffset = _value.Trim().Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(_s => Convert.ToSingle(_s, CultureInfo.InvariantCulture)).ToArray();
                            }
                            return;
                        case 't':
                            if (_name == StringTable.GetString170())
                            {
                                // Handled like the element transform: the list is combined into
                                // one matrix, and its Attributes entry is rewritten in matrix
                                // form.
                                GradientTransform = new SvgTransform(_value.Trim()).CombinedMatrix;
                                Attributes[_name] = StringTable.GetString177() + string.Join(StringTable.GetString40(), GradientTransform.Elements.Select(_e => _e.ToString(CultureInfo.InvariantCulture))) + StringTable.GetString81();
                            }
                            return;
                    }
                    break;
                case 19:
                    if (_name == StringTable.GetString175())
                    {
                        AspectRatio = new SpacePairParser(_value.Trim());
                    }
                    return;
            }
        }

        /// <summary>
        /// Removes every match of the StringTable pattern from the value, and treats whatever text
        /// remains as the number. The name is used only as the key in UnitStrings.
        /// </summary>
        private float ParseNumber(string _name, string _value)
        {
            // 提取数值
            string _num = Regex.Replace(_value, StringTable.GetString178(), StringTable.GetString0(), RegexOptions.IgnoreCase);
            // When nothing numeric remains, the whole trimmed value becomes the unit string and
            // the result is 0. IsUnset and IsNoneValue then inspect that text.
            if (_num.Length == 0)
            {
                UnitStrings[_name] = _value.Trim();
                return 0F;
            }
            // string.Replace removes every occurrence of the number text from the original value.
            // The trimmed remainder is recorded as the unit, possibly an empty string.
            string _unit = _value.Replace(_num, StringTable.GetString0()).Trim();
            UnitStrings[_name] = _unit;
            // Throws FormatException when the remaining text is not a valid invariant-culture
            // float.
            return Convert.ToSingle(_num, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 拷贝属性。
        /// </summary>
        /// <param name="_copyed">属性被拷贝的对象。</param>
        public void CopyTo(SvgProperties _copyed)
        {
            // Copies the geometry, paint, stroke, font and gradient-stop fields. Id, Name, Class,
            // Display, PathData, ViewBox, AspectRatio and GradientTransform are left as the target
            // had them.
            _copyed.Width = Width;
            _copyed.Height = Height;
            _copyed.Radius = Radius;
            _copyed.CenterX = CenterX;
            _copyed.CenterY = CenterY;
            _copyed.RadiusX = RadiusX;
            _copyed.RadiusY = RadiusY;
            _copyed.X = X;
            _copyed.Y = Y;
            _copyed.DeltaX = DeltaX;
            _copyed.DeltaY = DeltaY;
            _copyed.X1 = X1;
            _copyed.Y1 = Y1;
            _copyed.X2 = X2;
            _copyed.Y2 = Y2;
            _copyed.FocusX = FocusX;
            _copyed.FocusY = FocusY;
            _copyed.Fill = Fill;
            _copyed.Stroke = Stroke;
            _copyed.StrokeWidth = StrokeWidth;
            // When this object has no transform, the target keeps whatever transform it already
            // had rather than being cleared.
            if (Transform != null)
            {
                _copyed.Transform = Transform.Clone();
            }
            _copyed.Href = Href;
            _copyed.Offset = Offset;
            _copyed.StopColor = StopColor;
            _copyed.StopOpacity = StopOpacity;
            // Array fields are assigned by reference, so the source and the copy share one array.
            _copyed.Points = Points;
            _copyed.FillRule = FillRule;
            _copyed.FillOpacity = FillOpacity;
            _copyed.StrokeLinecap = StrokeLinecap;
            _copyed.StrokeLinejoin = StrokeLinejoin;
            _copyed.StrokeMiterlimit = StrokeMiterlimit;
            _copyed.StrokeDasharray = StrokeDasharray;
            _copyed.StrokeDashoffset = StrokeDashoffset;
            _copyed.StrokeOpacity = StrokeOpacity;
            _copyed.Opacity = Opacity;
            _copyed.FontSize = FontSize;
            _copyed.FontFamily = FontFamily;
            _copyed.FontWeight = FontWeight;
            _copyed.Rotate = Rotate;
            _copyed.TextDecoration = TextDecoration;
            _copyed.GradientUnits = GradientUnits;
            _copyed.SpreadMethod = SpreadMethod;
            // Both dictionaries are copied into new instances, so later SetProperty calls on
            // either object do not affect the other.
            _copyed.UnitStrings = new Dictionary<string, string>(UnitStrings);
            _copyed.ClipPath = ClipPath;
            _copyed.Attributes = new Dictionary<string, string>(Attributes);
        }

        public bool HasId()
        {
            return !string.IsNullOrEmpty(Id);
        }

        public bool HasName()
        {
            return !string.IsNullOrEmpty(Name);
        }

        /// <summary>
        /// Lowercases Fill before comparing it with the sentinel, unlike IsValidValue, which
        /// compares case-sensitively.
        /// </summary>
        public bool HasFill()
        {
            return !string.IsNullOrEmpty(Fill) && !Fill.ToLower().Equals(StringTable.GetString128());
        }

        /// <summary>
        /// Runs each pair through SetProperty with _skipId true. An id pair therefore still
        /// overwrites the Id field but is not re-recorded in Attributes.
        /// </summary>
        public void ApplyAttributes(Dictionary<string, string> _needLoadAttrDic)
        {
            foreach (string _key in _needLoadAttrDic.Keys)
            {
                string _value = _needLoadAttrDic[_key];
                SetProperty(_key, _value);
            }
        }

        /// <summary>
        /// The result has the same gaps as CopyTo: Id, Class, PathData and the other fields CopyTo
        /// skips are left at their defaults.
        /// </summary>
        public SvgProperties Clone()
        {
            // 克隆
            SvgProperties _cloneAttr = new SvgProperties();
            CopyTo(_cloneAttr);
            return _cloneAttr;
        }

        /// <summary>
        /// Returns a new object and leaves both inputs unchanged. Each listed field is taken from
        /// the parent only when this object's value counts as unset and the parent's value counts
        /// as set.
        /// </summary>
        public SvgProperties MergeWith(SvgProperties _attrFather)
        {
            // 克隆自己
            SvgProperties _thisAttr = Clone();

            if (string.IsNullOrEmpty(Fill) && !string.IsNullOrEmpty(_attrFather.Fill))
            {
                _thisAttr.Fill = _attrFather.Fill;
            }
            if (string.IsNullOrEmpty(Stroke) && !string.IsNullOrEmpty(_attrFather.Stroke))
            {
                _thisAttr.Stroke = _attrFather.Stroke;
            }
            // An explicit stroke width of 0 cannot be told apart from a missing one, so a parent
            // width of 2 replaces it.
            if (StrokeWidth == 0 && _attrFather.StrokeWidth > 0)
            {
                _thisAttr.StrokeWidth = _attrFather.StrokeWidth;
            }
            if (string.IsNullOrEmpty(FillRule) && !string.IsNullOrEmpty(_attrFather.FillRule))
            {
                _thisAttr.FillRule = _attrFather.FillRule;
            }
            // Opacities use the -1 rule: a child value of -1 with a parent value of 0.4 gives 0.4,
            // while a child value of 0 stays 0.
            if (FillOpacity < 0 && _attrFather.FillOpacity >= 0)
            {
                _thisAttr.FillOpacity = _attrFather.FillOpacity;
            }
            if (Opacity < 0 && _attrFather.Opacity >= 0)
            {
                _thisAttr.Opacity = _attrFather.Opacity;
            }
            if (string.IsNullOrEmpty(StrokeLinecap) && !string.IsNullOrEmpty(_attrFather.StrokeLinecap))
            {
                _thisAttr.StrokeLinecap = _attrFather.StrokeLinecap;
            }
            if (string.IsNullOrEmpty(StrokeLinejoin) && !string.IsNullOrEmpty(_attrFather.StrokeLinejoin))
            {
                _thisAttr.StrokeLinejoin = _attrFather.StrokeLinejoin;
            }
            if (StrokeMiterlimit == 0 && _attrFather.StrokeMiterlimit > 0)
            {
                _thisAttr.StrokeMiterlimit = _attrFather.StrokeMiterlimit;
            }
            if (StrokeOpacity < 0 && _attrFather.StrokeOpacity >= 0)
            {
                _thisAttr.StrokeOpacity = _attrFather.StrokeOpacity;
            }
            if (StrokeDasharray == null && _attrFather.StrokeDasharray != null)
            {
                _thisAttr.StrokeDasharray = _attrFather.StrokeDasharray;
            }
            if (StrokeDashoffset == null && _attrFather.StrokeDashoffset != null)
            {
                _thisAttr.StrokeDashoffset = _attrFather.StrokeDashoffset;
            }
            if (FontSize == 0 && _attrFather.FontSize > 0)
            {
                _thisAttr.FontSize = _attrFather.FontSize;
            }
            if (string.IsNullOrEmpty(FontFamily) && !string.IsNullOrEmpty(_attrFather.FontFamily))
            {
                _thisAttr.FontFamily = _attrFather.FontFamily;
            }
            if (string.IsNullOrEmpty(FontWeight) && !string.IsNullOrEmpty(_attrFather.FontWeight))
            {
                _thisAttr.FontWeight = _attrFather.FontWeight;
            }
            if (string.IsNullOrEmpty(TextDecoration) && !string.IsNullOrEmpty(_attrFather.TextDecoration))
            {
                _thisAttr.TextDecoration = _attrFather.TextDecoration;
            }
            if (string.IsNullOrEmpty(ClipPath) && !string.IsNullOrEmpty(_attrFather.ClipPath))
            {
                _thisAttr.ClipPath = _attrFather.ClipPath;
            }
            // When only the child has a transform, the cloned copy of it is kept unchanged.
            if (_attrFather.Transform != null)
            {
                if (Transform == null)
                {
                    _thisAttr.Transform = _attrFather.Transform.Clone();
                }
                else
                {
                    // 转换矩阵
                    System.Drawing.Drawing2D.Matrix _thisMark = Transform.Clone();
                    // Appending the parent makes points pass through the child's matrix first and
                    // then the parent's. For example, a child translate(10,0) under a parent scale
                    // of 2 sends (1,0) to (11,0) and then to (22,0).
                    _thisMark.Multiply(_attrFather.Transform, MatrixOrder.Append);
                    _thisAttr.Transform = _thisMark;
                }
            }
            return _thisAttr;
        }

        /// <summary>
        /// Overwrites this object's fields with the other object's raw pairs. Because those pairs
        /// may include an id, Id can change as well.
        /// </summary>
        public void CopyAttributesFrom(SvgProperties _thisAttr)
        {
            ApplyAttributes(_thisAttr.Attributes);
        }

        /// <summary>
        /// Splits on single spaces only. For example, " a  b" gives ["a", "b"], while a tab between
        /// two names stays inside one token.
        /// </summary>
        public List<string> GetClassNames()
        {
            List<string> _lstResult = new List<string>();
            if (string.IsNullOrEmpty(Class))
            {
                return _lstResult;
            }

            // 解析class
            string[] _lstClassName = Class.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string _className in _lstClassName)
            {
                _lstResult.Add(_className.Trim());
            }

            return _lstResult;
        }

        /// <summary>
        /// Applies the stored styles of each class in order, so later classes override earlier
        /// ones. It then replays the element's own attributes so that they win, and finally
        /// restores Id.
        /// </summary>
        public void ApplyClassStyles(ElementRegistry _doc)
        {
            if (string.IsNullOrEmpty(Class))
            {
                return;
            }

            // 解析class
            string[] _lstClassName = Class.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // When the registry's pending element is not a StyleSheet, no class styles are
            // applied, but the element's own attributes are still replayed.
            StyleSheet _drawing = _doc.pendingElement as StyleSheet;
            // A snapshot taken before any class styles touch Attributes. After the method returns,
            // Attributes holds both the class-supplied pairs and the element's own pairs.
            Dictionary<string, string> _thisBackAllAttrDic = new Dictionary<string, string>(Attributes);
            string _thisBackId = Id;
            foreach (string _className in _lstClassName)
            {
                if (_className.Length == 0)
                {
                    continue;
                }

                // Each style is looked up under the class name with a StringTable prefix put in
                // front of it.
                string _classN = StringTable.GetString51() + _className;
                if (_drawing != null && _drawing.HasStyle(_classN))
                {
                    SvgProperties _classAttr = _drawing.GetStyle(_classN);

                    // 把class定义的样式赋值到本元素
                    ApplyAttributes(_classAttr.Attributes);
                }
            }
            // 重载回原来的属性
            ApplyAttributes(_thisBackAllAttrDic);
            // Restored because a class style or the replay could have assigned a different Id.
            Id = _thisBackId;
        }

        /// <summary>
        /// True when the name never went through ParseNumber, when its unit text is empty, such as
        /// a bare "12", or when it equals one particular StringTable value.
        /// </summary>
        public bool IsUnset(string _attrName)
        {
            if (!UnitStrings.ContainsKey(_attrName))
            {
                return true;
            }
            // 取属性值
            string _attrValue = UnitStrings[_attrName];
            if (_attrValue.Length == 0)
            {
                return true;
            }

            return _attrValue.Equals(StringTable.GetString179());
        }

        /// <summary>
        /// False when the name never went through ParseNumber. Otherwise it is true only when the
        /// recorded unit text equals one StringTable value exactly.
        /// </summary>
        public bool IsNoneValue(string _attrName)
        {
            if (!UnitStrings.ContainsKey(_attrName))
            {
                return false;
            }
            // 取属性值
            string _attrValue = UnitStrings[_attrName];
            return _attrValue.Equals(StringTable.GetString180());
        }


        public bool HasClipPath()
        {
            return !string.IsNullOrEmpty(ClipPath);
        }

        /// <summary>
        /// Invalid input gives Transparent, and a value containing one StringTable marker gives a
        /// fixed Green. Any other value is read as HTML notation or as a colour name.
        /// </summary>
        public Color ResolveColor(string _color, float _opacity)
        {
            if (!IsValidValue(_color))
            {
                return Color.Transparent;
            }
            if (!_color.Contains(StringTable.GetString181()))
            {
                // RRGGBB转换
                Color _colorTemp = _color.StartsWith(StringTable.GetString182()) ? ColorTranslator.FromHtml(_color) : Color.FromName(_color);
                // Replaces the colour's own alpha. A fill opacity of 0.5 gives 127.5, which
                // Convert.ToInt32 rounds to 128. Any opacity above 1 produces an alpha over 255,
                // and Color.FromArgb throws ArgumentException.
                if (_opacity >= 0)
                {
                    _colorTemp = Color.FromArgb(Convert.ToInt32(_opacity * 255), _colorTemp.R, _colorTemp.G, _colorTemp.B);
                }
                // Runs after the paint opacity and replaces it outright. With a fill opacity of
                // 0.5 and an Opacity of 0.2, the alpha is 51, not 26.
                if (Opacity >= 0)
                {
                    // 属性里的透明度
                    _colorTemp = Color.FromArgb(Convert.ToInt32(Opacity * 255), _colorTemp.R, _colorTemp.G, _colorTemp.B);
                }
                return _colorTemp;
            }

            return Color.Green;
        }

        /// <summary>
        /// Null, empty and the exact StringTable sentinel are invalid. The comparison is
        /// case-sensitive.
        /// </summary>
        public static bool IsValidValue(string _color)
        {
            return !string.IsNullOrEmpty(_color) && !_color.Equals(StringTable.GetString128());
        }

        /// <summary>
        /// The three getters below pair each paint string with its matching opacity field.
        /// </summary>
        public Color GetFillColor()
        {
            return ResolveColor(Fill, FillOpacity);
        }

        public Color GetStrokeColor()
        {
            return ResolveColor(Stroke, StrokeOpacity);
        }

        public Color GetStopColor()
        {
            return ResolveColor(StopColor, StopOpacity);
        }

        /// <summary>
        /// The caller owns the returned Font and must dispose it, as MeasureText does.
        /// </summary>
        public Font CreateFont()
        {
            FontStyle _fs = FontStyle.Regular;
            GraphicsUnit _uit = GraphicsUnit.Point;
            // Checks the same StringTable name that SetProperty uses for FontSize. A size with no
            // unit, or with the one listed unit, is measured in pixels, and any other unit is
            // measured in points.
            if (IsUnset(StringTable.GetString161()))
            {
                _uit = GraphicsUnit.Pixel;
            }
            // Only the single StringTable weight value, compared case-insensitively, gives Bold.
            // Every other weight gives Regular.
            if (!string.IsNullOrEmpty(FontWeight) && FontWeight.ToLower().Equals(StringTable.GetString183()))
            {
                _fs = FontStyle.Bold;
            }
            // no font-size on the text or its ancestors: SVG's initial size (medium, 16px)
            return new Font(FontFamily ?? System.Drawing.FontFamily.GenericSansSerif.Name, FontSize > 0 ? FontSize : 16, _fs, _uit);
        }

        /// <summary>
        /// The 10x10 bitmap only supplies a Graphics to measure with. GenericTypographic leaves out
        /// the extra padding that the default string format adds.
        /// </summary>
        public SizeF MeasureText(string _str)
        {
            Bitmap _bitmap = new Bitmap(10, 10);
            Graphics _g = Graphics.FromImage(_bitmap);
            Font _font = CreateFont();
            SizeF _result = _g.MeasureString(_str, _font, new PointF(0, 0),StringFormat.GenericTypographic);
            _font.Dispose();
            _g.Dispose();
            _bitmap.Dispose();
            return _result;
        }

        /// <summary>
        /// Makes the given matrix act outside the existing transform, so points pass through the
        /// old Transform first and then through _matrix. The caller's matrix is cloned and left
        /// unchanged.
        /// </summary>
        public void PrependTransform(Matrix _matrix)
        {
            Matrix _thisTrlate = _matrix.Clone();
            if (Transform != null)
            {
                _thisTrlate.Multiply(Transform, MatrixOrder.Prepend);
            }
            this.Transform = _thisTrlate;
        }

        /// <summary>
        /// Trims and lowercases the value before comparing it with three StringTable values. Empty
        /// or unrecognised values fall back to Flat.
        /// </summary>
        public System.Drawing.Drawing2D.LineCap GetStrokeLineCap()
        {
            string _lineCap = string.IsNullOrEmpty(StrokeLinecap) ? StringTable.GetString0() : StrokeLinecap.Trim().ToLower();
            if (_lineCap == StringTable.GetString184())
            {
                return System.Drawing.Drawing2D.LineCap.Flat;
            }
            if (_lineCap == StringTable.GetString185())
            {
                return System.Drawing.Drawing2D.LineCap.Round;
            }
            if (_lineCap == StringTable.GetString186())
            {
                return System.Drawing.Drawing2D.LineCap.Square;
            }
            return System.Drawing.Drawing2D.LineCap.Flat;
        }

        /// <summary>
        /// Uses the same matching as GetStrokeLineCap and shares its round value, but falls back to
        /// Miter. The miter limit is not applied here.
        /// </summary>
        public System.Drawing.Drawing2D.LineJoin GetStrokeLineJoin()
        {
            string _lineJoin = string.IsNullOrEmpty(StrokeLinejoin) ? StringTable.GetString0() : StrokeLinejoin.Trim().ToLower();
            if (_lineJoin == StringTable.GetString187())
            {
                return System.Drawing.Drawing2D.LineJoin.Miter;
            }
            if (_lineJoin == StringTable.GetString185())
            {
                return System.Drawing.Drawing2D.LineJoin.Round;
            }
            if (_lineJoin == StringTable.GetString188())
            {
                return System.Drawing.Drawing2D.LineJoin.Bevel;
            }
            return System.Drawing.Drawing2D.LineJoin.Miter;
        }
    }
}
