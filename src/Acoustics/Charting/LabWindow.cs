/*
 * Hosts a full-screen experiment session: a side menu, a step bar and a content area in which five
 * pages share one host and one slide transition. The step bar's selected index picks the page to
 * open, so step items and the pages list stay in the same order. A one-second timer counts elapsed
 * time, refreshes the current page on each tick and, for timed experiments, counts down to an
 * automatic Finish. Finish locks the session and adds a fifth step that opens the result page.
 * Closing the form stops the timer, deactivates every page and notifies the caller.
 */
using ScienceVirtualLab;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using App.Text;
using Controls;

namespace Acoustics.Charting
{
    internal partial class LabWindow
    {
        private ExperimentDefinition experiment;
        private Form form;
        private string title;
        private EventHandler closedHandler;
        /// <summary>
        /// Passed to the result page, which calls it with the experiment title and the built
        /// report.
        /// </summary>
        private Action<string, ExperimentReport> resultHandler;
        private Panel menuPanel;
        private Panel processPanel;
        private SegmentedBar stepBar;
        private Panel contentPanel;
        private Timer timer;
        private List<App.Controls.BasePage> pages;
        private IMenuEntry submitItem;
        private IMenuEntry timerItem;
        /// <summary>
        /// Created on the first calculator click and reused afterwards; its window is disposed when
        /// the form closes.
        /// </summary>
        private ExpressionWrapper calculator;
        /// <summary>
        /// Caches are cleared before the experiment file is loaded. If the access check fails, the
        /// constructor returns before BuildForm, so no form is built.
        /// </summary>
        public LabWindow(ExperimentDefinition definition, string windowTitle, EventHandler onClosed,
            Action<string, ExperimentReport> onResult, bool withDetails)
        {
            definition.ClearCaches();
            experiment = definition;
            title = windowTitle;
            closedHandler = onClosed;
            resultHandler = onResult;
            showDetails = withDetails;
            definition.LoadExperiment().LoadFile();
            if (!AppConfig.CanAccess(definition)) return;
            BuildForm();
        }

        public void Show()
        {
            form.Show();
        }

