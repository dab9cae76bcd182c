/*
 * Runs an on-screen scientific calculator drawn from an SVG document. The constructor builds a
 * text label for each key of an 8 by 5 grid, attaches the labels to the key elements and writes
 * the display text. It then creates a borderless, topmost window whose picture box shows the
 * document rendered as a bitmap. Mouse handlers map the cursor into SVG units, recolor the hovered
 * key, drag the window and turn a click into PressKey. PressKey edits the shared entry, shift,
 * angle unit, answer and memory state, evaluates through ExpressionParser, rewrites the display
 * and re-renders; nothing appears until ShowWindow is called.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using App.Text;
using Controls;

namespace Acoustics.Charting {
    class CalculatorForm {
        private const string CLOSE_ITEM_STR = "close_bound";
        private const string SCREEN_COLOR = "#e3e2e1";
        private const string NUM_CLEAR_COLOR = "#F44336";
        private const string NUM_DARK_COLOR = "#FC8F65";
        private const string NUM_CLOSE_COLOR = "#ff7540";
        private const string NUM_LIGHT_COLOR = "#F5F5F5";
        private const string NUM_VERYLIGHT_COLOR = "#CCC5BF";
        private const string FUNCTION_BROWN_COLOR = "#F5F5F5";
        private const string FUNCTION_GRAY_COLOR = "#93908A";
        private const string FUNCTION_LIGHT_COLOR = "#414141";
        private const string FUNCTION_DARK_COLOR = "#222322";
        private const string FUNCTION_SHIFT_COLOR = "#9ae848";
        private const string NUM_SHIFT_COLOR = "#79AD42";
        /// <summary>
        /// Window height in pixels; the width is derived from it using the drawing's aspect ratio.
        /// </summary>
        private const int HIEGHT = 600;

        /// <summary>
        /// The calculator drawing; labels, hover colors and display text are all applied to this
        /// document before it is rendered into pb.
        /// </summary>
        private SvgDocument calc = null;
        private Form f = null;
        private PictureBox pb = null;
        /// <summary>
        /// Press position in picture-box coordinates, kept as the fixed drag offset while the
        /// window moves.
        /// </summary>
        private Point mouseDownPoint;
        private bool mouseDownOnTitlebar = false;
        /// <summary>
        /// Key element currently under the cursor, or null; MouseMove compares it with the new hit
        /// to decide whether to re-render.
        /// </summary>
        private SvgElement isMouseOnItem = null;
        private int mouseMoveCount = 0;
        private Font numFont = new Font(StringTable.GetString282(), 16, FontStyle.Regular);
        private Font functionFont = new Font(StringTable.GetString282(), 12, FontStyle.Regular);
        private Font screenNumFont = new Font(StringTable.GetString282(), 22, FontStyle.Regular);

        /// <summary>
        /// Label markup keyed by label or shift-label element id; InitialzeJSContent fills it and
        /// ConnectButtonLinks reads it, so it must be complete first.
        /// </summary>
        private Dictionary<string, string> contents = new Dictionary<string, string>();
        /// <summary>
        /// Labels listed here enter the mapped symbol instead of their own text; other labels,
        /// apart from answer and memory recall, are entered as they stand.
        /// </summary>
        private Dictionary<string, string> symbols = new Dictionary<string, string>() {
            { StringTable.GetString881(), StringTable.GetSquareSymbol() },
            { StringTable.GetString886(), StringTable.GetReciprocalSymbol() },
            { StringTable.GetString888(), StringTable.GetPowerSymbol() },
            { StringTable.GetString889(), StringTable.GetFactorialSymbol() },
            { StringTable.GetString902(), StringTable.GetRootSymbol() },
            { StringTable.GetString903(), StringTable.GetCombinationSymbol() },
            { StringTable.GetString904(), StringTable.GetExpSymbol() },
            { StringTable.GetString906(), StringTable.GetTenPowerSymbol() } };
        /// <summary>
        /// The expression holds one string per key press, so delete removes a whole symbol and the
        /// display shows their concatenation.
        /// </summary>
        private List<string> entries = new List<string>();
        /// <summary>
        /// Text shown instead of the expression; each key press resets it to null before acting.
        /// </summary>
        private string error = null;
        private bool shift = false;
        private bool degrees = true;
        /// <summary>
        /// Set by Evaluate so that the next symbol key starts a new expression instead of extending
        /// the result.
        /// </summary>
        private bool fresh = false;
        private double answer = 0;
        private double memory = 0;

        public SvgDocument Scene2 {
            get { return calc; }
            set { calc = value; }
        }

        public Form Window2 {
            get { return f; }
            set { f = value; }
        }

        #region Construction

        /// <summary>
        /// The order matters: labels must be in contents before ConnectButtonLinks reads them, and
        /// WriteScreen only edits the document, so it can run before the window exists.
        /// </summary>
        public CalculatorForm(string svgFile) {
            Scene2 = new SvgDocument(svgFile);

            InitializeCloseButton();
            HideButtonGroups();
            InitialzeJSContent();
            ConnectButtonLinks();
            WriteScreen();
            InitializeCurrentSize();
        }

        private void HideButtonGroups() {
            // Sets SkipRendering on every element with the key id prefix, which ConnectButtonLinks
            // and GetSvgItemGroup also test, and on the close element.
            foreach (SvgElement item in calc.registry.Index().Values) {
                if (item.ElementId.StartsWith(StringTable.GetString865())) {
                    item.SkipRendering = true;
                }
                else if (item.ElementId.Equals(StringTable.GetString866())) {
                    item.SkipRendering = true;
                }
            }
        }

        private void InitializeCloseButton() {
            SvgElement close = calc.GetElementById(StringTable.GetString866());
            RectangleF bounds = close.GetTransformedPath().GetBounds();
            // The path starts at the top-left corner of the close element's transformed bounds,
            // and its segments reuse the size and corners of those bounds.
            SvgPathBuilder path = new SvgPathBuilder(bounds.Location);
            path.LineTo(new PointF(bounds.Width, bounds.Height), false);
            path.CurveTo(new PointF(bounds.Right, bounds.Top), true);
            path.LineTo(new PointF(bounds.Left, bounds.Bottom), true);
            close.AddChildFromXml(string.Format(StringTable.GetString867(), path.ToString()), -1);
            // Uses the same attribute and value that EnterOrLeaveItem restores when the cursor
            // leaves the close element, so the first look matches the un-hovered state.
            close.SetAttribute(StringTable.GetString118(), StringTable.GetString868(), true);
            close.SetAttribute(StringTable.GetString154(), 4, true);
        }

        private void InitializeCurrentSize() {
            int h = HIEGHT;
            // Width keeps the drawing's aspect ratio: a 400 by 800 drawing gives 600 * 400 / 800 =
            // 300 pixels.
            int w = Convert.ToInt32(h * calc.GetWidth() / calc.GetHeight());

            // BackColor equals TransparencyKey, so parts of the form not covered by the bitmap are
            // see-through and only the drawing shows.
            f = new Form() {
                Height = h,
                Width = w,
                StartPosition = FormStartPosition.CenterScreen,
                BackColor = Color.DarkSlateGray,
                AllowTransparency = true,
                TransparencyKey = Color.DarkSlateGray,
                FormBorderStyle = FormBorderStyle.None,
                TopMost = true,
                ShowInTaskbar = false,

            };

            int width = Convert.ToInt32(HIEGHT * calc.GetWidth() / calc.GetHeight());
            // Client area gets the same aspect-correct size; GetCurrentMousePoint relies on this
            // to map pixels to SVG units.
            f.ClientSize = new Size(width, HIEGHT);


            pb = new PictureBox() {
                Top = 0,
                Left = 0,
                Width = f.ClientSize.Width,
                Height = f.ClientSize.Height,
                SizeMode = PictureBoxSizeMode.Zoom,
            };
            f.Controls.Add(pb);


            pb.MouseMove += Pb_MouseMove;
            pb.Click += Pb_Click;
            pb.MouseDown += Pb_MouseDown;
            pb.MouseUp += Pb_MouseUp;
            pb.MouseLeave += Pb_MouseLeave;
        }

        private void Pb_MouseLeave(object sender, EventArgs e) {
            // Restores the hovered key's normal color without re-rendering, so the change shows at
            // the next RefreshImage.
            if (isMouseOnItem != null) {
                EnterOrLeaveItem(isMouseOnItem, false);
            }
            pb.Cursor = Cursors.Default;
        }

        private void Pb_MouseUp(object sender, MouseEventArgs e) {
            mouseDownOnTitlebar = false;
        }

        private void Pb_MouseDown(object sender, MouseEventArgs e) {
            mouseDownPoint = e.Location;
            // MousePositionOnTestBar tests the whole client area of the picture box, so a press
            // anywhere on the calculator starts a drag.
            mouseDownOnTitlebar = MousePositionOnTestBar(e.Location);
        }

        private bool MousePositionOnTestBar(Point position) {
            return pb.ClientRectangle.Contains(position);
        }

        private PointF GetCurrentMousePoint() {
            // Reads the screen cursor position rather than event coordinates and scales it into
            // SVG units: in a 300-pixel-wide box over a 400-unit drawing, x = 150 becomes 200.
            Point p = pb.PointToClient(System.Windows.Forms.Cursor.Position);
            return new PointF(p.X * calc.GetWidth() / pb.ClientSize.Width,
                p.Y * calc.GetHeight() / pb.ClientSize.Height);
        }

        private void Pb_Click(object sender, EventArgs e) {
            PointF p = GetCurrentMousePoint();
            // The topmost hit element is checked for the close button first; only otherwise is a
            // key hit-tested.
            var item = calc.HitTestElement(p.X, p.Y, false, true);
            if (item == null) {
                return;
            }

            if (item.Equals(calc.GetElementById(StringTable.GetString866()))) {
                HideWindow();
            }
            else {
                var key = calc.HitTest(p, true, false);
                // A key counts only when the point lies within the bounds of its shape, as
                // returned by GetSvgItemGroup.
                if (key != null && GetSvgItemGroup(key).BoundsContainPoint(p)) {
                    PressKey(key.ElementId);
                }
            }
        }

        private void Pb_MouseMove(object sender, MouseEventArgs e) {
            if (mouseDownOnTitlebar) {
                // Adds the cursor's offset from the press point to the window position; the
                // picture box moves with the form, so the press point lands under the cursor
                // again. A press at (10,10) followed by a move event at (15,12) shifts the form by
                // (5,2).
                int dlgLeft = e.Location.X - mouseDownPoint.X;
                int dlgTop = e.Location.Y - mouseDownPoint.Y;
                f.Left += dlgLeft;
                f.Top += dlgTop;
            }
            else {
                mouseMoveCount++;
                var onItem = isMouseOnItem;
                bool refresh = false;

                // The previous key is restored before the new hit test; if the same key is hit
                // again it is re-highlighted and no re-render follows.
                if (isMouseOnItem != null) {
                    refresh = EnterOrLeaveItem(isMouseOnItem, false);
                }

                isMouseOnItem = calc.HitTest(GetCurrentMousePoint(), true, false);
                // A hit outside the key's shape bounds counts as no key, the same rule Pb_Click
                // uses.
                if (isMouseOnItem != null && !GetSvgItemGroup(isMouseOnItem).BoundsContainPoint(GetCurrentMousePoint())) {
                    isMouseOnItem = null;
                }

                if (isMouseOnItem != null) {
                    refresh |= EnterOrLeaveItem(isMouseOnItem, true);
                    pb.Cursor = Cursors.Hand;
                }
                else {
                    pb.Cursor = Cursors.Default;
                }

                // Re-renders only when the hovered key changed and a recolor happened, avoiding a
                // full bitmap render on every move.
                if (onItem != isMouseOnItem && refresh) {
                    RefreshImage();
                }
            }
        }

        #endregion

        #region Encapsulate Method

        public void HideWindow() {
            f.Hide();
        }

        public void ShowWindow() {
            RefreshImage();
            f.Show();
        }

        public void RefreshImage() {
            if (pb.Image != null) {
                // Each refresh creates a new bitmap, so the old one is disposed first.
                pb.Image.Dispose();
            }

            // Computed styles are reset so that attribute changes and added text elements take
            // effect in the render.
            calc.GetRootElement().ResetComputedStyles();
            pb.Image = calc.CreateBitmap(pb.ClientSize.Width, pb.ClientSize.Height);
        }

        public void DisposeWindow() {
            f.Dispose();
        }

        #endregion

        #region Keys and Screen

        /**
         * A key's label (its shift label after SHIFT) enters its symbol in the expression or acts on it
         * */
        private void PressKey(string id) {
            string shiftId = id + StringTable.GetString910();
            // SHIFT applies only to keys that have a shift-label element; other keys still use
            // their main label while shift is on.
            bool shifted = shift && calc.registry.Index().ContainsKey(shiftId);
            string label = ((App.Controls.Text2)calc.GetElementById(shifted ? shiftId : id + StringTable.GetString909())).Text;
            string symbol;
            // Shift turns on only when SHIFT is pressed while off; any other key, or SHIFT again,
            // turns it off, so it covers one following key.
            shift = label.Equals(StringTable.GetString877()) && !shift;
            error = null;

            if (label.Equals(StringTable.GetString878()) || label.Equals(StringTable.GetString879())) {
                degrees = label.Equals(StringTable.GetString878());
            }
            else if (label.Equals(StringTable.GetString880())) {
                // Delete on an empty expression does nothing.
                if (entries.Count > 0) {
                    entries.RemoveAt(entries.Count - 1);
                }
            }
            else if (label.Equals(StringTable.GetString550())) {
                entries.Clear();
            }
            else if (label.Equals(StringTable.GetString80())) {
                Evaluate();
            }
            else if (label.Equals(StringTable.GetString897())) {
                memory = 0;
            }
            else if (label.Equals(StringTable.GetString896()) || label.Equals(StringTable.GetString907())) {
                // Memory add and subtract first evaluate the expression and leave memory unchanged
                // on an error. With memory 4 and a result of 10, add gives 14 and subtract gives
                // -6.
                if (Evaluate()) {
                    memory += label.Equals(StringTable.GetString896()) ? answer : -answer;
                }
            }
            else if (!label.Equals(StringTable.GetString877())) {
                // After an evaluation, the shown result is discarded when the next symbol is
                // entered.
                if (fresh) {
                    entries.Clear();
                }
                fresh = false;
                if (!symbols.TryGetValue(label, out symbol)) {
                    // Answer and memory recall insert the current value as formatted digits, so
                    // the expression holds the number itself.
                    symbol = label.Equals(StringTable.GetString893()) ? Format(answer)
                        : label.Equals(StringTable.GetString895()) ? Format(memory) : label;
                }
                entries.Add(symbol);
            }

            // Every key press, including SHIFT and the angle unit keys, rewrites the display and
            // re-renders.
            WriteScreen();
            RefreshImage();
        }

        /**
         * Puts the value of the expression on the screen (it becomes Ans), or the error; the next symbol starts afresh
         * */
        private bool Evaluate() {
            double value;
            // Set before parsing, so even a failed evaluation makes the next symbol start a new
            // expression.
            fresh = true;
            try {
                value = new ExpressionParser(entries, degrees).Parse().Sum();
                // A NaN or infinite result becomes the math error and leaves answer unchanged;
                // exception types other than FormatException propagate to the caller.
                error = double.IsNaN(value) || double.IsInfinity(value) ? StringTable.GetMathErrorText() : null;
            }
            catch (FormatException) {
                value = 0;
                error = StringTable.GetSyntaxErrorText();
            }

            // The expression is cleared in every case; on success it is replaced by the single
            // formatted result.
            entries.Clear();
            if (error != null) {
                return false;
            }
            answer = value;
            entries.Add(Format(value));
            return true;
        }

        private string Format(double value) {
            // Invariant culture keeps the text independent of the machine's locale.
            return value.ToString(StringTable.GetScreenNumberFormat(), CultureInfo.InvariantCulture);
        }

        /**
         * Writes the expression (its end if it is too long) or the error on the screen, SHIFT and the angle unit above it;
         * the svg text draws its font size in pixels
         * */
        private void WriteScreen() {
            // The display is the first element with this tag whose fill equals SCREEN_COLOR; First
            // throws if there is none.
            RectangleF screen = calc.GetRootElement().FindDescendantsByTag(StringTable.GetString206())
                .First(item => SCREEN_COLOR.Equals(item.Attributes.Fill)).GetTransformedPath().GetBounds();
            string text = error ?? string.Concat(entries);
            // Measures with a pixel-unit copy of the font, because the SVG text treats its size as
            // pixels.
            Font pixels = new Font(screenNumFont.FontFamily, screenNumFont.Size, GraphicsUnit.Pixel);
            SizeF size = ImageExtensions.MeasureStringSize(text, pixels, 0, 0);
            // Drops leading characters until the text fits the screen width less 16 (8 per side),
            // so the newest input stays visible.
            while (size.Width > screen.Width - 16) {
                text = text.Substring(1);
                size = ImageExtensions.MeasureStringSize(text, pixels, 0, 0);
            }
            pixels.Dispose();
            // Right-aligned 8 units inside the right edge, with the baseline 6 units above the
            // bottom.
            AddScreenText(StringTable.GetScreenTextId(), text, screenNumFont, screen.Right - 8 - size.Width, screen.Bottom - 6);

            string state = (shift ? StringTable.GetString877() + StringTable.GetString45() : StringTable.GetString0())
                + (degrees ? StringTable.GetString878() : StringTable.GetString879());
            AddScreenText(StringTable.GetScreenStateId(), state, functionFont, screen.X + 8, screen.Y + 6 + functionFont.Height);
        }

        private void AddScreenText(string id, string text, Font font, float x, float y) {
            // Removes the previous text with this id so that repeated writes replace it instead of
            // stacking.
            if (calc.registry.Index().ContainsKey(id)) {
                calc.GetRootElement().RemoveChild(calc.GetElementById(id));
            }
            // Same template and argument order as UpdateSvgItemContent: id, fill, size, family, x,
            // y, text.
            calc.GetRootElement().AddChildFromXml(string.Format(StringTable.GetString911(),
                new object[] { id, StringTable.GetString780(), font.Size, font.FontFamily.Name, x, y, text }), -1);
        }

        #endregion

        #region JS Content

        private int[] GetPosFromId(string id) {
            // Only an id that splits into exactly two non-empty parts, whose second part has two
            // characters and parses as an integer, is a grid key. A second part of "34" gives row
            // 3, column 4; any other id gives an empty array.
            string[] parts = id.Split(new string[] { StringTable.GetString288() },
                StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2) {
                return new int[0];
            }

            string posStr = parts[1];
            int tem;
            if (posStr.Length != 2 || !int.TryParse(posStr, out tem)) {
                return new int[0];
            }
            int row = Convert.ToInt32(posStr[0].ToString());
            int col = Convert.ToInt32(posStr[1].ToString());

            return new int[] { row, col };
        }

        public Scientific.CalcButtonColorGroup GetButtonColorGroup(string id) {
            // The close id is checked first because it is not a grid key.
            if (id.Equals(StringTable.GetString866())) {
                return Scientific.CalcButtonColorGroup.Close;
            }

            int[] pos = GetPosFromId(id);

            if (pos.Length == 0) {
                return Scientific.CalcButtonColorGroup.None;
            }

            int row = pos[0];
            int col = pos[1];

            // Rules are checked in order, so (1,5) is Clear rather than Light; (6,3) is Dark,
            // (3,5) Light and (6,1) VeryLight.
            if (row == 1 && col == 1) {
                return Scientific.CalcButtonColorGroup.Shift;
            }
            if (row == 1 && (col == 4 || col == 5)) {
                return Scientific.CalcButtonColorGroup.Clear;
            }
            if (col == 5) {
                return Scientific.CalcButtonColorGroup.Light;
            }
            if (row >= 5 && row <= 8 && (col >= 2 && col < 5)) {
                return Scientific.CalcButtonColorGroup.Dark;
            }
            return Scientific.CalcButtonColorGroup.VeryLight;
        }

        private SvgElement GetSvgItemGroup(SvgElement item) {
            // Null, unnamed and non-key elements come back unchanged; for keys, the first
            // descendant with this tag is the shape used for bounds and color.
            if (item == null || string.IsNullOrEmpty(item.ElementId)) {
                return item;
            }

            if (!item.ElementId.StartsWith(StringTable.GetString865())) {
                return item;
            }

            return item.FindDescendantsByTag(StringTable.GetString194())[0];
        }

        public bool EnterOrLeaveItem(SvgElement item, bool enter) {
            
            // Null returns false, so callers request no re-render for it.
            if (item == null) {
                return false;
            }
            var group = GetButtonColorGroup(item.ElementId);
            var group1 = GetSvgItemGroup(item);
            // The close element is recolored itself through a different attribute, while other
            // groups recolor their key shape; None returns false.
            switch (group) {
                case Scientific.CalcButtonColorGroup.Close:
                    item.SetAttribute(StringTable.GetString118(), enter ? StringTable.GetString556() : StringTable.GetString868(), true);
                    return true;
                case Scientific.CalcButtonColorGroup.Clear:
                    group1.SetAttribute(StringTable.GetString117(), enter ? StringTable.GetString870() : StringTable.GetString869(), true);
                    return true;
                case Scientific.CalcButtonColorGroup.Dark:
                    group1.SetAttribute(StringTable.GetString117(), enter ? StringTable.GetString872() : StringTable.GetString871(), true);
                    return true;
                case Scientific.CalcButtonColorGroup.Light:
                    // Light and VeryLight share the hover value and differ only in their normal
                    // value.
                    group1.SetAttribute(StringTable.GetString117(), enter ? StringTable.GetString292() : StringTable.GetString873(), true);
                    return true;
                case Scientific.CalcButtonColorGroup.VeryLight:
                    group1.SetAttribute(StringTable.GetString117(), enter ? StringTable.GetString292() : StringTable.GetString874(), true);
                    return true;
                case Scientific.CalcButtonColorGroup.Shift:
                    group1.SetAttribute(StringTable.GetString117(), enter ? StringTable.GetString876() : StringTable.GetString875(), true);
                    return true;
            }
            return false;
        }

        private void InitialzeJSContent() {
            // Main labels for the 40 positions in row-major order: index (row - 1) * 5 + (col -
            // 1), so row 2, column 3 is index 7.
            string[] labels = {StringTable.GetString877(), StringTable.GetString878(), StringTable.GetString879(), StringTable.GetString880(),
                StringTable.GetString550(), StringTable.GetString881(), StringTable.GetString882(), StringTable.GetString883(),
                StringTable.GetString884(), StringTable.GetString885(), StringTable.GetString886(), StringTable.GetString887(),
                StringTable.GetString888(), StringTable.GetString889(), StringTable.GetString890(), StringTable.GetString891(),
                StringTable.GetString892(), StringTable.GetString181(), StringTable.GetString81(), StringTable.GetString893(),
                StringTable.GetString894(), StringTable.GetString366(), StringTable.GetString367(), StringTable.GetString368(),
                StringTable.GetString56(), StringTable.GetString895(), StringTable.GetString363(), StringTable.GetString364(),
                StringTable.GetString365(), StringTable.GetString92(), StringTable.GetString896(), StringTable.GetString335(),
                StringTable.GetString361(), StringTable.GetString362(), StringTable.GetString80(), StringTable.GetString897(),
                StringTable.GetString105(), StringTable.GetString51(), StringTable.GetString180(), StringTable.GetString80()};
            // Shift labels in the same order; a zero-length entry produces no shift element.
            string[] shiftLabels = {StringTable.GetString0(), StringTable.GetString0(), StringTable.GetString0(), StringTable.GetString0(),
                StringTable.GetString0(), StringTable.GetString0(), StringTable.GetString898(), StringTable.GetString899(),
                StringTable.GetString900(), StringTable.GetString0(), StringTable.GetString0(), StringTable.GetString901(),
                StringTable.GetString902(), StringTable.GetString903(), StringTable.GetString0(), StringTable.GetString904(),
                StringTable.GetString905(), StringTable.GetString0(), StringTable.GetString0(), StringTable.GetString893(),
                StringTable.GetString906(), StringTable.GetString0(), StringTable.GetString0(), StringTable.GetString0(),
                StringTable.GetString0(), StringTable.GetString0(), StringTable.GetString0(), StringTable.GetString0(),
                StringTable.GetString0(), StringTable.GetString0(), StringTable.GetString907(), StringTable.GetString0(),
                StringTable.GetString0(), StringTable.GetString0(), StringTable.GetString0(), StringTable.GetString0(),
                StringTable.GetString0(), StringTable.GetString0(), StringTable.GetString0(), StringTable.GetString0()};

            for (int row = 1; row <= 8; row++) {
                for (int col = 1; col <= 5; col++) {
                    string id = string.Format(StringTable.GetString908(), row, col);
                    string labelId = id + StringTable.GetString909();
                    string shiftLabelId = id + StringTable.GetString910();
                    string label = labels[(row - 1) * 5 + (col - 1)];
                    string shiftLabel = shiftLabels[(row - 1) * 5 + (col - 1)];
                    string textColor = (GetButtonColorGroup(id) == Scientific.CalcButtonColorGroup.Dark) ? StringTable.GetString823() : StringTable.GetString780();

                    // Position (7,5) is skipped, so contents has no entries for it.
                    if (row == 7 && col == 5) {
                        continue;
                    }

                    contents[labelId] = UpdateSvgItemContent(label, id, labelId, numFont, textColor);
                    // Shift labels use the smaller function font and the same fill that
                    // EnterOrLeaveItem restores on the Shift key.
                    contents[shiftLabelId] = shiftLabel.Length == 0 ? StringTable.GetString0() : UpdateSvgItemContent(shiftLabel, id, shiftLabelId, functionFont, StringTable.GetString875(), true);
                }
            }
        }

        private string UpdateSvgItemContent(string msg, string itemId, string spId, Font msgFont, string msgColor, bool isAlt = false) {
            SvgElement item = calc.GetElementById(itemId);

            // Shift labels are placed over one descendant of the key, and main labels over its
            // shape, the same descendant GetSvgItemGroup returns.
            if (isAlt) {
                item = item.FindDescendantsByTag(StringTable.GetString206())[0];
            }
            else {
                item = item.FindDescendantsByTag(StringTable.GetString194())[0];
            }
            RectangleF itemRect = item.GetTransformedPath().GetBounds();

            SizeF size = ImageExtensions.MeasureStringSize(msg, msgFont, 0, 0);
            // Centers the text, with y as the baseline. Bounds x 10, width 60, y 100 to 140 and a
            // 20 by 20 text give x = 30 and y = 140 - 10 = 130.
            float x = itemRect.X + (itemRect.Width - size.Width) / 2;
            float y = itemRect.Bottom - (itemRect.Height - size.Height) / 2;

            float fsize = msgFont.Size;
            string fname = msgFont.FontFamily.Name;
            // Returns markup only; ConnectButtonLinks creates the element later.
            return string.Format(StringTable.GetString911(), new object[] { spId, msgColor, fsize, fname, x, y, msg });
        }

        public void ConnectButtonLinks() {
            // Iterates over a copy, because removing and adding children changes the registry
            // during the loop.
            foreach (SvgElement item in calc.registry.Index().Values.ToArray()) {
                if (item.ElementId.StartsWith(StringTable.GetString865())) {
                    string id1 = item.ElementId;
                    string spId = id1 + StringTable.GetString909();
                    string spId1 = id1 + StringTable.GetString910();
                    // Throws KeyNotFoundException if a key element's label id was not generated by
                    // InitialzeJSContent.
                    string content = contents[spId];
                    string content1 = contents[spId1];
                    // Existing labels with these ids are removed first, so each key keeps one
                    // label of each kind.
                    if (calc.registry.Index().ContainsKey(spId)) {
                        SvgElement oldLabel = calc.registry.GetElement(spId);
                        item.RemoveChild(oldLabel);
                    }
                    if (calc.registry.Index().ContainsKey(spId1)) {
                        SvgElement oldShiftLabel = calc.registry.GetElement(spId1);
                        item.RemoveChild(oldShiftLabel);
                    }
                    item.AddChildFromXml(content, -1);
                    if (content1.Length > 0) {
                        item.AddChildFromXml(content1, -1);
                    }
                }
            }
        }

        #endregion
    }
}
