using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using App.Text;
using App.Experiments;
using Acoustics.Charting;
using Controls;
using Experiments;
using NiceViews;

namespace App.Controls
{
    internal class ExperimentView : ScreenBase, IPage
    {
        //constructor
        public ExperimentView(PanelHost host, TransitionBase by) : base(host, by)
        {
        }

        Accordion experimentAccordion;
        //display
        Label titleLabel;

        //container
        Panel pageContainer;

        SegmentedBar pageSelector;
        ActionButton startButton;

        Panel startPanel;

        PageBase documentPage;
        PageBase parameterPage;
        PageBase resourcePage;
        PageBase resultsPage;
        List<PageBase> pages;
        PageBase currentPage;

        string selectedKey = null;
        ExperimentDefinition selectedExperiment;
        ExperimentCatalog catalog;

        //initialize all controls
        public override Control BuildControl()
        {
            var anz = new Panel() { BackColor = System.Drawing.Color.Green, Top=0,Left=0, Margin=new Padding(0), Padding=new Padding(0) };

            catalog = new ExperimentCatalog(AppConfig.DataFilePath, StringTable.GetString965());
            anz.Controls.Add(BuildNavigationPanel());
            anz.Controls.Add(BuildContentPanel());
            LayoutHelpers.LayoutChildrenHorizontally(anz);
            anz.Resize += LayoutHelpers.StretchChildHeights;
            anz.Resize += LayoutHelpers.FitWidthToRemaining;
            return anz;
        }
        public override void OnActivated()
        {
            base.OnActivated();
            host2.Menu.BlankItem.SetText(StringTable.GetString969());
            host2.Menu.BlankItem.Refresh();
            host2.Menu.ApplyVisibility(new string[] { StringTable.GetString263() });
            if (currentPage == null)
            {
                experimentAccordion.Sections[0].Toggle();
                experimentAccordion.Sections[0].Items[0].OnActivate();
            }
        }
        Control BuildNavigationPanel()
        {
            var anz = new Panel() { Width=270, Left=0,Top=0, Padding=new Padding(0), Margin=new Padding(0), BackColor=Theme.CanvasAltColor
                ,AutoScrollMargin= new Size(0,0),AutoScrollPosition= new Point(0)};

            //header
            var diaIndicator = new Panel() { Left = 0, Top = 0, Margin = new Padding(0), Padding = new Padding(0), Height = 40,BackColor= Theme.PrimaryColor
            ,Width=270};
            var diaNavigation = new Panel() { Left = 0, Top = 0, Margin = new Padding(0), Padding = new Padding(0), Height = 40
            ,BackColor= Theme.CanvasAltColor,Width=270};
            anz.Controls.Add(diaIndicator);
            anz.Controls.Add(diaNavigation);
            //body
            diaNavigation.AutoScroll = true;
            diaNavigation.HorizontalScroll.Visible = false;
            diaNavigation.HorizontalScroll.Maximum = 0;
            diaNavigation.HorizontalScroll.Enabled = false;
            diaNavigation.VerticalScroll.Visible = true;
            experimentAccordion = BuildAccordion();
            Control cti = experimentAccordion.RenderView();
            cti.BackColor = Theme.CanvasAltColor;
            diaNavigation.Controls.Add(cti);

            LayoutHelpers.LayoutChildrenVertically(anz);
            anz.Resize += LayoutHelpers.FitHeightToRemaining;
            diaNavigation.Resize += OnNavigationResize;


            return anz;
        }

        private void OnNavigationResize(object sender, EventArgs e)
        {
            var senPa = sender as Panel;
            if (senPa.Controls.Count == 0)
            {
                return;
            }
            senPa.Controls[0].MinimumSize = new Size(0, senPa.Height + 100 );
            senPa.AutoScroll = true;
        }

        Accordion BuildAccordion()
        {
            var sections = new List<Section>();
            foreach (string ctu in catalog.TopicGroups.Keys)
            {
                var section = BuildSection(ctu, catalog.TopicGroups[ctu]);
                sections.Add(section);
            }
            return new Accordion(sections);
        }