        bool showDetails = true;
        const int MenuWidth = 200;
        private void BuildForm()
        {
            form = new Form()
            {
                StartPosition = FormStartPosition.CenterScreen,
                WindowState = FormWindowState.Maximized,
                BackColor = ControlPaint.Dark(Theme.CanvasColor),
                Text = title,
                Icon = AppConfig.GetIcon(),
                ShowIcon = true,
                MinimumSize = new Size(Theme.LayoutWidth, Theme.LayoutHeight)
            };
            // The initial sizes of the menu and content panels are placeholders; the resize
            // handlers attached below set the real dimensions.
            menuPanel = new Panel()
            {
                Width = 10, Height = SideMenu.GetMenuHeight(),
                Top = 0, Left = 0,
                Margin = new Padding(0),
                Padding = new Padding(0),
                BackColor = Theme.DarkPrimaryColor
            };
            contentPanel = new Panel()
            {
                Width = 20, Height = 10, 
                Left = 0, Top = 2,
                Margin = new Padding(0),
                Padding = new Padding(0),
                BackColor = Theme.CanvasColor
            };
            /// Step bar
            int barWidth = 500, barHeight = 32;
            stepBar = new SegmentedBar()
            {
                SelectedColor = Theme.HighlightColor,
                ItemColor = Theme.BorderColor,
                Cursor = System.Windows.Forms.Cursors.Hand,
                Margin = new Padding(0),
                Left = 0, Top = 0
            };
            stepBar.Width = barWidth;
            stepBar.Height = barHeight;
            // Half the height, so the 32-pixel bar gets fully rounded ends.
            stepBar.CornerRadius = (stepBar.Height / 2);
            stepBar.Font = Theme.MediumFont(true);
            // Only four steps are shown at first; the fifth page is reachable only after Finish
            // adds a fifth item.
            stepBar.Items.Add(StringTable.GetString438());
            stepBar.Items.Add(StringTable.GetString439());
            stepBar.Items.Add(StringTable.GetString440());
            stepBar.Items.Add(StringTable.GetString441());
            stepBar.MouseClick += OnStepClicked;
            /// Process panel
            processPanel = ControlFactory.CreatePanel(100, barHeight + 12, null);
            processPanel.BackColor = Theme.CanvasColor;
            processPanel.Resize += LayoutHelpers.CenterFirstHorizontally;
            processPanel.Resize += LayoutHelpers.CenterFirstVertically;
            processPanel.Controls.Add(stepBar);
            /// Add controls
            form.Controls.Add(menuPanel);
            form.Controls.Add(processPanel);
            form.Controls.Add(contentPanel);
            // Stacks menu, step bar and content from top to bottom in the order they were added.
            LayoutHelpers.LayoutChildrenVertically(form);
            BuildMenu();
            /// Step components
            var host = new PanelHost(contentPanel);
            var transition = ScreenBase.CreateSlideTransition(1);
            var parameterView = new App.Experiments.ParameterView(host, transition, experiment);
            var tableView = new App.Experiments.TableView(host, transition, experiment);
            var graphPanel = new App.Experiments.GraphEditorPanel(host, transition, experiment);
            var quizView = new App.Experiments.QuizView(host, transition, experiment);
            var resultView = new App.Experiments.ResultView(host, transition, experiment, resultHandler, showDetails);
            // The order must match the step bar items, because OnStepClicked and OnTimerTick index
            // this list by stepBar.SelectedIndex.
            pages = new List<App.Controls.BasePage>();
            pages.Add(parameterView);
            pages.Add(tableView);
            pages.Add(graphPanel);
            pages.Add(quizView);
            pages.Add(resultView);

            /// Resizing panels
            form.Resize += LayoutHelpers.StretchChildWidths;
            form.Resize += LayoutHelpers.FitHeightToRemaining;
            menuPanel.Resize += LayoutHelpers.StretchChildWidths;
            contentPanel.Resize += LayoutHelpers.StretchChildWidths;
            contentPanel.Resize += LayoutHelpers.StretchChildHeights;

            /// Clean up when the form is closed
            form.FormClosed += OnFormClosed;
            form.Load += OnFormLoad;

            /// Counter
            timer = new Timer { Interval = 1000 };
            timer.Tick += OnTimerTick;

            /// Reset elapsed time
            experiment.LoadExperiment().GetGraph().ElapsedTime = 0;
        }

        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            // Order matters: the timer is stopped first so no tick can touch pages while they are
            // being deactivated.
            if (timer != null)
            {
                timer.Enabled = false;
                timer.Dispose();
            }
            foreach (var page in pages)
                page.OnDeactivated();
            if (calculator != null) calculator.Inner.DisposeWindow();
            closedHandler(sender, e);
            var control = sender as Control;
            control.Dispose();
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            // The timer is paused while a tick is processed and restarted only at the end, so
            // ticks never overlap. After Finish it is not restarted.
            timer.Enabled = false;
            var session = experiment.LoadExperiment().GetGraph();
            session.ElapsedTime = session.ElapsedTime + 1;
            // Each second the selected page is told to refresh; for the table page this adds one
            // to its entry in NotCounts.
            pages[stepBar.SelectedIndex].InitializeContent();
            if (experiment.LoadExperiment().GetGraph().IsTimed)
            {
                var remaining = experiment.LoadExperiment().GetGraph().RemainingTime();
                timerItem.SetText(TimeExtensions.ToClockText(remaining.ToString() ?? StringTable.GetString0()));
                timerItem.Redraw();
                // A countdown that reaches zero ends the session as if submit had been confirmed.
                if (remaining == 0) Finish();
                else timer.Enabled = true;
            }
            else
            {
                timer.Enabled = true;
            }
        }

        private void OnFormLoad(object sender, EventArgs e)
        {
            // Setting the index does not open a page by itself, so the step handler is called
            // directly to show the first page.
            stepBar.SelectedIndex = 0;
            OnStepClicked(stepBar, null);
            timer.Enabled = true;
            // The countdown entry is shown only for timed experiments.
            timerItem.SetVisible(experiment.LoadExperiment().GetGraph().IsTimed);
        }

