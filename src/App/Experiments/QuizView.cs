/*
 * Shows a quiz for an experiment, with a scrollable strip of numbered tiles on the left and, on
 * the right, a page counter, a browser showing the question's HTML, an answer field and
 * previous/next buttons. The current question index lives in the model, and navigation goes
 * through UpdateQuestion, which moves the tile selection and refreshes the content. Answers are
 * written into the current question as they are typed. ReloadContent switches to locked mode,
 * where tiles and the answer field show whether each answer is correct and the explanation is
 * appended to the question.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Acoustics.Charting;
using App.Controls;
using App.Text;
using Controls;

namespace App.Experiments
{
    /// <summary>
    /// Khung hien thi cau hoi kiem tra cac mo phong vat li
    /// </summary>
    class QuizView : BasePage
    {
        private ExperimentDefinition host;
        private TextTemplate model;
        private Panel scrollPanel;
        private FlowLayoutPanel tagFlow;
        private Divider pageCounter;
        private ActionButton previousButton;
        private ActionButton nextButton;
        private WebBrowser browser;
        private ImageTextField noteBox;
        private List<StatusTile> pageTiles;
        private Image correctIcon;
        private Image wrongIcon;
        private bool isActive;
        private bool isLocked;

        /*
         * Khoi tao
         */
        public QuizView(PanelHost parent, TransitionBase transition, ExperimentDefinition definition) : base(parent, transition, definition)
        {
            pageTiles = new List<StatusTile>();
            host = definition;
            // The template supplies the question model; Generate needs tagFlow, so BuildControl
            // must have run before this body.
            model = definition.BuildTable();
            Generate();
        }

        /// <summary>
        /// Thiet lap khung
        /// </summary>
        /// <returns></returns>
        public override Control BuildControl() 
        {
            // Tinted copies of the correct and wrong images, used to mark answers once the quiz is
            // locked.
            correctIcon = ImageExtensions.ApplyColorTint(ScienceVirtualLab.Properties.Resources.correct.Clone() as Image, Theme.RoseColor);
            wrongIcon = ImageExtensions.ApplyColorTint(ScienceVirtualLab.Properties.Resources.wrong.Clone() as Image, Theme.CoralColor);

            Panel result = ControlFactory.CreatePanel(10, 10, null);
            result.BackColor = ControlPaint.Dark(Theme.CanvasColor);

            scrollPanel = ControlFactory.CreatePanel(300, 100, null);
            scrollPanel.BackColor = Theme.CanvasColor;
            scrollPanel.AutoScroll = true;

            // Tiles wrap inside a flow capped at 260 px wide, placed under the caption.
            tagFlow = new FlowLayoutPanel() { FlowDirection = FlowDirection.LeftToRight, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, BackColor = Theme.CanvasColor, MaximumSize = new Size(260, 0), Left = 20 };

            Control qs = ControlFactory.CreateCaption(StringTable.GetQuestionsTitle(), 20, 20, 260, 30);
            scrollPanel.Controls.Add(qs);
            scrollPanel.Controls.Add(tagFlow);

            tagFlow.Top = qs.Bottom;

            result.Controls.Add(scrollPanel);

            // The right-hand panel gets its children in the order counter, browser, answer field,
            // button row; Panel3_Resize depends on this order.
            Panel panel3 = ControlFactory.CreatePanel(10, 10, null);
            panel3.BackColor = Theme.CanvasColor;
            panel3.Left = scrollPanel.Right + 2;

            pageCounter = ControlFactory.CreateCaption(StringTable.GetPageTitle(), 20, 20, 100, 30);
            panel3.Controls.Add(pageCounter);

            AddLogoQT(panel3);
            AddAnswer(panel3);

            Panel panel5 = ControlFactory.CreatePanel(10, 60, null);
            panel3.Controls.Add(panel5);

            int tmpTop = 10;
            // Both buttons are 120 px wide, and Panel5_Resize centers them as a pair with a 20 px
            // gap.
            previousButton = ControlFactory.CreateButton(StringTable.GetPreviousText(), null, 120, 40);
            previousButton.FillColor(Theme.AmberColor);
            previousButton.Top = tmpTop;

            nextButton = ControlFactory.CreateButton(StringTable.GetNextText(), null, 120, 40);
            nextButton.FillColor(Theme.WarmColor);
            nextButton.Top = tmpTop;
            
            panel5.Controls.Add(previousButton);
            panel5.Controls.Add(nextButton);

            result.Controls.Add(panel3);

            result.Resize += LayoutHelpers.StretchChildHeights;
            result.Resize += LayoutHelpers.FitWidthToRemaining;
            panel3.Resize += LayoutHelpers.StretchChildWidths;

            panel3.Resize += Panel3_Resize;
            panel5.Resize += Panel5_Resize;
            previousButton.Click += _prevBtn_Click;
            nextButton.Click += _nextBtn_Click;

            return result;
        }

        private void Generate()
        {
            int count = model.GetModel().QuestionCount();

            tagFlow.Controls.Clear();
            pageTiles.Clear();

            for (int i = 0; i < count; i++)
            {
                // Each tile carries its zero-based index and shows a one-based number, so index 0
                // reads "1".
                StatusTile tb = ControlFactory.CreateBadgeLabel(i, (i + 1).ToString());
                tagFlow.Controls.Add(tb);
                pageTiles.Add(tb);
                tb.Click += Tb_Click;

                // Once the quiz is locked, regenerated tiles show correctness with a border.
                if (isLocked)
                {
                    Question q = model.GetModel().Questions[i];
                    tb.Engaged = q.IsCorrect();
                    tb.ShowBorder = true;
                }
            }
            // Keeps the flow at its wrapped height for the 260 px width.
            tagFlow.MinimumSize = new Size(0, tagFlow.GetPreferredSize(tagFlow.MaximumSize).Height);
        }

        private void Tb_Click(object sender, EventArgs e)
        {
            StatusTile tb = sender as StatusTile;
            UpdateQuestion(tb.Index);
        }

        private void _nextBtn_Click(object sender, EventArgs e)
        {
            // UpdateNavButtonsState disables the buttons at both ends, which keeps these indexes
            // in range.
            UpdateQuestion(model.GetModel().CurrentIndex + 1);
        }

        private void _prevBtn_Click(object sender, EventArgs e)
        {
            UpdateQuestion(model.GetModel().CurrentIndex - 1);
        }

        private void UpdateQuestion(int id)
        {
            // cap nhap noi dung lua chon chinh
            int prevId = model.GetModel().CurrentIndex;
            // The previous index is read before CurrentIndex changes so its tile can be
            // deselected; id must lie between 0 and count - 1, or the tile lookup throws.
            pageTiles[prevId].Selected = false;
            pageTiles[prevId].Invalidate();

            model.GetModel().CurrentIndex = id;

            UpdateNavButtonsState();

            // cap nhap noi dung cau hoi
            UpdateQuestionContent();

            pageTiles[id].Selected = true;
            pageTiles[id].Invalidate();
        }

        private void UpdateQuestionContent()
        {
            // Does nothing until LayoutRootControl sets isActive, so content appears only after
            // the first layout.
            if (!isActive) return;
            Question q = model.GetModel().CurrentQuestion();
            string result = q.Options;
            string form = StringTable.GetString0();
            // Locked mode appends the formatted explanation and correct answer to the options
            // HTML.
            if (isLocked)
            {
                form = string.Format(StringTable.GetExplanationFormat(), q.Explanation, q.CorrectAnswer, StringTable.GetString290());
            }

            ControlFactory.SetBrowserHtml(browser, result + form, StringTable.GetString0(), StringTable.GetString0());

            // The counter is one-based: index 2 of 5 questions shows 3 and 5 through the page
            // format.
            int current = model.GetModel().CurrentIndex + 1;
            int count = model.GetModel().QuestionCount();
            pageCounter.Text = string.Format(StringTable.GetPageFormat(), current, count);

            // Setting the text raises TextChanged, which stores the same answer back into the
            // current question.
            noteBox.InnerControl().Text = q.UserAnswer;
            // When locked, the field is disabled and shows the correct or wrong icon; otherwise
            // the icon is cleared.
            noteBox.Enabled = !isLocked;
            noteBox.PreviewImage(isLocked ? (q.IsCorrect() ? correctIcon : wrongIcon) : null);
            noteBox.Invalidate();
        }

        private void UpdateNavButtonsState()
        {
            // With 5 questions, previous is off at index 0 and next is off at index 4.
            previousButton.Enabled = model.GetModel().CurrentIndex > 0;
            nextButton.Enabled = model.GetModel().CurrentIndex < model.GetModel().QuestionCount() - 1;
        }

        /// <summary>
        /// Cap nhat nhung lua chon chinh cua cac cau tra loi sau khi tung phan da duoc ngay
        /// </summary>
        private void UpdateOptions()
        {
            int count = model.GetModel().QuestionCount();
            for (int i = 0; i < count; i++)
            {
                Question q = model.GetModel().Questions[i];
                StatusTile tb = pageTiles[i];
                tb.Engaged = q.IsCorrect();
                tb.ShowBorder = true;
            }
        }

        /*
         * Xu ly su kien thay doi giao dien
         */
        private void Panel3_Resize(object sender, EventArgs e)
        {
            Control p = sender as Control;
            int cc = p.Controls.Count;
            // Children are stacked upward from the panel's bottom, last child first, and the
            // browser (child 1) takes all the space between the counter (child 0) and the answer
            // field. For a bottom of 600, a 60 px button row goes to 540, a 100 px answer field to
            // 440, and a counter ending at 50 leaves the browser 390 px tall.
            int tmpTop = p.Bottom;
            for (int i = cc - 1; i >= 1; i--)
            {
                Control mtn = p.Controls[i];
                if (i > 1) mtn.Top = tmpTop - mtn.Height;
                else
                {
                    mtn.Top = p.Controls[0].Bottom;
                    mtn.Height = tmpTop - mtn.Top;
                }

                tmpTop = mtn.Top;
            }

            UpdateRichTextBoxWhenPanel3Resized();
        }

        private void UpdateRichTextBoxWhenPanel3Resized()
        {
            // Skipped until the browser has a loaded body; it runs again from DocumentCompleted.
            if (browser == null || browser.Document == null || browser.Document.Body == null) return;
            int h = browser.Document.Body.ScrollRectangle.Height;
            // Scroll bars appear only when the content is at least as tall as the browser.
            browser.ScrollBarsEnabled = h >= browser.Height;
        }

        private void Panel5_Resize(object sender, EventArgs e)
        {
            int w = (sender as Control).Width;
            // 240 is the two 120 px buttons and 20 is the gap; in a 400 px row, previous goes to
            // 70 and next to 210.
            previousButton.Left = (w - 240 - 20) / 2;
            nextButton.Left = previousButton.Right + 20;
        }

        /// <summary>
        /// Logo cau hoi
        /// </summary>
        /// <param name="holder"></param>
        private void AddLogoQT(Panel holder)
        {
            Padding logoMargin = new Padding(2, 20, 2, 0);

            browser = ControlFactory.CreateBrowser(true);
            browser.ScrollBarsEnabled = true;
            // The browser keeps at least 200 px of height when the panel shrinks.
            browser.MinimumSize = new Size(0, 200);
            browser.Height = 200;
            browser.Margin = logoMargin;

            holder.Controls.Add(browser);

            browser.DocumentCompleted += _QS_DocumentCompleted;
        }

        /// <summary>
        /// Cau tra loi
        /// </summary>
        /// <param name="holder"></param>
        private void AddAnswer(Panel holder)
        {
            // The answer is stored into the current question both on key release and on every text
            // change.
            noteBox = ControlFactory.CreateMultilineField(StringTable.GetAnswerCaption(), 260, 100);
            ((TextBox)noteBox.InnerControl()).KeyUp += fs_KeyUp;
            ((TextBox)noteBox.InnerControl()).TextChanged += (s, ev) => model.GetModel().CurrentQuestion().UserAnswer = noteBox.GetInnerText();
            noteBox.Left = 40;

            holder.Controls.Add(noteBox);
        }

        private void fs_KeyUp(object sender, KeyEventArgs e)
        {
            model.GetModel().CurrentQuestion().UserAnswer = noteBox.GetInnerText();
        }

        private void ftest_Resize(object sender, EventArgs e)
        {
            Control p = sender as Control;
            p.SuspendLayout();
            int w = p.Width;
            browser.Width = w - browser.Margin.Horizontal - 50;
            noteBox.Width = w - noteBox.Margin.Horizontal - 4;
            p.ResumeLayout();
            p.Invalidate();
        }

        /// <summary>
        /// Cap nhat
        /// </summary>
        public override void LayoutRootControl()
        {
            base.LayoutRootControl();
            // isActive is set before the first UpdateQuestion, so content is shown from here on.
            isActive = true;
            UpdateQuestion(model.GetModel().CurrentIndex);
        }

        /// <summary>
        /// Thuc hien sau khi KT xong
        /// </summary>
        public override void InitializeContent()
        {
            // Counts an attempt on the current question and adds one to the test counter in the
            // graph's NotCounts; that key must already exist.
            Question q = model.GetModel().CurrentQuestion();
            q.Attempts = q.Attempts + 1;
            Dictionary<string, int> counters = host.LoadExperiment().GetGraph().NotCounts;
            counters[StringTable.GetTestCountKey()] = counters[StringTable.GetTestCountKey()] + 1;
        }

        public override void ReloadContent()
        {
            noteBox.InnerControl().Enabled = false;
            // isLocked is set before the tiles and content are refreshed, so both use the locked
            // view with correctness marks and the explanation.
            isLocked = true;
            UpdateOptions();
            UpdateQuestionContent();
        }

        private void _QS_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Re-evaluates the scroll bars once the new HTML has loaded, because its height is not
            // known before then.
            UpdateRichTextBoxWhenPanel3Resized();
        }
    }
}