        Section BuildSection(string chb, List<ExperimentDefinition> fgd)
        {
            List<SectionItem> fgg = new List<SectionItem>();
            ExperimentCache fge = ExperimentCache.GetInstance();
            //list of experiments of that topic
            foreach (ExperimentDefinition fgf in fgd)
            {
                string key = (fgf.Apparatus2.Count > 0 ? fgf.Apparatus2[0] : StringTable.GetString0());
                fgg.Add(new ImageTextButton(fgf.Title, fgf.Code, AppConfig.CheckMarkImage(), fge.HasExperiment(AppConfig.GetUserId(),fgf.Title), OnExperimentSelected, key));
            }

            var section = new Section(new SelectableButton(chb, AppConfig.ArrowUpImage(), AppConfig.ArrowDownImage()), fgg);
            section.AccentColor = Theme.DarkCanvasColor;
            section.Level = 1;
            return section;
        }

        Control BuildContentPanel()
        {
            var boo = ControlFactory.CreatePanel(10, 10, null);

            boo.BackColor = Theme.CanvasColor;
            var phhbt = ControlFactory.CreatePanel(10, 40, null);
            phhbt.BackColor = Theme.PrimaryColor;
            titleLabel = new Label() { TextAlign = ContentAlignment.MiddleCenter, Font = Theme.MediumFont(true), AutoSize = false, ForeColor = Color.White, Text = StringTable.GetString0() };
            phhbt.Controls.Add(titleLabel);
            titleLabel.Dock = DockStyle.Fill;
            pageContainer = ControlFactory.CreatePanel(10, 10, null);
            pageContainer.BackColor = Theme.CanvasColor;
            pageContainer.Resize += LayoutHelpers.StretchChildWidths;
            pageContainer.Resize += LayoutHelpers.StretchChildHeights;
            int pagn=400;
            int fbbt = 32;
            pageSelector = ControlFactory.CreateTrackBar(pagn, fbbt);
            pageSelector.Items.Add(StringTable.GetString970());
            pageSelector.Items.Add(StringTable.GetString971());
            pageSelector.Items.Add(StringTable.GetString972());
            pageSelector.Items.Add(StringTable.GetString973());
            pageSelector.MouseClick += OnPageSelected;
            var hhdn = ControlFactory.CreatePanel(100, fbbt+8, null);
            hhdn.BackColor = Theme.CanvasColor;
            hhdn.Resize += LayoutHelpers.CenterFirstHorizontally;
            hhdn.Resize += LayoutHelpers.CenterFirstVertically;
            hhdn.Controls.Add(pageSelector);

            var hff = 40;
            startPanel = ControlFactory.CreatePanel(100, hff + 10, null);
            startPanel.BackColor = Theme.CanvasColor;

            startButton = ControlFactory.CreateButton(StringTable.GetString974(), ImageExtensions.ApplyColorTint(ScienceVirtualLab.Properties.Resources.start, Color.White), 220, hff);
            //开始训练
            startPanel.Controls.Add(startButton);
            //居中处理
            startPanel.Resize += CenterStartButton;
            startPanel.Resize += LayoutHelpers.CenterFirstVertically;
            //share the experiment with a study group as a task
            var scheduleButton = ControlFactory.CreateButton(StringTable.GetString976(), ImageExtensions.ApplyColorTint(ScienceVirtualLab.Properties.Resources.send, Color.White), 220, hff);
            scheduleButton.Top = 5;
            startPanel.Controls.Add(scheduleButton);
            startPanel.Resize += LayoutHelpers.AlignLastToRight;
            scheduleButton.Click += OnScheduleClick;

            
            boo.Controls.Add(phhbt);
            boo.Controls.Add(hhdn);
            boo.Controls.Add(pageContainer);
            boo.Controls.Add(startPanel);
            LayoutHelpers.LayoutChildrenVertically(boo);
            boo.Resize += LayoutHelpers.StretchChildWidths;
            boo.Resize += OnContentResize;

            var mhkpd = new PanelHost(pageContainer);
            TransitionBase phhbu = new SlideEffect2(1, TransitionBase.SlidePath.Horizontal, 45f);
            documentPage = new DocumentPage(mhkpd, phhbu);
            parameterPage = new ParameterPage(mhkpd, phhbu);
            resourcePage = new ResourcePage(mhkpd, phhbu);
            resultsPage = new ExperimentResultsPage(mhkpd, phhbu);
            pages = new List<PageBase>();
            pages.Add(documentPage);
            pages.Add(parameterPage);
            pages.Add(resourcePage);
            pages.Add(resultsPage);
            startButton.Click += OnStartClick;
            return boo;
        }
        ModalDialog dialog;
        TextField nameInput;
        ComboBoxField classInput;
        Dictionary<string, string> classOptions;
        private void OnScheduleClick(object sender, EventArgs e)
        {
            if (!AppConfig.IsGuestSession())
            {
                ControlFactory.ShowMessage(StringTable.GetString975(), StringTable.GetString976());
                return;
            }
            if (!AppConfig.GetCurrentUser().IsVerified())
            {
                ControlFactory.ShowMessage(StringTable.GetString977(), StringTable.GetString976());
                return;
            }
            classOptions = ResultRepository.GetGroupNamesByUsername(AppConfig.GetCurrentUser().Username);
            if (classOptions.Count==0)
            {
                ControlFactory.ShowMessage(StringTable.GetString978(), StringTable.GetString976());
                return;
            }
            
            dialog = ControlFactory.CreateDialog();

            dialog.SetWidthMode(ModalSize.MEDIUM);
            dialog.SetHeightMode(ModalSize.LARGE);
            dialog.SetTitle(StringTable.GetString976());

            nameInput = dialog.AddTextField( StringTable.GetString979(), 1f, StringTable.GetString0(),true, StringTable.GetString0());
            

            //status
            classInput = dialog.AddComboField(StringTable.GetString980(), classOptions.Values.ToList(), 1f, StringTable.GetString0(),true, StringTable.GetString0());
            
            //time picker
            dateInput = ControlFactory.CreateDatePicker(StringTable.GetString981(),260,80);
            dateInput.GetPicker().Format= DateTimePickerFormat.Long;
            dateInput.GetPicker().ShowUpDown = false;
            
            //time duration
            dialog.AddControl(dateInput, 0.5f, false, StringTable.GetString0());
            durationInput = ControlFactory.CreateDatePicker(StringTable.GetString982(), 260, 80);
            dialog.AddControl(durationInput, 0.5f, false, StringTable.GetString0());

            emailCheck = new CheckBox() { Font = Theme.MediumFont(false), Text = StringTable.GetString983(), Checked = true };
            dialog.AddControl(emailCheck, 1f, false, StringTable.GetString0());
            reminderCheck = new CheckBox() { Font = Theme.MediumFont(false), Text = StringTable.GetString984(), Checked = true };
            dialog.AddControl(reminderCheck, 1f, false, StringTable.GetString0());
            dialog.InsertButton(StringTable.GetString985(), null, OnScheduleSubmit, StringTable.GetString0(), StringTable.GetString0());
            //退出
            dialog.AddCancelButton(StringTable.GetString456());
            

            dialog.ShowDialog();

        }

