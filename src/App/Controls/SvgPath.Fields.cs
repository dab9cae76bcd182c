/*
 * Keeps the path as a list of pairs, each a string key with a float array.
 */
using System.Collections.Generic;

namespace App.Controls
{
    partial class SvgPath
    {
        private List<KeyValuePair<string, float[]>> Paths;
    }
}
