/*
 * Builds a two-column lessons screen. The left column is a fixed-width sidebar with an accordion
 * of experiments grouped by catalog category. The right column holds a title label, a three-tab
 * bar and a host panel for three views. BuildControl must run before OnActivated, because the
 * catalog, the accordion and the views are only created along its path. Clicking a list item goes
 * through UpdatePanelString, which records the chosen key and experiment and opens the active
 * view. Clicking a tab goes through ChangeVisualization, which picks the view that matches the
 * selected label. Each view reports score changes to OnScoreChanged, which refreshes the check
 * mark of the selected item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using App.Experiments;
using App.Text;
using Acoustics.Charting;
using Controls;
using Experiments;

namespace App.Controls
{
    /// <summary>
    /// A page listing the experiments by category next to the selected experiment.
    /// </summary>
    class LessonListPage : ScreenBase
    {

        /** The accordion listing all experiments. */
        private Accordion _contentView;

        /** The label of the visualization. */
        private Label _nameLabel;

        /** the segmented bar to switch visualization types. */
        private SegmentedBar _contentTypePanel;

        /** The panel for visualizations. */
        private Panel _visualizationPanel;

        /** All views of an experiment. */
        private SimulationView _scn0;
        /// <summary>
        /// _scn0, _scn1 and _scn2 are the web page, image slider and quiz views built in
        /// CreateContentArea. ChangeVisualization maps the theory, exploration and quiz tab labels
        /// to them in that order.
        /// </summary>
        private SimulationView _scn1;
        private SimulationView _scn2;

        /** The view currently shown. */
        private SimulationView _activeScn;

        /** The selected experiment. */
        private ApparatusDefinition _currentApparatus;

        /** The catalog of all experiments. */
        private ApparatusCatalog _catalog;

        /** the current experiment name. */
        private string currentKey = StringTable.GetString0();

        /** A page where experiments can be chosen.
         */
        public LessonListPage(PanelHost _parent, TransitionBase _slide) : base(_parent, _slide)
        {
        }

        /**
         * Create the content panel.
         */
        public override Control BuildControl()
        {
            // The root gets exactly two children, sidebar first and content area second, so the
            // horizontal layout places the list on the left.
            Panel _panel = new Panel()
            {
                BackColor = Color.Green,
                Top = 0,
                Left = 0,
                Margin = new Padding(0),
                Padding = new Padding(0)
            };
            // The catalog must exist before CreateSidebar runs, because CreateAccordion walks its
            // categories to build the sections.
            this._catalog = new ApparatusCatalog(AppConfig.SettingsFilePath, StringTable.CatalogFileName());
            _panel.Controls.Add(this.CreateSidebar());
            _panel.Controls.Add(this.CreateContentArea());
            LayoutHelpers.LayoutChildrenHorizontally(_panel);

            /* finally reposition the panels. */
            _panel.Resize += LayoutHelpers.StretchChildHeights;
            // Multicast handlers run in subscription order, so heights are stretched before the
            // remaining width is fitted.
            _panel.Resize += LayoutHelpers.FitWidthToRemaining;

            /* and package this all up. */
            return _panel;
        }

        /**
         * When the page is shown.
         */
        public override void OnActivated()
        {
            base.OnActivated();
            // Sets the menu's blank item to the lessons title and repaints it at once.
            this.host2.Menu.BlankItem.SetText(StringTable.LessonsTitle());
            this.host2.Menu.BlankItem.Refresh();
            this.host2.Menu.ApplyVisibility(new string[] { StringTable.GetString263() });
            // _activeScn stays null until the first experiment is opened. On the first activation
            // the first section is expanded and its first item activated. That item was built with
            // UpdatePanelString as its handler. This relies on the catalog holding at least one
            // category with at least one experiment. Later activations keep the previous
            // selection.
            if (this._activeScn == null)
            {
                this._contentView.Sections[0].Toggle();
                this._contentView.Sections[0].Items[0].OnActivate();
            }
        }

        /**
         * Creates the sidebar with the experiment list.
         */
        private Control CreateSidebar()
        {
            // Sidebar, header and scroller all share the 270 pixel width. The header keeps its 40
            // pixel height, while the scroller's height is adjusted by the sidebar's resize
            // handler.
            Panel _sidebar = new Panel()
            {
                Width = 270,
                Left = 0,
                Top = 0,
                Padding = new Padding(0),
                Margin = new Padding(0),
                BackColor = Theme.CanvasAltColor,
                AutoScrollMargin = new Size(0, 0),
                AutoScrollPosition = new Point(0)
            };
            Panel _header = new Panel()
            {
                Left = 0,
                Top = 0,
                Margin = new Padding(0),
                Padding = new Padding(0),
                Height = 40,
                BackColor = Theme.PrimaryColor,
                Width = 270
            };
            Panel _scroller = new Panel()
            {
                Left = 0,
                Top = 0,
                Margin = new Padding(0),
                Padding = new Padding(0),
                Height = 40,
                BackColor = Theme.CanvasAltColor,
                Width = 270
            };
            // The order of adding matters for LayoutChildrenVertically: the header sits above the
            // scroller.
            _sidebar.Controls.Add(_header);
            _sidebar.Controls.Add(_scroller);

            /* only scroll vertically. */
            _scroller.AutoScroll = true;
            // AutoScroll is switched on first, then the horizontal bar is hidden, capped at zero
            // and disabled, leaving only vertical scrolling.
            _scroller.HorizontalScroll.Visible = false;
            _scroller.HorizontalScroll.Maximum = 0;
            _scroller.HorizontalScroll.Enabled = false;
            _scroller.VerticalScroll.Visible = true;

            /* add the experiment list. */
            this._contentView = this.CreateAccordion();
            // The accordion renders its own control; only that control is placed in the scroller,
            // and its background is matched to the sidebar.
            Control _view = this._contentView.RenderView();
            _view.BackColor = Theme.CanvasAltColor;
            _scroller.Controls.Add(_view);

            /* update reposition of items after panel height. */
            LayoutHelpers.LayoutChildrenVertically(_sidebar);
            _sidebar.Resize += LayoutHelpers.FitHeightToRemaining;
            // The scroller always has the accordion view as its single child, which
            // AdjustScrollContent relies on.
            _scroller.Resize += this.AdjustScrollContent;
            return _sidebar;
        }

        /**
         * Keeps the scrolled content taller than its panel.
         */
        private void AdjustScrollContent(Object sender, EventArgs args)
        {
            // Only subscribed to the sidebar's scroller, so the sender is that Panel. With no
            // child yet, there is nothing to size.
            Panel _scroller = sender as Panel;
            if (_scroller.Controls.Count == 0)
            {
                return;
            }
            // The content is forced 100 pixels taller than the panel so the vertical bar stays
            // usable. For example, a scroller 500 high gives the list a minimum height of 600.
            _scroller.Controls[0].MinimumSize = new Size(0, _scroller.Height + 100);
            _scroller.AutoScroll = true;
        }

        /**
         * Creates the accordion with one section per category.
         */
        private Accordion CreateAccordion()
        {
            List<Section> _sections = new List<Section>();
            // One section per key, in the order the catalog's category map yields its keys.
            foreach (string _category in this._catalog.ApparatusByCategory.Keys)
            {
                Section _section = this.CreateSection(_category, this._catalog.ApparatusByCategory[_category]);
                _sections.Add(_section);
            }
            return new Accordion(_sections);
        }

        /**
         * Creates the section of one category.
         */
        private Section CreateSection(string _category, List<ApparatusDefinition> _experiments)
        {
            List<SectionItem> _items = new List<SectionItem>();
            foreach (ApparatusDefinition _experiment in _experiments)
            {
                // An item counts as done when its stored score equals ReadingSession.MaxDigits.
                // UpdateSelectedItem uses the same test, so the two must change together.
                bool _done = ScoreCache.GetInstance().GetScore(AppConfig.GetUserId(), _experiment.Name) == ReadingSession.MaxDigits;
                // The experiment's Name becomes the item key that UpdatePanelString compares and
                // passes to FindApparatus. DisplayName is the shown text.
                _items.Add(new ImageTextButton(_experiment.Name, _experiment.DisplayName, AppConfig.CheckMarkImage(),
                    _done, this.UpdatePanelString, StringTable.GetString0()));
            }
            // The section header uses the up and down arrow images for its expanded and collapsed
            // states.
            Section _section = new Section(new SelectableButton(_category, AppConfig.ArrowUpImage(), AppConfig.ArrowDownImage()), _items);
            _section.AccentColor = Theme.DarkCanvasColor;
            _section.Level = 1;
            return _section;
        }

        /**
         * Creates the area showing the selected experiment.
         */
        private Control CreateContentArea()
        {
            Panel _area = ControlFactory.CreatePanel(10, 10, null);
            _area.BackColor = Theme.CanvasColor;
            // A 40 pixel strip whose label fills it through Dock after being added.
            Panel _labelPanel = ControlFactory.CreatePanel(10, 40, null);
            _labelPanel.BackColor = Theme.PrimaryColor;
            this._nameLabel = new Label()
            {
                TextAlign = ContentAlignment.MiddleCenter,
                Font = Theme.MediumFont(true),
                AutoSize = false,
                ForeColor = System.Drawing.Color.White,
                Text = StringTable.GetString0()
            };
            _labelPanel.Controls.Add(_nameLabel);
            _nameLabel.Dock = DockStyle.Fill;

            /* create the switch type header. */
            this._contentTypePanel = ControlFactory.CreateTrackBar(460, 32);
            // The order of the tabs fixes their indexes: UpdatePanelString selects index 0 to get
            // the theory view.
            this._contentTypePanel.Items.Add(StringTable.TheoryTabLabel());
            this._contentTypePanel.Items.Add(StringTable.ExplorationTabLabel());
            this._contentTypePanel.Items.Add(StringTable.QuizTabLabel());
            // Centers the bar vertically in the 40 pixel strip. For a height of 32 this gives (40
            // - 32) / 2 = 4.
            _contentTypePanel.Top = (40 - _contentTypePanel.Height) / 2;
            Panel _switchPanel = new Panel() {
                Height = 40,
            };
            _switchPanel.Controls.Add(_contentTypePanel);

            /* add a listener. */
            _contentTypePanel.MouseClick += this.ChangeVisualization;

            /* container for all views. */
            this._visualizationPanel = ControlFactory.CreatePanel(10, 10, null);
            this._visualizationPanel.BackColor = Theme.CanvasColor;

            /* adjust the content param. */
            this._visualizationPanel.Resize += LayoutHelpers.StretchChildWidths;
            // Every view panel added here is stretched to the full width and height of the
            // visualization panel.
            this._visualizationPanel.Resize += LayoutHelpers.StretchChildHeights;

            /* assemble the area. */
            _area.Controls.Add(_labelPanel);
            _area.Controls.Add(_switchPanel);
            _area.Controls.Add(this._visualizationPanel);
            LayoutHelpers.LayoutChildrenVertically(_area);

            /* update reposition of items after panel size. */
            _switchPanel.Resize += LayoutHelpers.CenterFirstHorizontally;
            _area.Resize += LayoutHelpers.StretchChildWidths;
            _area.Resize += LayoutHelpers.FitHeightToRemaining;

            /* Create the visualizations. */
            PanelHost scnParam = new PanelHost(this._visualizationPanel);
            TransitionBase scnSlide = new SlideEffect2(1, TransitionBase.SlidePath.Horizontal, 45f);
            this._scn0 = new WebBrowserPage(scnParam, scnSlide, this.OnScoreChanged);
            this._scn1 = new ImageSliderPanel(scnParam, scnSlide, this.OnScoreChanged);
            this._scn2 = new QuizPanel(scnParam, scnSlide, this.OnScoreChanged);
            return _area;
        }

        /**
         * Shows the chosen experiment.
         */
        private void UpdatePanelString(Object sender, EventArgs args)
        {
            ImageTextButton _caller = sender as ImageTextButton;
            // The label is updated even when the same item is clicked again.
            this._nameLabel.Text = _caller.CodeText;
            // Re-clicking the current experiment stops here, so its view is not reopened or reset.
            if (_caller.Key.Equals(this.currentKey))
            {
                return;
            }
            this.currentKey = _caller.Key;

            /* look up the experiment. */
            this._currentApparatus = this._catalog.FindApparatus(this.currentKey);
            // No view has been opened yet, so the theory tab is forced and ChangeVisualization is
            // called directly. That call opens the theory view with the experiment just found.
            if (this._activeScn == null)
            {
                this._contentTypePanel.SelectedIndex = 0;
                this.ChangeVisualization(this._contentTypePanel, null);
                return;
            }
            // Otherwise the current tab is kept. The experiment is set before Open so the view
            // shows the new one.
            this._activeScn.SetCurrentItem(this._currentApparatus);
            this._activeScn.Open();
        }

        /**
         * Switches between the views.
         */
        private void ChangeVisualization(Object sender, EventArgs args)
        {
            SimulationView _previous = this._activeScn;
            // Any label other than theory or exploration falls through to the quiz view.
            if (this._contentTypePanel.SelectedItem.Equals(StringTable.TheoryTabLabel()))
            {
                this._activeScn = this._scn0;
            }
            else if (this._contentTypePanel.SelectedItem.Equals(StringTable.ExplorationTabLabel()))
            {
                this._activeScn = this._scn1;
            }
            else
            {
                this._activeScn = this._scn2;
            }
            // Clicking the already selected tab yields the same view, which is left as it is
            // instead of being reopened.
            if ((object)_previous == (object)this._activeScn)
            {
                return;
            }

            /* show the new active view. */
            this._activeScn.SetCurrentItem(this._currentApparatus);
            this._activeScn.Open();
        }

        /**
         * When a score has changed.
         */
        private void OnScoreChanged(Object sender, EventArgs args)
        {
            // The event arguments are ignored; the quiz calls this with nulls.
            this.UpdateSelectedItem();
        }

        /**
         * Marks the selected experiment as done or not.
         */
        private void UpdateSelectedItem()
        {
            // Reads the score for currentKey. This assumes the accordion's selected item belongs
            // to that same key.
            bool _done = ScoreCache.GetInstance().GetScore(AppConfig.GetUserId(), this.currentKey) == ReadingSession.MaxDigits;
            ImageTextButton _item = this._contentView.SelectedItem as ImageTextButton;
            _item.SetChecked(_done);
            _item.Refresh();
        }

    }

}
