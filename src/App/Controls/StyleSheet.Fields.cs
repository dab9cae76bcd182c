/*
 * Holds the style sheet's entries as a dictionary from string keys to SvgProperties.
 */
using Controls;
using System.Collections.Generic;

namespace App.Controls
{
    partial class StyleSheet
    {
        private Dictionary<string, SvgProperties> styles;
    }
}
