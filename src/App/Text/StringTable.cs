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

        // ---- Local database ----
        public static string GetEf6ProviderInvariantName() => "System.Data.SQLite.EF6";
        public static string GetProviderInvariantName() => "System.Data.SQLite";

        // ---- Virtual instruments ----

        // ---- Experiment model (readings, tables, graphs, fits, questions) ----
        public static string CorrectAnswersKey() => "cans";
        public static string GetColumnHeaderFormat() => "{0}";
        public static string GetLinearFitFormat() => "y = {0}x {1} {2}";
        public static string GetMaxKey() => "max_input";
        public static string GetMinKey() => "min_input";
        public static string GetQuadraticFitFormat() => "y = {0}x² {1} {2}x {3} {4}";
        public static string GetResultsKey() => "result";
        public static string GetStepKey() => "step_input";
        public static string GetString135() => "x1";
        public static string GetString136() => "x2";
        public static string GetString137() => "y1";
        public static string GetString138() => "y2";
        public static string GetString139() => "dx";
        public static string GetString140() => "dy";
        public static string GetString148() => "name";
        public static string GetString182() => "#";
        public static string GetString247() => "x";
        public static string GetString304() => "y";
        public static string GetString335() => "1";
        public static string GetString361() => "2";
        public static string GetString438() => "Lab";
        public static string GetString439() => "Readings";
        public static string GetString440() => "Graph";
        public static string GetString441() => "Questions";
        public static string GetString656() => "max";
        public static string GetString657() => "step";
        public static string GetString665() => "Earth";
        public static string GetString666() => "Moon";
        public static string GetString667() => "Mercury";
        public static string GetString668() => "Venus";
        public static string GetString669() => "Mars";
        public static string GetString670() => "Jupiter";
        public static string GetString671() => "Saturn";
        public static string GetString672() => "Uranus";
        public static string GetString673() => "Neptune";
        public static string GetString674() => "Pluto";
        public static string GetString675() => "Sun";
        public static string GetString676() => "k";
        public static string GetString677() => "Water";
        public static string GetString678() => "Kerosene";
        public static string GetString679() => "Diesel";
        public static string GetString680() => "Petrol";
        public static string GetString681() => "Ethanol";
        public static string GetString682() => "Turpentine";
        public static string GetString683() => "Hydrochloric Acid";
        public static string GetString684() => "Sulphuric Acid";
        public static string GetString685() => "Formic Acid";
        public static string GetString686() => "Acetic Acid";
        public static string GetString687() => "Benzene";
        public static string GetString688() => "Carbon Disulphide";
        public static string GetString689() => "Chloroform";
        public static string GetString690() => "Ethylene Dibromide";
        public static string GetString691() => "kg";
        public static string GetString692() => "Steel";
        public static string GetString693() => "Brass";
        public static string GetString694() => "Iron";
        public static string GetString695() => "Copper";
        public static string GetString696() => "Zinc";
        public static string GetString697() => "Aluminium";
        public static string GetString698() => "Nickel";
        public static string GetString699() => "Gold";
        public static string GetString700() => "Silver";
        public static string GetString701() => "Constantan";
        public static string GetString702() => "Manganin";
        public static string GetString703() => "Quartz";
        public static string GetString704() => "Crown Glass";
        public static string GetString705() => "Rock Salt";
        public static string GetString706() => "Flint Glass";
        public static string GetString707() => "Nichrome";
        public static string GetString708() => "Tungsten";
        public static string GetString709() => "Platinum";
        public static string GetString710() => "Graphite";
        public static string GetString711() => "Sodium Chloride";
        public static string GetString712() => "Potassium Chloride";
        public static string GetString713() => "Calcium Chloride";
        public static string GetString714() => "Sodium Hydroxide";
        public static string GetString715() => "Sodium Sulphate";
        public static string GetString716() => "Silver Nitrate";
        public static string GetString717() => "Potassium Nitrate";
        public static string GetString744() => "slope";
        public static string GetString745() => "d";
        public static string GetString746() => "Slope y1";
        public static string GetString747() => "Slope y2";
        public static string GetString748() => "Slope Δy";
        public static string GetString749() => "Slope x1";
        public static string GetString750() => "Slope x2";
        public static string GetString751() => "Slope Δx";
        public static string GetString752() => "Slope";
        public static string GetString753() => "X-Intercept";
        public static string GetString754() => "Y-Intercept";
        public static string GetString755() => "X1-Intercept";
        public static string GetString756() => "X2-Intercept";
        public static string GetString757() => "X Turning Point";
        public static string GetString758() => "Y Turning Point";
        public static string GetString759() => "xnot";
        public static string GetString760() => "ynot";
        public static string GetString761() => "shape";
        public static string GetString762() => "gpoints";
        public static string GetString763() => "gline";
        public static string GetString764() => "addslope";
        public static string GetString765() => "slopebd";
        public static string GetString766() => "gslope";
        public static string GetString767() => "addturning";
        public static string GetString768() => "turning";
        public static string GetString769() => "intercepts";
        public static string GetString770() => "addxintercept";
        public static string GetString771() => "addyintercept";
        public static string GetString838() => "time";
        public static string GetString844() => "timed";
        public static string GetString845() => "variables";
        public static string GetString846() => "{0}{1} ({2})";
        public static string GetString847() => "{0}{1}{2}";
        public static string GetString848() => "{0}{1}{2} ({3})";
        public static string GetString849() => "unit";
        public static string GetString850() => "value";
        public static string GetString851() => "key";
        public static string GetString852() => "categorical";
        public static string GetString853() => "categories";
        public static string GetString854() => "group";
        public static string GetVariablesKey() => "variable";
        public static string iwl() => "{0} against {1}";
        public static string iwm() => "xaxis";
        public static string iwn() => "yaxis";
        public static string iwo() => "items";
        public static string MarkKey() => "mark";
        public static string StateKey() => "cstate";
        public static string TimeKey() => "time";
        public static string UserAnswersKey() => "uans";
        public static string WhiteSpaceBetweenMultiCharOpts() => @"^\s+|\s+$|\s(?=\s)";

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
