/*
 * Table step page that shows the experiment's data table in a grid and writes valid edits back to
 * it. Grid column indexes are one higher than table column indexes, so each edit is shifted by one
 * before it reaches the table. The page also counts each timer tick while it is open and locks its
 * grid once the session finishes.
 */
using System.Windows.Forms;
using Acoustics.Charting;
using App.Text;
using Controls;

namespace App.Experiments
{
    class TableView : App.Controls.BasePage
    {
        private DataGridView grid;
        private ExperimentDefinition experiment;
        private ExperimentBase lab;
        public TableView(PanelHost host, TransitionBase transition, ExperimentDefinition definition) : base(host, transition, definition)
        {
            experiment = definition;
            lab = definition.LoadExperiment();
            grid.DataSource = lab.GetTable().ToDataTable();

        }

        public override Control BuildControl()
        {
            var panel = ControlFactory.CreatePanel(10, 10, null);
            panel.BackColor = Theme.CanvasColor;
            grid = ControlFactory.CreateGrid(100, 60, false, false);
            grid.Left = 20;
            grid.Top = 20;
            grid.CellValueChanged += this.OnCellValueChanged;
            panel.Controls.Add(grid);
            panel.Resize += LayoutHelpers.StretchChildWidths;
            panel.Resize += LayoutHelpers.FitHeightToRemaining;
            return panel;
        }

        /// <summary>
        /// Grid column 3 maps to table column 2. Blank input is ignored; text that does not parse
        /// as a float is replaced by the table's stored value, so the grid never holds a value the
        /// table lacks.
        /// </summary>
        private void OnCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            var row = e.RowIndex;
            var column = e.ColumnIndex;
            var text = grid.Rows[row].Cells[column].Value?.ToString();
            if (string.IsNullOrEmpty(text)) return;
            if (!float.TryParse(text, out var value))
            {
                grid.Rows[row].Cells[column].Value = lab.GetTable().GetValueText(column - 1, row);
                return;
            }
            lab.GetTable().SetValue(column - 1, row, value);
        }

        public override void ReloadContent() 
        {
            // Called by Finish, so the data can no longer be edited afterwards.
            grid.Enabled = false;
        }

        /// <summary>
        /// Runs on each one-second timer tick while this page is selected, adding one to the entry
        /// keyed by the table step's label.
        /// </summary>
        public override void InitializeContent()
        {
            var counts = (experiment.LoadExperiment().GetGraph().NotCounts);
            counts[StringTable.GetString439()]+=1;
        }
    }
}
