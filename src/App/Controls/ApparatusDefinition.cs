/*
 * Describes one apparatus entry from the catalog XML and builds its interactive instrument. The
 * constructor copies the name, file name and display name from attributes, takes the description
 * and tips from child elements, and derives an image path under the catalog root. ReadSource loads
 * the entry's SVG from that root. GetInstrument lazily creates and caches a ScaleBase through
 * CreateInstrument, which loads a drawing named after the key from the virtual device directory
 * and picks the matching scale class.
 */
using App.Experiments;
using App.Text;
using Controls;
using Experiments;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace App.Controls {
    class ApparatusDefinition {
        public const string VernierName = "vernier";
        public const string MicrometerName = "micrometer";
        public const string BeamBalanceName = "beam_balance";
        public const string SpringBalanceName = "spring_balance";
        public const string PipetteName = "pipette";
        public const string BuretteName = "burette";
        public const string TestTubeName = "test_tube";
        public const string MeasuringCylinderName = "measuring_cylinder";
        public const string EurekaCylinderName = "eureka_cylinder";
        public const string BeakerName = "beaker";
        public const string StopWatchName = "stop_watch";
        public const string AmmeterName = "ammeter";
        public const string VoltmeterName = "voltmeter";
        public const string OhmmeterName = "ohmmeter";
        public const string GalvanometerName = "galvanometer";
        public const string ThermometerName = "thermometer";
        public const string ProtractorName = "protractor";
        public const string ResistanceBoxName = "resistance_box";
        public const string OneWayPlugKeyName = "onewayplugkey";
        public const string StandardResistorName = "standard_resistor";
        public const string RectangularPrismName = "rectangular_prism";
        public const string TriangularPrismName = "triangular_prism";
        private const string IMGS = "imgs";
        private const string PNG = ".png";
        private string optRoot;
        public string Category = StringTable.GetString0();
        public string Name;
        public string FileName;
        public string DisplayName;
        public string Description;
        public List<string> Tips;
        public string ImagePath;

        /// <summary>
        /// Cached instrument; it stays null until GetInstrument builds one.
        /// </summary>
        private ScaleBase instrument;

        public ApparatusDefinition(string root, XElement item, string type) {
            optRoot = root;
            Category = type;
            // These attributes must be present: Attribute returns null for a missing one, and
            // reading Value then throws.
            Name = item.Attribute(StringTable.GetString130()).Value.ToString();
            FileName = item.Attribute(StringTable.GetString912()).Value.ToString();
            DisplayName = item.Attribute(StringTable.GetString148()).Value.ToString();
            Description = StringTable.GetString0();
            Tips = new List<string>();
            // Only two child names are used. A later description overwrites an earlier one, and
            // tips collect the trimmed text of every child of each tips element, in document
            // order.
            foreach (XElement ele in item.Elements()) {
                if (ele.Name.ToString().Equals(StringTable.GetString913())) {
                    Description = ele.Value.Trim();
                } else if (ele.Name.ToString().Equals(StringTable.GetString914())) {
                    foreach(XElement dem in ele.Elements()) {
                        Tips.Add(dem.Value.Trim());
                    }
                }
            }
            // The path is the root, then an image folder, then Name plus an extension.
            ImagePath = Path.Combine(root, StringTable.GetString721(), Name + StringTable.GetString60());
        }

        public SvgDocument ReadSource() {
            // FileName is resolved against the root given at construction.
            return new SvgDocument(File.ReadAllText(Path.Combine(optRoot, FileName)));
        }
        
        public bool IsLoaded() {
            return instrument != null;
        }

        public ScaleBase GetInstrument() {
            if (IsLoaded()) {
                return instrument;
            }
            // A null result is not cached, so each call for an unmatched name reloads the drawing.
            instrument = CreateInstrument(Name);
            return instrument;
        }

        public static ScaleBase CreateInstrument(string key) {
            // The drawing is read before the key is matched, so even an unmatched key needs an
            // existing file, and File.ReadAllText throws otherwise.
            SvgDocument drawing = new SvgDocument(File.ReadAllText(Path.Combine(ResourcePaths.GetVirtualDeviceDirectory(),
                key + StringTable.GetString915())));
            ScaleBase ins = null;

            // The key is compared by string value along a fixed chain; the first match wins, and
            // each branch passes arguments specific to its scale type.
            if (key == StringTable.GetString534()) {
                ins = new LinearAxis(drawing, 65, 2);
            } else if (key == StringTable.GetString921()) {
                ins = new MeterScaleStandard(drawing, 10, 5, 1, 1f);
            } else if (key == StringTable.GetString917()) {
                ins = new MicrometerModel(drawing, 10);
            } else if (key == StringTable.GetString919()) {
                ins = new PercentScale(drawing);
            } else if (key == StringTable.GetString920()) {
                ins = new BuretteModel(drawing);
            } else if (key == StringTable.GetString927()) {
                ins = new MeterScaleCompact(drawing, 10, 5, 1, 1f);
            } else if (key == StringTable.GetString930()) {
                ins = new MeterScaleAlternate(drawing, 10, 5, 1, 1f);
            } else if (key == StringTable.GetString929()) {
                ins = new ProgressAxis(drawing);
            } else if (key == StringTable.GetString928()) {
                ins = new ScaleAxis(drawing);
            } else if (key == StringTable.GetString932()) {
                ins = new StepAxis(drawing);
            } else if (key == StringTable.GetString926()) {
                ins = new TestTubeModel(drawing);
            } else if (key == StringTable.GetString924()) {
                ins = new ValueAxis(drawing, 10f, 10);
            } else if (key == StringTable.GetString918()) {
                ins = new ClockDial(drawing);
            } else if (key == StringTable.GetString922()) {
                ins = new BeamBalanceModel(drawing);
            } else if (key == StringTable.GetString925()) {
                ins = new LogTickAxis(drawing, 1000);
            } else if (key == StringTable.GetString933()) {
                ins = new Knob(drawing);
            } else if (key == StringTable.GetString934()) {
                ins = new LogLabelAxis(drawing, 10000f);
            } else if (key == StringTable.GetString935()) {
                ins = new PrismLinearGauge(drawing, 1.6f);
            } else if (key == StringTable.GetString936()) {
                ins = new PrismArcGauge(drawing, 1.6f);
            } else if (key == StringTable.GetString916()) {
                ins = new ArcDialScale(drawing);
            } else if (key == StringTable.GetString923()) {
                ins = new RandomScale(drawing, 10, 5, 1, 10f, -50f);
            } else if (key == StringTable.GetString931()) {
                ins = new RectangularPrismModel(drawing, 100f, 0f, 10f, 10);
            }
            // Null when no branch matches.
            return ins;
        }
    }
}