        private void BuildMenu()
        {
            var menu = new SideMenu(Theme.DarkPrimaryColor);
            // RotateFlip changes the image in place, so the rotation is applied to a cloned copy
            // of the resource.
            var backIcon = (Image) ScienceVirtualLab.Properties.Resources.forward.Clone();
            var calculatorIcon = ScienceVirtualLab.Properties.Resources.calculator;
            var submitIcon = ScienceVirtualLab.Properties.Resources.submit;
            var instructionIcon = ScienceVirtualLab.Properties.Resources.instruction;
            backIcon.RotateFlip(RotateFlipType.Rotate180FlipNone);
            var backItem = ControlFactory.CreateItem(StringTable.GetString0(), backIcon, Lib.ItemAlignment.Left, StringTable.GetString0());
            var calculatorItem = ControlFactory.CreateItem(StringTable.GetString0(), calculatorIcon, Lib.ItemAlignment.Left, StringTable.GetString442());
            var instructionItem = ControlFactory.CreateItem(StringTable.GetString0(), instructionIcon, Lib.ItemAlignment.Left, StringTable.GetString443());
            submitItem = ControlFactory.CreateItem(StringTable.GetString444(), submitIcon, Lib.ItemAlignment.Left, StringTable.GetString0());
            submitItem.SetBackColor(Theme.WarmColor);
            submitItem.SetHoverColor(System.Windows.Forms.ControlPaint.Dark(Theme.WarmColor, 0.2f));
            submitItem.SetItemWidth(180);
            submitItem.SetItemWidth(220);
            var titleItem = ControlFactory.CreateAltItem(title, null, Lib.ItemAlignment.Center, StringTable.GetString0());
            var userItem = ControlFactory.CreateAltItem(AppConfig.GetCurrentUser().GetDisplayName(), 
                ImageExtensions.ApplyColorTint(ScienceVirtualLab.Properties.Resources.user, Color.White), Lib.ItemAlignment.Right, StringTable.GetString0());
            timerItem = ControlFactory.CreateAltItem(StringTable.GetString445(), ImageExtensions.ApplyColorTint(ScienceVirtualLab.Properties.Resources.timer, Color.White), Lib.ItemAlignment.Right, StringTable.GetString0());
            submitItem.AddClickHandler(OnSubmitClicked);
            calculatorItem.AddClickHandler(OnCalculatorClicked);
            instructionItem.AddClickHandler(OnInstructionsClicked);
            menu.AddEntry(backItem);
            menu.AddEntry(instructionItem);
            menu.AddEntry(calculatorItem);
            menu.AddEntry(submitItem);
            menu.AddEntry(titleItem);
            menu.AddEntry(timerItem);
            menu.AddEntry(userItem);
            menuPanel.Controls.Add(menu.GetControl());
            backItem.AddClickHandler(OnBackClicked);
        }

        /// <summary>
        /// Asks for confirmation; only the confirm button closes the form, and that runs
        /// OnFormClosed.
        /// </summary>
        private void OnBackClicked(object sender, EventArgs e)
        {
            /// Show confirmation modal
            var prompt = new ExportPrompt();
            prompt.Owner = this;
            prompt.Dialog = ControlFactory.CreateDialog();
            prompt.Dialog.SetWidthMode(NiceViews.ModalSize.SMALL);
            prompt.Dialog.SetHeightMode(NiceViews.ModalSize.MEDIUM);
            prompt.Dialog.AddLabel(StringTable.GetString446(), false, ContentAlignment.MiddleCenter, 1, 1, false, StringTable.GetString0());
            prompt.Dialog.InsertButton(StringTable.GetString447(), null, prompt.OnCloseClicked, ColorTranslator.ToHtml(Theme.WarmColor), StringTable.GetString291());
            prompt.Dialog.SetTitle(StringTable.GetString448());
            prompt.Dialog.AddButton(StringTable.GetString449(), null, prompt.OnDismissClicked, StringTable.GetString0(), StringTable.GetString0());
            prompt.Dialog.ShowDialog();
        }
        /// <summary>
        /// Holds the window and its dialog so the button handlers can reach both; as a nested class
        /// it can use the private form field.
        /// </summary>
        class ExportPrompt
        {
            public LabWindow Owner;
            public ModalDialog Dialog;
            public void OnCloseClicked(object sender, EventArgs e)
            {
                Dialog.Hide();
                Dialog.Close();
                // Hiding and closing the dialog first means the form is closed with no modal still
                // open over it.
                Owner.form.Close();
            }
            public void OnDismissClicked(object sender, EventArgs e)
            {
                Dialog.BeginClose();
            }
        }
        private void OnStepClicked(object sender, EventArgs e)
        {
            pages[stepBar.SelectedIndex].Open();
        }
        