        CheckBox reminderCheck;

        CheckBox emailCheck;

        TimePicker durationInput;

        TimePicker dateInput;

        private void OnScheduleSubmit(object sender, EventArgs e)
        {
            string name = nameInput.GetInnerText();
            if (string.IsNullOrEmpty(name.Trim()))
            {
                nameInput.HelperText(StringTable.GetString487());
                return;
            }
            int classIndex = classInput.InnerComboBox().SelectedIndex;
            if (classIndex < 0)
            {
                classInput.HelperText(StringTable.GetString487());
                return;
            }
            string classKey = classOptions.Keys.ElementAt(classIndex);
            long startTime = TextUtils.FileTimeToUnixSeconds(dateInput.GetPicker().Value.ToFileTime());
            startTime += Convert.ToInt32(TimeExtensions.ParseDurationSeconds(durationInput.GetPicker().Text));
            dialog.SetItemsEnabled(false);
            AlvoToApi.SubmitPaymentRecord(AppConfig.GetCurrentUser(), selectedExperiment, name, classKey, startTime, emailCheck.Checked, reminderCheck.Checked, this, null);
            dialog.BeginClose();
        }

        private void CenterStartButton(object sender, EventArgs e)
        {
            var con =sender as Control;
            startButton.Left = (con.Width - startButton.Width) / 2;
        }

