namespace App.Text
{
    /// <summary>
    /// The program's strings: file names, SVG ids and tags, JSON keys, formats, colours and UI texts.
    /// Every value is worked out from its uses; members are grouped by the area that uses them.
    /// </summary>
    public static class StringTable
    {
        // ---- Helpers and controls (text, time, colours, theme, input fields) ----

        // ---- SVG engine (tags, attributes, CSS keys) ----
        public static string GetString116() => @"<svg width=""40"" height=""40"" > <rect x=""5"" y=""5"" width=""30"" height=""30"" stroke=""gray"" stroke-width=""4"" /> </svg>";
        public static string GetString117() => "fill";
        public static string GetString118() => "stroke";
        public static string GetString129() => "style";
        public static string GetString130() => "id";
        public static string GetString131() => "cx";
        public static string GetString132() => "cy";
        public static string GetString133() => "rx";
        public static string GetString134() => "ry";
        public static string GetString135() => "x1";
        public static string GetString136() => "x2";
        public static string GetString137() => "y1";
        public static string GetString138() => "y2";
        public static string GetString139() => "dx";
        public static string GetString140() => "dy";
        public static string GetString141() => "fx";
        public static string GetString142() => "fy";
        public static string GetString143() => "class";
        public static string GetString144() => "width";
        public static string GetString145() => "display";
        public static string GetString146() => "opacity";
        public static string GetString147() => "viewBox";
        public static string GetString148() => "name";
        public static string GetString149() => "href";
        public static string GetString150() => "height";
        public static string GetString151() => "offset";
        public static string GetString152() => "points";
        public static string GetString154() => "stroke-width";
        public static string GetString155() => "stop-opacity";
        public static string GetString156() => "fill-opacity";
        public static string GetString157() => "spreadMethod";
        public static string GetString158() => "xlink:href";
        public static string GetString159() => "stop-color";
        public static string GetString160() => "fill-rule";
        public static string GetString161() => "font-size";
        public static string GetString162() => "clip-path";
        public static string GetString163() => "transform";
        public static string GetString164() => "stroke-linecap";
        public static string GetString165() => "stroke-opacity";
        public static string GetString166() => "stroke-linejoin";
        public static string GetString167() => "text-decoration";
        public static string GetString168() => "stroke-miterlimit";
        public static string GetString169() => "stroke-dashoffset";
        public static string GetString170() => "gradientTransform";
        public static string GetString171() => "stroke-dasharray";
        public static string GetString172() => "font-family";
        public static string GetString173() => "font-weight";
        public static string GetString174() => "gradientUnits";
        public static string GetString175() => "preserveAspectRatio";
        public static string GetString176() => @"#[^\s)'""]+";
        public static string GetString177() => "matrix(";
        public static string GetString178() => @"[a-z%]+\s*$";
        public static string GetString179() => "px";
        public static string GetString180() => "%";
        public static string GetString181() => "(";
        public static string GetString182() => "#";
        public static string GetString183() => "bold";
        public static string GetString184() => "butt";
        public static string GetString185() => "round";
        public static string GetString186() => "square";
        public static string GetString187() => "miter";
        public static string GetString188() => "bevel";
        public static string GetString189() => @"\s+xmlns(:[\w\-]+)?\s*=\s*(""[^""]*""|'[^']*')";
        public static string GetString190() => "<!DOCTYPE[^>]*>";
        public static string GetString191() => @"(\s)[\w\-]+:([\w\-]+\s*=)";
        public static string GetString192() => "$1$2";
        public static string GetString193() => "symbol";
        public static string GetString194() => "g";
        public static string GetString195() => "defs";
        public static string GetString196() => "use";
        public static string GetString197() => "clipPath";
        public static string GetString198() => "tspan";
        public static string GetString199() => "frame";
        public static string GetString200() => "svg";
        public static string GetString201() => "line";
        public static string GetString202() => "circle";
        public static string GetString203() => "ellipse";
        public static string GetString204() => "polyline";
        public static string GetString205() => "polygon";
        public static string GetString206() => "rect";
        public static string GetString207() => "path";
        public static string GetString208() => "text";
        public static string GetString209() => "linearGradient";
        public static string GetString210() => "radialGradient";
        public static string GetString211() => "stop";
        public static string GetString212() => "url";
        public static string GetString213() => @"url\(([^)]*)\)";
        public static string GetString214() => "pt";
        public static string GetString215() => "normal";
        public static string iwq() => "d";
        public static string jea() => @"[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?";
        public static string jeb() => "([mzlhvqcsta])([^mzlhvqcsta]*)";
        public static string jec() => " ";
        public static string jed() => "Invalid path data";
        public static string jee() => @"([^{}]+)\{([^{}]*)\}";
        public static string jza() => "userSpaceOnUse";
        public static string jzb() => "0.######";

        // ---- Local database ----

        // ---- Virtual instruments ----

        // ---- Experiment model (readings, tables, graphs, fits, questions) ----

        // ---- Experiments ----
    }
}