        /// <summary>
        /// Same confirmation pattern as the back prompt, but confirming calls Finish instead of
        /// closing the form.
        /// </summary>
        private void OnSubmitClicked(object sender, EventArgs e)
        {
            var prompt = new ResetPrompt();
            prompt.Owner = this;
            prompt.Dialog = ControlFactory.CreateDialog();
            prompt.Dialog.SetWidthMode(NiceViews.ModalSize.SMALL);
            prompt.Dialog.SetHeightMode(NiceViews.ModalSize.MEDIUM);
            prompt.Dialog.SetTitle(StringTable.GetString444());
            prompt.Dialog.AddLabel(StringTable.GetString450(), false, ContentAlignment.MiddleCenter, 1, 1, false, StringTable.GetString0());
            prompt.Dialog.InsertButton(StringTable.GetString451(), null, prompt.OnConfirmReset, ColorTranslator.ToHtml(Theme.WarmColor), StringTable.GetString291());
            prompt.Dialog.AddButton(StringTable.GetString452(), null, prompt.OnCancelReset, StringTable.GetString0(), StringTable.GetString0());
            prompt.Dialog.ShowDialog();
        }
        class ResetPrompt
        {
            public ModalDialog Dialog;
            public LabWindow Owner;
            public void OnConfirmReset(object sender, EventArgs e)
            {
                Dialog.Hide();
                Dialog.Close();
                Owner.Finish();
            }
            public void OnCancelReset(object sender, EventArgs e)
            {
                Dialog.BeginClose();
            }
        }
        /// <summary>
        /// Disabling submit stops a second Finish from the menu; the flag on the graph is set
        /// before pages reload so they see the finished state.
        /// </summary>
        public void Finish()
        {
            submitItem.SetEnabled(false);
            experiment.LoadExperiment().GetGraph().IsDirty = true;
            // Each page reloads its content; the table page, for example, disables its grid.
            foreach (var page in pages) page.ReloadContent();
            // The added fifth item lines up with the result page at index 4, so selecting it and
            // calling the step handler opens the results.
            stepBar.Items.Add(StringTable.GetString453());
            // Stopping the timer here also covers a Finish started by the countdown, where the
            // tick handler has already paused it.
            timer.Enabled = false;
            stepBar.SelectedItem = StringTable.GetString453();
            OnStepClicked(stepBar, null);
            // Records the experiment title under the current user id.
            ExperimentCache.GetInstance().AddExperiment(AppConfig.GetUserId(), experiment.Title);
        }

        private void OnCalculatorClicked(object sender, EventArgs e)
        {
            // The calculator source is read from the device directory only once; later clicks
            // reuse the same instance and just parse again.
            if (calculator == null) calculator = new ExpressionWrapper(System.IO.File.ReadAllText(System.IO.Path.Combine(App.Controls.ResourcePaths.GetVirtualDeviceDirectory(), StringTable.GetString454())));
            calculator.Parse();
        }

        private void OnInstructionsClicked(object sender, EventArgs e)
        {
            var prompt = new HelpPrompt();
            var browser = ControlFactory.CreateBrowser(true);
            browser.Height = 400;
            prompt.Dialog = ControlFactory.CreateDialog();
            prompt.Dialog.SetWidthMode(NiceViews.ModalSize.LARGE);
            prompt.Dialog.SetHeightMode(NiceViews.ModalSize.CUSTOM);
            // The dialog is 120 pixels taller than the 400-pixel browser, which leaves room for
            // the title and the button.
            prompt.Dialog.SetCustomHeight(browser.Height + 120);
            ControlFactory.SetBrowserHtml(browser, ControlFactory.BuildReport(experiment, true), ColorTranslator.ToHtml(prompt.Dialog.GetScrollPanelColor()), StringTable.GetString291());
            prompt.Dialog.SetTitle(StringTable.GetString455());
            prompt.Dialog.AddControl(browser, 1, false, StringTable.GetString0());
            prompt.Dialog.AddButton(StringTable.GetString456(), null, prompt.OnDismiss, StringTable.GetString0(), StringTable.GetString0());
            prompt.Dialog.ShowDialog();
        }
        class HelpPrompt
        {
            public ModalDialog Dialog;
            public void OnDismiss(object sender, EventArgs e)
            {
                Dialog.BeginClose();
            }
        }
    }
}