        private void OnStartClick(object sender, EventArgs e)
        {
            //check whether the experiment may be opened
            if (!AppConfig.CanAccess(selectedExperiment))
            {
                ModalDialog bbell = ControlFactory.CreateDialog();
                bbell.SetWidthMode(ModalSize.SMALL);
                bbell.SetHeightMode(ModalSize.MEDIUM);
                bbell.SetTitle(StringTable.GetString986());

                bbell.AddLabel(StringTable.GetString987(), false, ContentAlignment.MiddleCenter, 1f, 1f, false, StringTable.GetString0());
                bbell.AddCancelButton(StringTable.GetString456());
                bbell.ShowDialog();
                return;
            }

            LabWindow lemma = new LabWindow(selectedExperiment, selectedExperiment.ResolvedPath, OnLabClosed, SaveResult,true);
            this.rootControl.FindForm().Visible = false;
            lemma.Show();
            return;

        }
        
        private void OnLabClosed(object sender,EventArgs e)
        {
            ExperimentCache pattern = ExperimentCache.GetInstance();
            ImageTextButton nextCourse =  experimentAccordion.SelectedItem as ImageTextButton;
            nextCourse.SetChecked(pattern.HasExperiment(AppConfig.GetUserId(), selectedExperiment.Title));
            nextCourse.Refresh();
            //change UI
            this.rootControl.FindForm().Visible = true;
            
        }

        private void OnContentResize(object sender, EventArgs e)
        {
            Panel dilm = (sender as Panel);
            int dille = dilm.Width;
            int dilh=dilm.Height;

            pageContainer.Height = dilh - pageContainer.Top - startPanel.Height;
            startPanel.Top = pageContainer.Bottom;
        }

        private void OnExperimentSelected(object sender, EventArgs e)
        {

            var diala = (ImageTextButton)sender;
            if (diala.Key.Equals(selectedKey))
            {
                return;
            }
            selectedKey = diala.Key;
            selectedExperiment = catalog.FindExperiment(selectedKey);
            //change panel
            titleLabel.Text = selectedExperiment.Subject+StringTable.GetString42()+ diala.Key+ StringTable.GetString42() + diala.CodeText;
            if (currentPage == null)
            {
                pageSelector.SelectedIndex = 0;
                OnPageSelected(pageSelector, null);
                return;
            }
            
            currentPage.SetCurrentExperiment(selectedExperiment);
            currentPage.Open();
        }

        private void OnPageSelected(object sender,EventArgs e)
        {
            var pagn = currentPage;
            currentPage = pages[pageSelector.SelectedIndex];
            if (pagn == currentPage)
            {
                return;
            }
            currentPage.SetCurrentExperiment(selectedExperiment);
            currentPage.Open();
        }

        public void HandleResponse(string v, object fhu)
        {

            JsonResponse phkbb = new JsonResponse(v);
            if (phkbb.Failed)
            {
                ControlFactory.ShowMessage(StringTable.GetString408(), StringTable.GetString976());
                return;
            }
            
            if (phkbb.Success)
            {
                SyncRequestHandler kkk;
                kkk = new SyncRequestHandler(AppConfig.GetCurrentUser(),null,null, StringTable.GetString0());
            }
            ControlFactory.ShowMessage(phkbb.BuildDisplayText(), StringTable.GetString976());
        }

        public void HandleError(string erma, object fhu)
        {
            ControlFactory.ShowMessage(StringTable.GetString964(), StringTable.GetString976());
        }

        private void SaveResult(string v, ExperimentReport fhe)
        {
            ResultRepository.SaveExperimentResult(fhe, AppConfig.GetUserId(),v,StringTable.GetString988() );
        }
    }
}
