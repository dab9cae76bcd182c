namespace App.Text
{
    /// <summary>
    /// The program's strings: file names, SVG ids and tags, JSON keys, formats, colours and UI texts.
    /// Every value is worked out from its uses; members are grouped by the area that uses them.
    /// </summary>
    public static class StringTable
    {
        // ---- Helpers and controls (text, time, colours, theme, input fields) ----
        public static string GetString0() => "";
        public static string GetString2() => "\\w+";
        public static string GetString6() => "Print";
        public static string GetString7() => "Save image";
        public static string GetString8() => "#VALX, #VALY";
        public static string GetString9() => "print";
        public static string GetString10() => "save image";
        public static string GetString11() => "chart.png";
        public static string GetString12() => "open in new window";
        public static string GetString13() => "#E91E63";
        public static string GetString14() => "#1E88E5";
        public static string GetString15() => "#E53935";
        public static string GetString16() => "Parent";
        public static string GetString17() => "Dock";
        public static string GetString18() => "Name";
        public static string GetString19() => "Right-click for more options";
        public static string GetString20() => "inputs";
        public static string GetString21() => "type";
        public static string GetString22() => "title";
        public static string GetString23() => "xtitle";
        public static string GetString24() => "ytitle";
        public static string GetString25() => "#D3D3D3";
        public static string GetString26() => "Arial";
        public static string GetString27() => "#0478B2";
        public static string GetString28() => "HSL({0}, {1}, {2})";
        public static string GetString29() => "RGB({0}, {1}, {2})";
        public static string GetString30() => "/";
        public static string GetString31() => "\\";
        public static string GetString32() => "\\.[A-Za-z0-9]+$";
        public static string GetString33() => "^(?![A-Z0-9._%+-]+@[A-Z0-9.-]+\\.[A-Z]{2,}$)";
        public static string GetString34() => "^[\\w ]+$";
        public static string GetString35() => "{0}: {1}";
        public static string GetString36() => "{0} ({1})";
        public static string GetString37() => "[0-9]+";
        public static string GetString38() => "\\S{6,}";
        public static string GetString39() => "Mechanics,Heat,Waves,Optics,Electricity";
        public static string GetString40() => ",";
        public static string GetString41() => "\\b[a-z]";
        public static string GetString42() => " - ";
        public static string GetString43() => " day";
        public static string GetString44() => "s";
        public static string GetString45() => " ";
        public static string GetString46() => " hour";
        public static string GetString47() => " minute";
        public static string GetString48() => " second";
        public static string GetString49() => "image";
        public static string GetString50() => "\\..*\\.";
        public static string GetString51() => ".";
        public static string GetString52() => "m";
        public static string GetString53() => "l";
        public static string GetString54() => "L";
        public static string GetString55() => "([MZLHVCSQTA])([^MZLHVCSQTA]*)";
        public static string GetString56() => "-";
        public static string GetString57() => " -";
        public static string GetString58() => "data:image/png;base64,{0}";
        public static string GetString59() => "Image files|*.png;*.jpg;*.jpeg;*.bmp;*.gif|All files|*.*";
        public static string GetString60() => ".png";
        public static string GetString61() => ".jpg";
        public static string GetString62() => ".jpeg";
        public static string GetString63() => ".bmp";
        public static string GetString64() => ".gif";
        public static string GetString65() => "numbers";
        public static string GetString66() => "units";
        public static string GetString67() => "operators";
        public static string GetString68() => "1";
        public static string GetString69() => " ";
        public static string GetString70() => "\"";
        public static string GetString71() => " ";
        public static string GetString72() => "{";
        public static string GetString73() => "}";
        public static string GetString74() => "$";
        public static string GetString75() => "$";
        public static string GetString76() => "<b>";
        public static string GetString77() => "</b>";
        public static string GetString78() => "[";
        public static string GetString79() => "]";
        public static string GetString80() => "=";
        public static string GetString81() => ")";
        public static string GetString82() => ",";
        public static string GetString83() => "(";
        public static string GetString84() => "[";
        public static string GetString85() => "]";
        public static string GetString86() => "|";
        public static string GetString87() => "{";
        public static string GetString88() => "}";
        public static string GetString89() => "<";
        public static string GetString90() => ">";
        public static string GetString91() => "_";
        public static string GetString92() => "+";
        public static string GetString93() => "*";
        public static string GetString94() => "_(";
        public static string GetString95() => ")";
        public static string GetString96() => "(";
        public static string GetString97() => ")";
        public static string GetString98() => "...";
        public static string GetString99() => ">";
        public static string GetString100() => ">=";
        public static string GetString101() => "<";
        public static string GetString102() => "<=";
        public static string GetString103() => "#C93AFD";
        public static string GetString104() => "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        public static string GetString105() => "0";
        public static string GetString106() => "en-US";
        public static string GetString107() => "秒";
        public static string GetString108() => "分";
        public static string GetString109() => "小时";
        public static string GetString110() => "sec";
        public static string GetString111() => "min";
        public static string GetString112() => "hour";
        public static string GetString113() => ":";
        public static string GetString114() => "Arial";
        public static string GetString115() => "#333333";
        public static string GetString119() => "M{0} {1}";
        public static string GetString120() => "Z";
        public static string GetString121() => " {0}{1} {2}";
        public static string GetString122() => "h";
        public static string GetString123() => "H";
        public static string GetString124() => " {0}{1}";
        public static string GetString125() => "v";
        public static string GetString126() => "V";
        public static string GetString127() => "M";
        public static string GetString128() => "none";
        public static string GetString153() => "rotate";
        public static string GetString216() => "translate";
        public static string GetString217() => "scale";
        public static string GetString218() => "skewX";
        public static string GetString219() => "skewX";
        public static string GetString220() => "skewY";
        public static string GetString221() => "skewY";
        public static string GetString222() => "matrix";
        public static string GetString223() => "matrix\\s*\\(([^)]*)\\)";
        public static string GetString224() => "translate\\s*\\(\\s*([-+0-9.eE]+)[\\s,]+([-+0-9.eE]+)\\s*\\)";
        public static string GetString225() => "rotate\\s*\\(([^)]*)\\)";
        public static string GetString226() => "scale\\s*\\(([^)]*)\\)";
        public static string GetString227() => "skewX\\s*\\(([^)]*)\\)";
        public static string GetString228() => "skewY\\s*\\(([^)]*)\\)";
        public static string GetString275() => "message";
        public static string GetString280() => ". ";
        public static string GetString282() => "Arial";
        public static string GetString283() => "#58A8D1";
        public static string GetString284() => "#9E9E9E";
        public static string GetString287() => "#F5F5F5";
        public static string GetString288() => "_";
        public static string GetString290() => "#0478B2";
        public static string GetString292() => "#2B2E50";
        public static string GetString298() => "#F4F6FA";
        public static string GetString305() => "#00A896";
        public static string GetString407() => "success";
        public static string GetString408() => "Something went wrong. Please try again.";
        public static string GetString409() => "\n";
        public static string GetString506() => "#C93AFD";
        public static string GetString554() => "#DC9AF7";
        public static string GetString555() => "#7FC8A9";
        public static string GetString556() => "#FF7F50";
        public static string GetString557() => "#FFBF00";
        public static string GetString558() => "#FFDAB9";
        public static string GetString559() => "#FFFFFF";
        public static string GetString560() => "#EDE4E6";
        public static string GetDateTimeFormat() => "yyyy-MM-dd HH:mm";
        public static string PrivateMode() => "private";
        public static string PublicMode() => "public";
        public static string itd() => "{0} : {1} : {2}";
        public static string ite() => "label";
        public static string itf() => "max";
        public static string itg() => "step";
        public static string ith() => "#DDDDDD";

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
        public static string GetString193() => "defs";
        public static string GetString194() => "g";
        public static string GetString195() => "symbol";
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

        // ---- Experiment core (ExperimentBase, ChartSeries, the free sample experiment) ----

        // ---- Experiments: mechanics 1-6 ----

        // ---- Experiments: mechanics 7-12 ----

        // ---- Experiments: heat and waves ----

        // ---- Experiments: optics 1-5 ----

        // ---- Experiments: optics 6-11 ----

        // ---- Experiments: electricity 1-6 ----

        // ---- Experiments: electricity 7-12 ----
    }
}
