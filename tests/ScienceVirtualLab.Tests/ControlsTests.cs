// The accordion of the lesson and experiment lists, the modal dialog and the message box, driven through their own
// controls (clicks run the controls' own handlers).
using Experiments;

namespace ScienceVirtualLab.Tests
{
    public class ControlsTests
    {
        // Two categories of two rows each, built as LessonListPage.CreateSection builds them.
        private static Accordion Build(List<object> clicked)
        {
            // One icon is shared by all rows, while each header gets two bitmaps of its own.
            Image icon = new Bitmap(16, 16);
            List<Section> sections = new List<Section>();
            foreach (string category in new[] { "Length", "Mass" })
            {
                // Each row's handler adds its sender to clicked, so a test can tell which row
                // fired and how often.
                List<SectionItem> items = new List<SectionItem>
                {
                    new ImageTextButton(category + " 1", category, icon, false, (s, e) => clicked.Add(s)),
                    new ImageTextButton(category + " 2", category, icon, false, (s, e) => clicked.Add(s))
                };
                sections.Add(new Section(new SelectableButton(category, new Bitmap(16, 16), new Bitmap(16, 16)), items));
            }
            return new Accordion(sections);
        }

        // A section's view holds its divider, its header and the panel of its rows.
        private static Control Header(Control accordionView, int section) => accordionView.Controls[section].Controls[1];
        /// <summary>
        /// Rows live in the section's third child, which holds controls only while the section is
        /// open, so the header must be clicked before Row is used.
        /// </summary>
        private static Control Row(Control accordionView, int section, int row) => accordionView.Controls[section].Controls[2].Controls[row];

        [Fact]
        public void HeaderClickOpensItsSectionAndClosesTheOthers()
        {
            Accordion accordion = Build(new List<object>());
            Control view = accordion.RenderView();

            // Opening section 0 fills its row panel with its two rows.
            Click(Header(view, 0));
            Assert.True(accordion.Sections[0].IsExpanded && accordion.Sections[0].Header.IsOpen);
            Assert.Equal(2, view.Controls[0].Controls[2].Controls.Count);

            // Opening section 1 closes section 0 and empties its panel; a second click on the open
            // header closes it and leaves no section selected.
            Click(Header(view, 1));
            Assert.True(accordion.Sections[1].IsExpanded);
            Assert.False(accordion.Sections[0].IsExpanded || accordion.Sections[0].Header.IsOpen);
            Assert.Empty(view.Controls[0].Controls[2].Controls);
            Assert.Same(accordion.Sections[1], accordion.SelectedSection);

            Click(Header(view, 1));
            Assert.False(accordion.Sections[1].IsExpanded);
            Assert.Null(accordion.SelectedSection);
        }

        [Fact]
        public void RowClickSelectsOneRowAndDeselectsThePrevious()
        {
            List<object> clicked = new List<object>();
            Accordion accordion = Build(clicked);
            Control view = accordion.RenderView();
            Click(Header(view, 0));

            // The first row click runs that row's handler exactly once, with the row as sender,
            // whose Key is its text.
            Click(Row(view, 0, 0));
            SectionItem first = accordion.Sections[0].Items[0];
            Assert.Same(first, accordion.SelectedItem);
            Assert.True(first.IsOn);
            Assert.Equal("Length 1", ((ImageTextButton)clicked.Single()).Key);

            // Selecting the second row turns the first off; the selected index is the row's place
            // within its section.
            Click(Row(view, 0, 1));
            Assert.Same(accordion.Sections[0].Items[1], accordion.SelectedItem);
            Assert.False(first.IsOn);
            Assert.True(accordion.Sections[0].Items[1].IsOn);
            Assert.Equal(1, accordion.GetSelectedItemIndex());
        }

        [Fact]
        public void DialogRunsTheHandlerOfThePressedButtonAndCloses()
        {
            // chosen records which handler ran; Reset's handler closes the dialog itself through
            // BeginClose.
            string chosen = null;
            ModalDialog dialog = ControlFactory.CreateDialog();
            dialog.SetWidthMode(NiceViews.ModalSize.SMALL);
            dialog.SetHeightMode(NiceViews.ModalSize.MEDIUM);
            dialog.SetTitle("Reset");
            dialog.AddLabel("Start again?", false, ContentAlignment.MiddleCenter, 1f, 1f, true, "");
            dialog.InsertButton("Reset", null, (s, e) => { chosen = "Reset"; dialog.BeginClose(); }, "", "");
            dialog.AddCancelButton("Cancel");

            Assert.True(ShowAndPress(() => dialog.ShowDialog(), "Reset"));
            Assert.Equal("Reset", chosen);
            Assert.False(dialog.Visible);

            // On a second dialog, Cancel closes it without running the Reset handler, so chosen
            // keeps its earlier value.
            ModalDialog second = ControlFactory.CreateDialog();
            second.InsertButton("Reset", null, (s, e) => chosen = "again", "", "");
            second.AddCancelButton("Cancel");
            Assert.True(ShowAndPress(() => second.ShowDialog(), "Cancel"));
            Assert.Equal("Reset", chosen);
        }

        [Fact]
        public void MessageBoxReturnsWhenItsButtonIsPressed()
        {
            // The box's button text comes from the string table; once it is pressed, no
            // ModalDialog is left among the open forms.
            Assert.True(ShowAndPress(() => ControlFactory.ShowMessage("Saved.", "Results"), StringTable.GetString456()));
            Assert.Empty(Application.OpenForms.OfType<ModalDialog>());
        }

        [Fact]
        public void DialogRefusesTwoControlsUnderOneName()
        {
            ModalDialog dialog = ControlFactory.CreateDialog();
            dialog.AddControl(new Label(), 1f, false, "answer");
            // Control names must be unique within a dialog, so a second 'answer' throws; SMALL
            // scales 1000 to 300.
            Assert.Throws<Exception>(() => dialog.AddControl(new Label(), 1f, false, "answer"));
            Assert.Equal(300, ModalDialog.ScaleBySize(NiceViews.ModalSize.SMALL, 1000));
        }
    }
}
