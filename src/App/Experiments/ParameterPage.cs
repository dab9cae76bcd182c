/*
 * Edits the selected experiment's sweep and session settings: a badge names the first sweep
 * variable, and fields hold its minimum, maximum and step, one field per extra reading, and a
 * timed mode with a time limit. LoadContent, which PageBase runs after each layout, fills the
 * fields from the experiment's SweepTable and ExperimentSession, then RefreshExtraInputs reuses or
 * adds the extra fields. Text-change handlers check input with Validate and write back only values
 * that pass. The file also holds PageBase, the shared base of the pages, and DocumentPage, which
 * shows an HTML report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using App.Text;
using App.Controls;
using Acoustics.Charting;
using Controls;

namespace App.Experiments
{
    internal class ParameterPage : PageBase
    {
        /// <summary>
        /// Used as the top and bottom margin between stacked items.
        /// </summary>
        private const int Spacing = 10;

        //container
        FlowLayoutPanel mainFlow;
        FlowLayoutPanel rangeFlow;
        FlowLayoutPanel extraFlow;
        FlowLayoutPanel timeFlow;
        

        SuffixTextField maxValueInput;
        SuffixTextField minValueInput;
        SuffixTextField stepValueInput;


        Padding itemMargin = new Padding(0, Spacing, 0, Spacing);
        BadgeControl variableBadge;

        ComboBoxField modeCombo;
        TimePicker timeLimitPicker;
        ContextMenuStrip suggestionMenu;
        /// <summary>
        /// Parallel lists: slot i of extraReadings and of extraInputs refer to the same reading,
        /// and i is stored in the field's inner control Tag.
        /// </summary>
        List<ReadingItem> extraReadings = new List<ReadingItem>();
        List<SuffixTextField> extraInputs = new List<SuffixTextField>();

        public ParameterPage(PanelHost compatible, TransitionBase effect) : base(compatible, effect)
        {
        }

        /// <summary>
        /// Stacks, top to bottom: the variable badge, the min/max/step row, the range badge, the
        /// extra-readings row, the extra badge and the mode/time row. BuildControl runs with no
        /// experiment set.
        /// </summary>
        public override Control BuildControl()
        {

            var scrollPanel = ControlFactory.CreatePanel(10, 10, null);
            scrollPanel.AutoScroll = true;
            
            mainFlow= new FlowLayoutPanel() {
                FlowDirection = FlowDirection.TopDown,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Left = 20,
                BackColor =Theme.CanvasColor

            };
            // mainFlow grows and shrinks with its content, and the outer panel's AutoScroll adds
            // scrollbars when mainFlow outgrows it.
            scrollPanel.Controls.Add(mainFlow);
            variableBadge = ControlFactory.CreateLabel(StringTable.GetString0(), 10,10,100, 40);

            BadgeControl rangeBadge = ControlFactory.CreateLabel(StringTable.GetString570(), 10, 10, 100, 40);
            BadgeControl extraBadge = ControlFactory.CreateLabel(StringTable.GetString1145(), 10, 10, 100, 40);
            variableBadge.Margin=itemMargin;
            rangeBadge.Margin= itemMargin;
            mainFlow.Controls.Add(variableBadge);

            rangeFlow = new FlowLayoutPanel() {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,

                BackColor = Theme.CanvasColor,
                Margin=itemMargin
            };
            mainFlow.Controls.Add(rangeFlow);

            maxValueInput = ControlFactory.CreateInputField(StringTable.GetString1508(),260,80);
            minValueInput = ControlFactory.CreateInputField(StringTable.GetString1509(), 260, 80);
            stepValueInput = ControlFactory.CreateInputField(StringTable.GetString1510(), 260, 80);

            rangeFlow.Controls.Add(minValueInput);
            rangeFlow.Controls.Add(maxValueInput);
            rangeFlow.Controls.Add(stepValueInput);
            mainFlow.Controls.Add(rangeBadge);

            extraFlow = new FlowLayoutPanel() { FlowDirection = FlowDirection.LeftToRight, AutoSize = true
                , AutoSizeMode = AutoSizeMode.GrowAndShrink,
                BackColor = Theme.CanvasColor,
                Margin = itemMargin
            };
            mainFlow.Controls.Add(extraFlow);
            mainFlow.Controls.Add(extraBadge);
            timeFlow = new FlowLayoutPanel() { FlowDirection = FlowDirection.LeftToRight, AutoSize = true
                , AutoSizeMode = AutoSizeMode.GrowAndShrink, BackColor = Theme.CanvasColor
                , Margin = itemMargin
            };
            mainFlow.Controls.Add(timeFlow);

            // Two modes. Index 0 is the timed mode, because OnModeChanged shows the time picker
            // only for index 0.
            modeCombo = ControlFactory.CreateDropdown(StringTable.GetString1035(),new string[]{
                StringTable.GetString1511(),
                StringTable.GetString1512()
            },260,80,4);
            timeLimitPicker = ControlFactory.CreateDatePicker(StringTable.GetString1513(),260,80);
            timeFlow.Controls.Add(modeCombo);
            timeFlow.Controls.Add(timeLimitPicker);
            // The default index is set before OnModeChanged is attached. That handler uses
            // currentExperiment, which is still null at build time.
            modeCombo.InnerComboBox().SelectedIndex=0;
            timeLimitPicker.GetPicker().ValueChanged += OnTimeLimitChanged;
            modeCombo.InnerComboBox().SelectedIndexChanged += OnModeChanged;
            mainFlow.Resize += OnFlowResize;
            mainFlow.Resize += LayoutHelpers.StretchChildWidths;
            scrollPanel.Resize += LayoutHelpers.StretchMaximumWidths;

            minValueInput.InnerControl().TextChanged += OnRangeTextChanged;
            maxValueInput.InnerControl().TextChanged += OnRangeTextChanged;
            stepValueInput.InnerControl().TextChanged +=OnRangeTextChanged;
            // A single menu shared by all extra fields. Its Tag records the text box it is open
            // for.
            suggestionMenu=new ContextMenuStrip();
            suggestionMenu.Cursor = System.Windows.Forms.Cursors.Hand;
            return scrollPanel;
        }

        /// <summary>
        /// Index 0 shows the time picker and sets the session's IsTimed to true; any other index
        /// hides it and sets IsTimed to false.
        /// </summary>
        private void OnModeChanged(object sender, EventArgs e)
        {
            var com = sender as ComboBox;
            timeLimitPicker.Visible = com.SelectedIndex == 0;
            currentExperiment.LoadExperiment().GetGraph().IsTimed = timeLimitPicker.Visible;

        }

        /// <summary>
        /// Parses the picker text to seconds. Values under 10 put the text back to the stored
        /// TimeLimit; for example, 5 is reverted, while 90 sets TimeLimit to 90.
        /// </summary>
        private void OnTimeLimitChanged(object sender, EventArgs e)
        {
            var com = sender as DateTimePicker;
            int value = Convert.ToInt32( TimeExtensions.ParseDurationSeconds(com.Text)) ;
            if (value<10)
            {
                com.Text = TimeExtensions.ToClockText( currentExperiment.LoadExperiment().GetGraph().TimeLimit.ToString());
                return;
            }
            currentExperiment.LoadExperiment().GetGraph().TimeLimit = value;
        }

        private void OnFlowResize(object sender, EventArgs e)
        {
            // Caps the range row at the page width minus twice its left offset, so its fields
            // wrap. For example, 800 - 2 × 3 = 794.
            rangeFlow.MaximumSize = new Size(rootControl.Width - rangeFlow.Left*2, 0);
        }
        public override void LoadContent()
        {
            // Returns with the fields unchanged when no experiment is set.
            if (currentExperiment == null)
            {
                return;
            }
            SweepTable sweep = currentExperiment.LoadExperiment().GetTable();
            // Only the sweep's first variable is edited on this page.
            ReadingItem temp = sweep.GetFirstVariable();
            variableBadge.Text=temp.FormatLabel(StringTable.GetString1488()) ;
            variableBadge.Invalidate();

            minValueInput.Text = StringTable.GetString1514() + temp.Key;
            maxValueInput.Text = StringTable.GetString1515() + temp.Key;
            stepValueInput.Text = StringTable.GetString1516() + temp.Key;

            minValueInput.SuffixText(temp.Unit);
            maxValueInput.SuffixText(temp.Unit);
            stepValueInput.SuffixText(temp.Unit);

            // Assigning these texts raises OnRangeTextChanged, which validates the loaded values
            // and stores them back into the sweep.
            minValueInput.InnerControl().Text= sweep.GetMinValue().ToString() ;
            maxValueInput.InnerControl().Text= sweep.GetMaxValue().ToString() ;
            stepValueInput.InnerControl().Text= sweep.GetStepValue().ToString() ;

            timeLimitPicker.GetPicker().Text = TimeExtensions.ToClockText(currentExperiment.LoadExperiment().GetGraph().TimeLimit.ToString());

            RefreshExtraInputs();
        }

         /// <summary>
         /// Bounds come from the session's variable of the same key when VariableNames contains it,
         /// otherwise 0 to float.MaxValue. Minimum is checked against [lower, upper], maximum
         /// against [the sweep's stored minimum, upper] and step against [0, upper]. For example,
         /// with lower 20, typing 10 into the minimum field gives the below-minimum message and the
         /// sweep is left unchanged.
         /// </summary>
         void OnRangeTextChanged(object sender,EventArgs e)
        {
            var sa = sender as Control;

            SweepTable sweep = currentExperiment.LoadExperiment().GetTable();
            ReadingItem firstVariable=sweep.GetFirstVariable();
            ExperimentSession session = currentExperiment.LoadExperiment().GetGraph();
            float lower = 0;
            float upper =float.MaxValue;
            if (session.VariableNames.Contains(firstVariable.Key))
            {
                var chy =session.GetVariable(firstVariable.Key);
                lower = chy.Min;
                upper= chy.Max;
            }

            if (sa.Equals(minValueInput.InnerControl()))
            {
                string realm = Validate(sa.Text, true, lower, upper);
                bool hasError = !string.IsNullOrEmpty(realm);
                minValueInput.HasError(hasError);
                minValueInput.HelperText(realm);
                if (!hasError)
                {
                    sweep.SetMinValue(Convert.ToSingle(sa.Text));
                }

            }else if (sa.Equals(maxValueInput.InnerControl()))
            {
                string realm = Validate(sa.Text, true, sweep.GetMinValue(), upper);
                bool hasError = !string.IsNullOrEmpty(realm);
                maxValueInput.HasError(hasError);
                maxValueInput.HelperText(realm);
                if (!hasError)
                {
                    sweep.SetMaxValue(Convert.ToSingle(sa.Text));
                }

            }
            else if (sa.Equals(stepValueInput.InnerControl()))
            {
                string realm = Validate(sa.Text, true, 0f, upper);
                bool hasError = !string.IsNullOrEmpty(realm);
                stepValueInput.HasError(hasError);
                stepValueInput.HelperText(realm);
                if (!hasError)
                {
                    sweep.SetStepValue(Convert.ToSingle(sa.Text));
                }
            }
        }

        /// <summary>
        /// Checks run in order: parse, then negative (only when w is true), then below min, then
        /// above max, and the first failure's message is returned. Callers treat a null or empty
        /// result as valid. For example, "-3" gets the negative message before the min check.
        /// </summary>
        string Validate(string q,bool w=true,float min= float.MinValue,float max=float.MaxValue)
        {
            if (!float.TryParse(q,out float value))
            {
                return StringTable.GetString1517();
            }
            if (w&&value<0)
            {
                return StringTable.GetString1518();
            }
            if (value<min)
            {
                return StringTable.GetString1519()+min.ToString();  
            }
            if (value>max)
            {
                return StringTable.GetString1520() + max.ToString();
            }

            return StringTable.GetString0();
        }
        /// <summary>
        /// Walks Variables and gives a field to each reading whose key is not in VariableNames,
        /// counting them with fle. A field is created only when fle passes the existing slots;
        /// otherwise the slot is reused. Slots beyond the last one used are hidden. For example, 3
        /// slots from a previous experiment and 1 extra reading now leave slot 0 shown and slots 1
        /// and 2 hidden.
        /// </summary>
        void RefreshExtraInputs()
        {
            ExperimentSession jfp = currentExperiment.LoadExperiment().GetGraph();
            int fle = -1;
            foreach (ReadingItem fff in jfp.Variables.Values)
            {
                if (!jfp.VariableNames.Contains( fff.Key))
                {
                    fle++;
                    if (extraReadings.Count - 1 < fle)
                    {
                        var jyen = ControlFactory.CreateInputField(StringTable.GetString1521(),260,80);
                        extraFlow.Controls.Add(jyen);
                        extraInputs.Add(jyen);
                        // The slot index is stored in Tag so the shared handlers can find the
                        // matching reading and field.
                        jyen.InnerControl().Tag = fle;
                        jyen.InnerControl().TextChanged += OnExtraValueChanged;
                        extraReadings.Add(fff);
                    }
                    extraReadings[fle]= fff;
                    extraInputs[fle].Text = fff.Name;
                    extraInputs[fle].SuffixText(fff.Unit);
                    // Setting this text raises OnExtraValueChanged, which validates the reading's
                    // current value.
                    extraInputs[fle].InnerControl().Text=fff.Value.ToString();
                    extraInputs[fle].Visible=true;
                    extraInputs[fle].InnerTextBox().Click += OnExtraInputClick;

                }
                
            }

            for (int qwe = fle + 1;qwe<extraReadings.Count;qwe++)
            {
                extraInputs[qwe].Visible = false;
            }
            // The minimum size is cleared first so GetPreferredSize measures the row without the
            // old minimum, and the row's minimum height is then set to that preferred height.
            extraFlow.MinimumSize = Size.Empty;
            extraFlow.MinimumSize = new Size(0, extraFlow.GetPreferredSize(mainFlow.MaximumSize).Height);
        }
        /// <summary>
        /// offers known constants for the clicked reading
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnExtraInputClick(object sender,EventArgs e)
        {

            var cr= sender as TextBox;
            // The clicked text box must carry its slot index in Tag.
            int index = (int)cr.Tag;
            ExperimentSession session = currentExperiment.LoadExperiment().GetGraph();
            ReadingItem temp = extraReadings[index];
            // Constants are looked up by the reading's group and unit. With none, no menu opens.
            var mp = ExperimentConstants.GetConstants(temp.Group,temp.Unit);
            if (mp.Count == 0)
            {
                return;
            }
            // Clicking the box that the menu is already open for only clears the marker, so
            // alternate clicks open and close the suggestions.
            if (cr.Equals(suggestionMenu.Tag))
            {
                suggestionMenu.Tag = null;
                return;
            }
            suggestionMenu.Items.Clear();
            foreach (var jie in mp.Keys)
            {
                var el = new ToolStripButton(jie + StringTable.GetString1522() + mp[jie].ToString());
                el.Tag = mp[jie];
                // Picking a constant writes it into the box, which raises OnExtraValueChanged. It
                // then places the caret at the end and clears the menu's owner.
                el.Click += (rd, fef) =>
                {
                    var son = (rd as ToolStripButton);
                    cr.Text = son.Tag.ToString();
                    cr.Focus();
                    cr.Select(cr.Text.Length, 0);
                    suggestionMenu.Tag= null;
                };
                suggestionMenu.Items.Add(el);
            }
            if (suggestionMenu.Items.Count == 0)
            {
                return;
            }
            // Opens just below the box and records the box as the menu's owner.
            suggestionMenu.Show(cr, new System.Drawing.Point(0, cr.Height));
            suggestionMenu.Tag=cr;

        }

        /// <summary>
        /// Accepts any non-negative number up to float.MaxValue and writes it straight into the
        /// reading's Value. Invalid text shows helper text and leaves Value unchanged.
        /// </summary>
        private void OnExtraValueChanged(object sender,EventArgs e)
        {
            var innerControl = sender as Control;
            int index = (int)innerControl.Tag;
            ExperimentSession session = currentExperiment.LoadExperiment().GetGraph();
            var el = extraReadings[index];
            var field = extraInputs[index];
            var inputText = innerControl.Text;
            string back = Validate(inputText, max: float.MaxValue);
            bool hasError = !string.IsNullOrEmpty(back);
            //prompt
            field.HasError(hasError);
            field.HelperText(back);
            if (!hasError)
            {
                el.Value = Convert.ToSingle(inputText);
            }

        }
    }
}

namespace App.Controls
{
    /// <summary>
    /// Holds the experiment chosen in the view. Each layout runs LoadContent afterwards, so pages
    /// refresh from whatever experiment was set last, and LoadContent implementations must handle a
    /// null experiment.
    /// </summary>
    internal abstract class PageBase : ScreenBase
    {
        protected ExperimentDefinition currentExperiment;
        public abstract void LoadContent();
        public ExperimentDefinition GetCurrentExperiment()
        {
            return currentExperiment;
        }
        public void SetCurrentExperiment(ExperimentDefinition experiment)
        {
            this.currentExperiment = experiment;
        }
        public PageBase(PanelHost compatible, TransitionBase effect) : base(compatible, effect)
        {
        }

        public override void LayoutRootControl()
        {
            base.LayoutRootControl();
            LoadContent();
        }
    }
}
namespace App.Experiments
{
    /// <summary>
    /// Shows the experiment's report in a browser. It starts with empty HTML and is filled in by
    /// LoadContent.
    /// </summary>
    internal class DocumentPage : PageBase
    {
        public DocumentPage(PanelHost compatible, TransitionBase effect) : base(compatible, effect)
        {
        }

        public override Control BuildControl()
        {
            System.Windows.Forms.WebBrowser z = ControlFactory.CreateBrowser(true);
            ControlFactory.SetBrowserHtml(z, StringTable.GetString0(), StringTable.GetString0(), StringTable.GetString0());
            return z;
        }
        public override void LoadContent()
        {
            // The cast depends on BuildControl having returned a WebBrowser as the root control.
            var browser = (System.Windows.Forms.WebBrowser)rootControl;
            if (currentExperiment == null)
            {
                return;
            }
            // BuildReport is called with false for the experiment's report HTML.
            ControlFactory.SetBrowserHtml(browser, ControlFactory.BuildReport(currentExperiment, false), StringTable.GetString0(), StringTable.GetString0());
        }
    }
}
