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

        // ---- Local database ----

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
        public static string WhiteSpaceBetweenMultiCharOpts() => "\\s+";

        // ---- Experiments ----
    }
}
