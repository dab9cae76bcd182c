/*
 * Style sheet element: the constructor runs a pattern over the element's text, and for each match
 * the first group becomes a selector key and the second group a parsed set of style properties,
 * kept in a dictionary for lookup.
 */
using Controls;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Drawing.Drawing2D;
using App.Text;
using System.Text.RegularExpressions;

namespace App.Controls
{
    /// <summary>
    /// Style sheet element, maps each selector to its style properties
    /// </summary>
    partial class StyleSheet:SvgElement
    {
        public StyleSheet(ElementRegistry registry, XElement xElement, SvgElement parent, int num)
            : base(registry, xElement, parent, num)
        {
            RenderEnabled = false;

            styles = new Dictionary<string, SvgProperties>();
            string rTmpStr = xElement.Value;
            Regex rex = new Regex(StringTable.jee());
            MatchCollection mtc = rex.Matches(rTmpStr);
            foreach (Match m in mtc)
            {
                AddStopItems(m.Groups[1].Value, m.Groups[2].Value);
            }
        }

        private void AddStopItems(string key, string value)
        {
            SvgProperties av = new SvgProperties(); 
            av.ParseStyleString(value.Trim());

            // Keys are trimmed, and a later rule with the same selector replaces the earlier one.
            styles[key.Trim()] = av;
        }

        public SvgProperties GetStyle(string keyName)
        {
            // Throws for a key that is not present, so call HasStyle first.
            return styles[keyName];
        }

        public bool HasStyle(string keyName)
        {
            return styles.ContainsKey(keyName);
        }

        public override GraphicsPath BuildPath()
        {
            return new GraphicsPath();
        }
    }
}
