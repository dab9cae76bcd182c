using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace Controls
{
    /// <summary>
    /// Holds no instance state; each method works only on the controls it is given and their
    /// children, changing Left/Top, Width/Height, MinimumSize or MaximumSize in place.
    /// </summary>
    public static class LayoutHelpers
    {
        /// <summary>
        /// Used as a threshold, not as a size: most handlers return without changes when the
        /// container's Width (or Height) is below 2 pixels.
        /// </summary>
        private static int max_size = 2;
        /// <summary>
        /// Floor applied through Math.Max to most computed sizes, so those calls never give a child
        /// less than 1 pixel, even when the free space is zero or negative.
        /// </summary>
        private static int min_size = 1;

        #region 控件尺寸自适应
        /// <summary>
        /// 控件宽度随其父控件自适应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void DistributeWidth(object sender, EventArgs e)
        {
            // The sender must be the container; a sender that is not a Control throws
            // InvalidCastException. Children are visited in Controls collection order, which is
            // also the order in which they are packed from left to right.
            Control parent = (Control)sender;
            int parentClientWidth = parent.ClientSize.Width;//父控件的宽度
            // Returns for an empty container, where the later Controls[0] would otherwise throw,
            // or for one under max_size wide.
            if (parent.Controls.Count == 0 || parent.Width < max_size)
            {
                return;
            }

            int paddingLeftWithBorderWidth = parent.Padding.Left;//父控件的左边界
            int paddingRightWithBorderWidth = parent.Padding.Right;//父控件的右边界
            // Starts as the whole client width. The first loop subtracts every gap in collection
            // order: the first child's Left, then each later child's Left minus the previous
            // child's Right. What remains is the width the children themselves may share.
            int leftSpace = parentClientWidth; //父控件可分配控件的空间宽度

            int count = parent.Controls.Count; //控件的个数
            double totalWidth = 0; //所有控件宽之和
            int totalMargin = 0; //所有控件外边距之和
            int space = 0;
            for (int i = 0; i < count; ++i)
            {
                var control = parent.Controls[i];
                totalWidth += control.Width;
                totalMargin += control.Margin.Left + control.Margin.Right;
                // Example: client width 300, A at Left 10 with width 50 (Right 60), B at Left 70
                // with width 100. Then leftSpace = 300 - 10 - (70 - 60) = 280 and totalWidth =
                // 150.
                leftSpace -= control.Left - space;
                space = control.Right;
            }

            // Packing starts at the first child's current Left. Each later child is placed at the
            // previous child's new Right, so the gaps after the first child are not kept.
            int currentPosX = parent.Controls[0].Left;
            //控件在父控件中的位置以及调整其大小
            for (int i = 0; i < count; ++i)
            {
                // If every width is 0, the share would be 0/0, and Convert.ToInt32 throws
                // OverflowException on NaN; in that case nothing is changed.
                if (totalWidth != 0)
                {
                    Control control = parent.Controls[i];
                    // Each share is width * leftSpace / totalWidth, rounded by Convert.ToInt32 to
                    // the nearest integer (ties to even). Continuing the example: A = 50*280/150 =
                    // 93.3 -> 93 and B = 100*280/150 = 186.7 -> 187. They are placed at 10 and
                    // 103, so B ends at 290.
                    control.Width = Math.Max(min_size, Convert.ToInt32((control.Width * leftSpace) / totalWidth));
                    control.Left = currentPosX;
                    currentPosX = control.Right;
                }
            }
        }

        /// <summary>
        /// 控件最小宽度随其父控件自适应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void DistributeMinimumWidth(object sender, EventArgs e)
        {
            // Uses the same gap accounting and packing as DistributeWidth, but the shares come
            // from each child's MinimumSize.Width. That minimum is rewritten before Width, so the
            // old minimum cannot hold the new width up.
            Control parent = (Control)sender;
            int parentClientWidth = parent.ClientSize.Width;//父控件的宽度
            if (parent.Controls.Count == 0 || parent.Width < max_size)
            {
                return;
            }

            int paddingLeftWithBorderWidth = parent.Padding.Left;//父控件的左边界
            int paddingRightWithBorderWidth = parent.Padding.Right;//父控件的右边界
            int leftSpace = parentClientWidth;

            int count = parent.Controls.Count; //控件的个数
            double totalMinimizeWidth = 0; //所有控件最小宽之和
            int totalMargin = 0; //所有控件外边距之和
            int space = 0;
            for (int i = 0; i < count; ++i)
            {
                var control = parent.Controls[i];
                // A child whose MinimumSize.Width is 0 adds nothing to the total. It later gets 0
                // * leftSpace / total = 0, which is raised to min_size 1.
                totalMinimizeWidth += control.MinimumSize.Width;
                totalMargin += control.Margin.Left + control.Margin.Right;
                leftSpace -= control.Left - space;
                space = control.Right;
            }

            int currentPosX = parent.Controls[0].Left;
            //控件在父控件中的位置以及调整其最小化的大小
            for (int i = 0; i < count; ++i)
            {
                // If no child has a minimum width, the total is 0 and the whole pass is skipped,
                // which avoids a 0/0 share.
                if (totalMinimizeWidth != 0)
                {
                    Control control = parent.Controls[i];
                    control.MinimumSize = new Size(Math.Max(min_size, Convert.ToInt32((control.MinimumSize.Width * leftSpace) / totalMinimizeWidth)),
                        control.MinimumSize.Height);
                    // Width copies the new minimum, so the child takes exactly its share, and its
                    // Right then becomes the next child's Left.
                    control.Width = control.MinimumSize.Width;
                    control.Left = currentPosX;
                    currentPosX = control.Right;
                }
            }
        }

        /// <summary>
        /// 控件最大宽度随其父控件自适应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void DistributeMaximumWidth(object sender, EventArgs e)
        {
            // Mirror of DistributeMinimumWidth using MaximumSize.Width. The maximum is lowered or
            // raised first, so the following Width assignment is not capped by the old maximum.
            Control parent = (Control)sender;
            int parentClientWidth = parent.ClientSize.Width;//父控件的宽度
            if (parent.Controls.Count == 0 || parent.Width < max_size)
            {
                return;
            }

            int paddingLeftWithBorderWidth = parent.Padding.Left;//父控件的左边界
            int paddingRightWithBorderWidth = parent.Padding.Right;//父控件的右边界
            int leftSpace = parentClientWidth;

            int count = parent.Controls.Count; //控件的个数
            double totalMaximizeWidth = 0; //所有控件最大宽之和
            int totalMargin = 0; //所有控件外边距之和
            int space = 0;
            for (int i = 0; i < count; ++i)
            {
                var control = parent.Controls[i];
                // WinForms treats a MaximumSize.Width of 0 as no limit. Such a child adds 0 here
                // and is later given 0, raised to min_size 1, which becomes both its maximum and
                // its width.
                totalMaximizeWidth += control.MaximumSize.Width;
                totalMargin += control.Margin.Left + control.Margin.Right;
                leftSpace -= control.Left - space;
                space = control.Right;
            }


            int currentPosX = parent.Controls[0].Left;
            //控件在父控件中的位置以及调整其最大化的大小
            for (int i = 0; i < count; ++i)
            {
                if (totalMaximizeWidth != 0)
                {
                    Control control = parent.Controls[i];
                    control.MaximumSize = new Size(Math.Max(min_size, Convert.ToInt32((control.MaximumSize.Width * leftSpace) / totalMaximizeWidth)),
                        control.MaximumSize.Height);
                    control.Width = control.MaximumSize.Width;
                    control.Left = currentPosX;
                    currentPosX = control.Right;
                }
            }
        }

        /// <summary>
        /// 控件高度随其父控件自适应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void DistributeHeight(object sender, EventArgs e)
        {
            // Vertical counterpart of DistributeWidth over Top, Bottom and Height, with one
            // difference: the children's top and bottom margins are also subtracted from the free
            // height before it is shared.
            Control parent = (Control)sender;
            int parentClientHeight = parent.ClientSize.Height;//父控件的高度
            if (parent.Controls.Count == 0 || parent.Height < max_size)
            {
                return;
            }
            int paddingTopWithBorderheight = parent.Padding.Top;//父控件的上边界
            int paddingBottomWithBorderheight = parent.Padding.Bottom;//父控件的下边界
            int topSpaceForChildControl = parentClientHeight;

            int count = parent.Controls.Count; //控件的个数
            double totalHeight = 0; //所有控件高之和
            int totalmargin = 0; //所有控件外边距之和
            int top = 0;
            for (int i = 0; i < count; ++i)
            {
                var control = parent.Controls[i];
                totalHeight += control.Height;
                totalmargin += control.Margin.Top + control.Margin.Bottom;
                topSpaceForChildControl -= control.Top - top;
                top = control.Bottom;
            }
            // Example: client height 200, A at Top 5 with height 40, B at Top 50 with height 60,
            // each with margins 3/3. The gaps of 5 and 5 leave 190, and the margins of 12 leave
            // 178. A = 40*178/100 = 71.2 -> 71 and B = 60*178/100 = 106.8 -> 107, stacked at 5 and
            // 76.
            topSpaceForChildControl = topSpaceForChildControl - totalmargin;

            // Margins are taken out of the shared height but not inserted between children; each
            // child starts at the previous child's new Bottom.
            int currentPosY = parent.Controls[0].Top;
            //控件在父控件中的位置以及调整其大小
            for (int i = 0; i < count; ++i)
            {
                if (totalHeight != 0)
                {
                    Control control = parent.Controls[i];
                    control.Height = Math.Max(min_size, Convert.ToInt32((control.Height * topSpaceForChildControl) / totalHeight));
                    control.Top = currentPosY;
                    currentPosY = control.Bottom;
                }
            }
        }

        /// <summary>
        /// 控件最小高度随其父控件自适应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void DistributeMinimumHeight(object sender, EventArgs e)
        {
            // Like DistributeHeight, margins included, but applied to MinimumSize.Height. The new
            // minimum is set before Height, so the old minimum cannot keep the child taller.
            Control parent = (Control)sender;
            int parentClientHeight = parent.ClientSize.Height;//父控件的高度
            if (parent.Controls.Count == 0 || parent.Height < max_size)
            {
                return;
            }
            int paddingTopWithBorderheight = parent.Padding.Top;//父控件的上边界
            int paddingBottomWithBorderheight = parent.Padding.Bottom;//父控件的下边界
            int leftSpace = parentClientHeight;
            int count = parent.Controls.Count; //控件的个数
            double totalMinimizeHeight = 0; //所有控件最小高之和
            int totalmargin = 0; //所有控件外边距之和
            int top = 0;
            for (int i = 0; i < count; ++i)
            {
                var control = parent.Controls[i];
                totalMinimizeHeight += control.MinimumSize.Height;
                totalmargin += control.Margin.Top + control.Margin.Bottom;
                leftSpace -= control.Top - top;
                top = control.Bottom;

            }
            leftSpace = leftSpace - totalmargin;

            int currentPosY = parent.Controls[0].Top;
            //控件在父控件中的位置以及调整其最小化的大小
            for (int i = 0; i < count; ++i)
            {
                if (totalMinimizeHeight != 0)
                {
                    var control = parent.Controls[i];
                    control.MinimumSize = new Size(control.MinimumSize.Width,
                        Math.Max(min_size, Convert.ToInt32((control.MinimumSize.Height * leftSpace) / totalMinimizeHeight)));
                    control.Height = control.MinimumSize.Height;
                    control.Top = currentPosY;
                    currentPosY = control.Bottom;
                }
            }
        }

        /// <summary>
        /// 控件最大高度随其父控件自适应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void DistributeMaximumHeight(object sender, EventArgs e)
        {
            // Like DistributeMinimumHeight, but it rewrites MaximumSize.Height. A child with a
            // maximum height of 0 ends up with a maximum and height of min_size.
            Control parent = (Control)sender;
            int parentClientHeight = parent.ClientSize.Height;//父控件的高度
            if (parent.Controls.Count == 0 || parent.Height < max_size)
            {
                return;
            }
            int paddingTopWithBorderheight = parent.Padding.Top;//父控件的上边界
            int paddingBottomWithBorderheight = parent.Padding.Bottom;//父控件的下边界
            int leftSpace = parentClientHeight;

            int count = parent.Controls.Count; //控件的个数
            double totalMaximizeHeight = 0; //所有控件最大高之和
            int totalmargin = 0; //所有控件外边距之和
            int top = 0;
            for (int i = 0; i < count; ++i)
            {
                var control = parent.Controls[i];
                totalMaximizeHeight += control.MaximumSize.Height;
                totalmargin += control.Margin.Top + control.Margin.Bottom;
                leftSpace -= control.Top - top;
                top = control.Bottom;

            }
            leftSpace = leftSpace - totalmargin;

            int currentPosY = parent.Controls[0].Top;
            //控件在父控件中的位置以及调整其最大化的大小
            for (int i = 0; i < count; ++i)
            {
                if (totalMaximizeHeight != 0)
                {
                    var control = parent.Controls[i];
                    control.MaximumSize = new Size(control.MaximumSize.Width,
                        Math.Max(min_size, Convert.ToInt32((control.MaximumSize.Height * leftSpace) / totalMaximizeHeight)));
                    control.Height = control.MaximumSize.Height;
                    control.Top = currentPosY;
                    currentPosY = control.Bottom;
                }
            }
        }

        /// <summary>
        /// 每个子控件宽度撑满父控件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void StretchChildWidths(object sender, EventArgs e)
        {
            // Gives each child, independently, the full client width minus an inset. Children are
            // only resized, not moved, and the parent's padding is not subtracted.
            Control parent = (Control)sender;
            if (parent.Controls.Count > 0 && parent.Width >= max_size)
            {
                int leftSpace = parent.ClientSize.Width;//父控件的宽度
                // Exact type test: a class derived from FlowLayoutPanel takes the non-flow branch.
                bool isFlow = parent.GetType() == typeof(FlowLayoutPanel);
                foreach (Control control in parent.Controls)
                {
                    // In a FlowLayoutPanel only the child's left and right margins are reserved;
                    // elsewhere the child's Left is reserved on both sides. Example: client width
                    // 400 and Left 20 give a width of 400 - 40 = 360, leaving 20 pixels on the
                    // right.
                    int occupied = isFlow ? control.Margin.Left + control.Margin.Right : 2 * control.Left;
                    control.Width = Math.Max(min_size, leftSpace - occupied);
                }
            }
        }

        /// <summary>
        /// 每个子控件最小宽度撑满父控件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void StretchMinimumWidths(object sender, EventArgs e)
        {
            // Same inset rule as StretchChildWidths, but the parent's left and right padding are
            // subtracted first. The result becomes the child's minimum width as well as its width.
            Control parent = (Control)sender;
            if (parent.Controls.Count > 0 && parent.Width >= max_size)
            {
                int parentClientWidth = parent.ClientSize.Width;//父控件的宽度
                int padding = parent.Padding.Left + parent.Padding.Right;//父控件的左右边界
                int leftSpace = parentClientWidth - padding;
                bool isFlow = parent.GetType() == typeof(FlowLayoutPanel);
                foreach (Control control in parent.Controls)
                {
                    int occupied = isFlow ? control.Margin.Left + control.Margin.Right : 2 * control.Left;
                    int width = leftSpace - occupied;
                    // Children whose minimum width already equals the target are left alone, so a
                    // repeated call with an unchanged parent changes nothing.
                    if (control.MinimumSize.Width != width)
                    {
                        control.MinimumSize = new Size(Math.Max(min_size, width), control.MinimumSize.Height);
                        // Width receives the unfloored value while MinimumSize is floored at
                        // min_size. When the target is below 1, the control's minimum of 1 decides
                        // its actual width.
                        control.Width = width;
                    }
                }
            }
        }

        /// <summary>
        /// 每个子控件最大宽度撑满父控件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void StretchMaximumWidths(object sender, EventArgs e)
        {
            // Sets both maximum width and width to the client width less the inset, without
            // subtracting padding. MaximumSize is set first, so an older, smaller maximum cannot
            // cap the new width.
            Control parent = (Control)sender;
            if (parent.Controls.Count > 0 && parent.Width >= max_size)
            {
                int leftSpace = parent.ClientSize.Width;//父控件的宽度
                bool isFlow = parent.GetType() == typeof(FlowLayoutPanel);
                foreach (Control control in parent.Controls)
                {
                    int occupied = isFlow ? control.Margin.Left + control.Margin.Right : 2 * control.Left;
                    control.MaximumSize = new Size(Math.Max(min_size, leftSpace - occupied), control.MaximumSize.Height);
                    control.Width = leftSpace - occupied;
                }
            }
        }

        /// <summary>
        /// 每个子控件高度撑满父控件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void StretchChildHeights(object sender, EventArgs e)
        {
            // Vertical form of StretchChildWidths: flow panels reserve the top and bottom margins,
            // and other containers reserve the child's Top both above and below.
            Control parent = (Control)sender;
            if (parent.Controls.Count > 0 && parent.Height >= max_size)
            {
                int leftSpace = parent.ClientSize.Height;//父控件的高度
                bool isFlow = parent.GetType() == typeof(FlowLayoutPanel);
                foreach (Control control in parent.Controls)
                {
                    int occupied = isFlow ? control.Margin.Top + control.Margin.Bottom : 2 * control.Top;
                    control.Height = Math.Max(min_size, leftSpace - occupied);
                }
            }
        }

        /// <summary>
        /// 每个子控件最小高度撑满父控件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void StretchMinimumHeights(object sender, EventArgs e)
        {
            // Sets each child's minimum height and height from the full client height less the
            // inset. Unlike StretchMinimumWidths, it neither subtracts padding nor skips children
            // that are already at the target.
            Control parent = (Control)sender;
            if (parent.Controls.Count > 0 && parent.Height >= max_size)
            {
                int leftSpace = parent.ClientSize.Height;//父控件的高度
                bool isFlow = parent.GetType() == typeof(FlowLayoutPanel);
                foreach (Control control in parent.Controls)
                {
                    int occupied = isFlow ? control.Margin.Top + control.Margin.Bottom : 2 * control.Top;
                    control.MinimumSize = new Size(control.MinimumSize.Width, Math.Max(min_size, leftSpace - occupied));
                    control.Height = leftSpace - occupied;
                }
            }
        }

        /// <summary>
        /// 每个子控件最大高度撑满父控件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void StretchMaximumHeights(object sender, EventArgs e)
        {
            // Vertical counterpart of StretchMaximumWidths: the maximum height is floored at
            // min_size, then the height is set to the unfloored value.
            Control parent = (Control)sender;
            if (parent.Controls.Count > 0 && parent.Height >= max_size)
            {
                int leftSpace = parent.ClientSize.Height;//父控件的高度
                bool isFlow = parent.GetType() == typeof(FlowLayoutPanel);
                foreach (Control control in parent.Controls)
                {
                    int occupied = isFlow ? control.Margin.Top + control.Margin.Bottom : 2 * control.Top;
                    control.MaximumSize = new Size(control.MaximumSize.Width, Math.Max(min_size, leftSpace - occupied));
                    control.Height = leftSpace - occupied;
                }
            }
        }

        /// 计算最后一个控件之前所占的水平空间
        private static int CalculateIndexOfIndependentFlow(Control c, out Control lastCell)
        {
            // Returns the horizontal space to the left of the last child's content and hands that
            // child back through lastCell. For an exact FlowLayoutPanel, the last child is the
            // last in the collection. The space is the outer widths (margins plus width) of the
            // visible children before it, counted only when FlowDirection is LeftToRight, plus the
            // last child's own margins.
            int lastIdx = -100;
            int index = 0;
            var count = c.Controls.Count;
            int SpacesValue = 0;
            if (c.GetType() == typeof(FlowLayoutPanel))
            {
                // For an empty panel count - 1 is -1 and this indexer throws, so callers must
                // ensure the container has at least one child.
                lastCell = c.Controls[count - 1];
                FlowDirection direct = ((FlowLayoutPanel)c).FlowDirection;

                for (int k = 0; k < count - 1; ++k)
                {
                    Control control = c.Controls[k];
                    if (control.Visible && direct == FlowDirection.LeftToRight)
                        SpacesValue += control.Margin.Left + control.Margin.Right + control.Width;
                }
                // Example in a left-to-right flow: two visible children of width 100 with margins
                // 3/3 before the last, whose margins are also 3/3, give 106 + 106 + 6 = 218.
                SpacesValue += lastCell.Margin.Left + lastCell.Margin.Right;
            }
            else
            {
                // Placeholder that is kept only when the container has no children; the result is
                // then computed from the placeholder's own margins and Left.
                lastCell = new Control();
                foreach (Control control in c.Controls)
                {
                    // index == 0 makes the first child the initial pick whatever its Left, so -100
                    // only seeds the comparison. Because the test is >=, a later child with an
                    // equal Left replaces an earlier one.
                    if (index == 0 || control.Left >= lastIdx)
                    {
                        lastIdx = control.Left;
                        lastCell = control;
                    }
                    index = index + 1;
                }
                // Example: a chosen child at Left 300 with margins 3/3 gives 306.
                SpacesValue = lastCell.Margin.Left + lastCell.Margin.Right + lastCell.Left;
            }
            return SpacesValue;
        }

        /// <summary>
        /// Vertical form of the helper. In a flow panel, the preceding visible children's heights
        /// count only when FlowDirection is TopDown. Other containers pick the child with the
        /// largest Top (ties go to the later child) and return its Top plus its top and bottom
        /// margins.
        /// </summary>
        private static int CalculateIndexOfIndependentVerti(Control c, out Control lastCell)
        {
            int lastIdx = -100;
            int index = 0;
            var count = c.Controls.Count;
            int SpacesValue = 0;
            if (c.GetType() == typeof(FlowLayoutPanel))
            {
                lastCell = c.Controls[count - 1];
                FlowDirection direct = ((FlowLayoutPanel)c).FlowDirection;

                for (int k = 0; k < count - 1; ++k)
                {
                    Control control = c.Controls[k];
                    if (control.Visible && direct == FlowDirection.TopDown)
                        SpacesValue += control.Margin.Top + control.Margin.Bottom + control.Height;
                }
                SpacesValue += lastCell.Margin.Top + lastCell.Margin.Bottom;
            }
            else
            {
                lastCell = new Control();
                foreach (Control control in c.Controls)
                {
                    if (index == 0 || control.Top >= lastIdx)
                    {
                        lastIdx = control.Top;
                        lastCell = control;
                    }
                    index = index + 1;
                }
                SpacesValue = lastCell.Margin.Top + lastCell.Margin.Bottom + lastCell.Top;
            }
            return SpacesValue;
        }

        /// <summary>
        /// 使得最后一列/行的控件体现出自适应效果
        /// 宽度调整
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void FitWidthToRemaining(object sender, EventArgs e)
        {
            // Container handler that resizes only the last child, as chosen by
            // CalculateIndexOfIndependentFlow. That child's width becomes the client width left
            // over after the padding and the space measured before it.
            Control c = (System.Windows.Forms.Control)sender;
            int parent_width = c.ClientSize.Width;//父控件的宽度
            if (c.Controls.Count == 0 || c.Width < max_size)
            {
                return;
            }
            int paddingLeftWithBorderWidth = c.Padding.Left;//父控件的左边界
            int paddingRightWithBorderWidth = c.Padding.Right;//父控件的右边界
            int leftSpace = parent_width - paddingLeftWithBorderWidth - paddingRightWithBorderWidth;

            int space = CalculateIndexOfIndependentFlow(c, out Control lastCell);
            int spaceRight = leftSpace - space;

            // Nothing changes when no space is left, so the last child keeps its width rather than
            // shrinking. Example: client 500 with padding 5/5 leaves 490; a last child at Left 300
            // with margins 3/3 uses 306, so its width becomes 184.
            if (spaceRight <= 0)
                return;

            lastCell.Width = Math.Max(min_size, spaceRight);
        }

        /// <summary>
        /// 使得最后一列/行的控件能体现出最小尺寸自适应效果
        /// 最小宽度调整
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void FitMinimumWidthToRemaining(object sender, EventArgs e)
        {
            // Same calculation as FitWidthToRemaining, but the remainder goes into the last
            // child's minimum width and then its width. There is no early return, so a
            // non-positive remainder sets both to min_size.
            Control c = (System.Windows.Forms.Control)sender;
            int parent_width = c.ClientSize.Width;//父控件的宽度
            if (c.Controls.Count == 0 || c.Width < max_size)
            {
                return;
            }
            int paddingLeftWithBorderWidth = c.Padding.Left;//父控件的左边界
            int paddingRightWithBorderWidth = c.Padding.Right;//父控件的右边界
            int leftSpace = parent_width - paddingLeftWithBorderWidth - paddingRightWithBorderWidth;

            int space = CalculateIndexOfIndependentFlow(c, out Control lastCell);
            int spaceRight = leftSpace - space;

            lastCell.MinimumSize = new Size(Math.Max(min_size, spaceRight),
                        lastCell.MinimumSize.Height);
            lastCell.Width = lastCell.MinimumSize.Width;
        }

        /// <summary>
        /// 使得最后一列/行的控件能体现出最大尺寸自适应效果
        /// 最大宽度调整
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void FitMaximumWidthToRemaining(object sender, EventArgs e)
        {
            // Like FitMinimumWidthToRemaining, but using MaximumSize.Width; a non-positive
            // remainder caps the last child at min_size.
            Control c = (System.Windows.Forms.Control)sender;
            int parent_width = c.ClientSize.Width;//父控件的宽度
            if (c.Controls.Count == 0 || c.Width < max_size)
            {
                return;
            }
            int paddingLeftWithBorderWidth = c.Padding.Left;//父控件的左边界
            int paddingRightWithBorderWidth = c.Padding.Right;//父控件的右边界
            int leftSpace = parent_width - paddingLeftWithBorderWidth - paddingRightWithBorderWidth;

            int space = CalculateIndexOfIndependentFlow(c, out Control lastCell);
            int spaceRight = leftSpace - space;

            lastCell.MaximumSize = new Size(Math.Max(min_size, spaceRight),
                        lastCell.MaximumSize.Height);
            lastCell.Width = lastCell.MaximumSize.Width;
        }

        /// <summary>
        /// 使得最后一列/行的控件能体现出自适应效果
        /// 高度调整
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void FitHeightToRemaining(object sender, EventArgs e)
        {
            // Vertical form using CalculateIndexOfIndependentVerti. Unlike FitWidthToRemaining it
            // has no early return, so a non-positive remainder gives the last child a height of
            // min_size.
            var countControl = ((Control)sender).Controls.Count;
            if (countControl > 0 && ((Control)sender).Height >= max_size)
            {
                Control parent = (System.Windows.Forms.Control)sender;
                int parent_height = parent.ClientSize.Height;//父控件的高度
                int paddingTop = parent.Padding.Top;//父控件的上边界
                int paddingBottom = parent.Padding.Bottom;//父控件的下边界
                int totalSpaceForLastControl = parent_height - paddingTop - paddingBottom;

                int totalHeightOfLastControl = CalculateIndexOfIndependentVerti(parent, out Control lastCell);
                int SpaceRemain = totalSpaceForLastControl - totalHeightOfLastControl;
                lastCell.Height = Math.Max(min_size, SpaceRemain);
            }
        }

        /// <summary>
        /// 使得最后一列/行的控件能体现出最小尺寸自适应效果
        /// 最小高度调整
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void FitMinimumHeightToRemaining(object sender, EventArgs e)
        {
            // Minimum-height variant: MinimumSize.Height receives the floored remainder first, and
            // Height then copies it.
            var countControl = ((Control)sender).Controls.Count;
            if (countControl > 0 && ((Control)sender).Height >= max_size)
            {
                Control parent = (System.Windows.Forms.Control)sender;
                int parent_height = parent.ClientSize.Height;//父控件的高度
                int paddingTop = parent.Padding.Top;//父控件的上边界
                int paddingBottom = parent.Padding.Bottom;//父控件的下边界
                int totalSpaceForLastControl = parent_height - paddingTop - paddingBottom;

                int totalHeightOfLastControl = CalculateIndexOfIndependentVerti(parent, out Control lastCell);
                int SpaceRemain = totalSpaceForLastControl - totalHeightOfLastControl;

                lastCell.MinimumSize = new Size(lastCell.MinimumSize.Width,
                    Math.Max(min_size, SpaceRemain));
                lastCell.Height = lastCell.MinimumSize.Height;
            }
        }

        /// <summary>
        /// 使得最后一列/行的控件能体现出最大尺寸自适应效果
        /// 最大高度调整
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void FitMaximumHeightToRemaining(object sender, EventArgs e)
        {
            // Maximum-height variant: MaximumSize.Height receives the floored remainder, and
            // Height then copies it.
            var countControl = ((Control)sender).Controls.Count;
            if (countControl > 0 && ((Control)sender).Height >= max_size)
            {
                Control parent = (System.Windows.Forms.Control)sender;
                int parent_height = parent.ClientSize.Height;//父控件的高度
                int paddingTop = parent.Padding.Top;//父控件的上边界
                int paddingBottom = parent.Padding.Bottom;//父控件的下边界
                int totalSpaceForLastControl = parent_height - paddingTop - paddingBottom;

                int totalHeightOfLastControl = CalculateIndexOfIndependentVerti(parent, out Control lastCell);
                int SpaceRemain = totalSpaceForLastControl - totalHeightOfLastControl;


                lastCell.MaximumSize = new Size(lastCell.MaximumSize.Width,
                    Math.Max(min_size, SpaceRemain));
                lastCell.Height = lastCell.MaximumSize.Height;
            }
        }
        #endregion

        #region 居中
        /// <summary>
        /// 横向剧中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void CenterFirstHorizontally(object sender, EventArgs e)
        {
            // Moves only the first child in the collection and leaves its width unchanged. This
            // guard requires a width of 1, not max_size.
            Control p = (System.Windows.Forms.Control)sender;
            if (p.Controls.Count > 0 && p.Width >= 1)
            {
                Control c = p.Controls[0];
                int parentClientWidth = p.ClientSize.Width;//父控件的宽度
                int paddingLeftWithBorderWidth = p.Padding.Left;//父控件的左边界
                int paddingRightWithBorderWidth = p.Padding.Right;//父控件的右边界
                int leftSpace = parentClientWidth - paddingLeftWithBorderWidth - paddingRightWithBorderWidth;
                // Integer division rounds down. Example: client 300, no padding, child width 100
                // with margins 3/3 gives (300 - 106) / 2 = 97. The result is measured from the
                // client edge without adding Padding.Left.
                int x = (int)(leftSpace - (c.Width + c.Margin.Left + c.Margin.Right)) / 2;
                c.Left = x;
            }
        }

        /// <summary>
        /// 纵向居中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void CenterFirstVertically(object sender, EventArgs e)
        {
            // Vertical form: the first child's Top becomes half of the client height less the
            // padding and its outer height. Example: client height 120, no padding, child height
            // 30 with margins 3/3 gives (120 - 36) / 2 = 42.
            Control p = (System.Windows.Forms.Control)sender;
            if (p.Controls.Count > 0 && p.Height >= 1)
            {
                Control c = p.Controls[0];
                int parentClientWidth = p.ClientSize.Height; //父控件的高 度
                int paddingLeftWithBorderWidth = p.Padding.Top;//父控件的上边界
                int paddingRightWithBorderWidth = p.Padding.Bottom;//父控件的下边界
                int leftSpace = parentClientWidth - paddingLeftWithBorderWidth - paddingRightWithBorderWidth;
                int x = (int)(leftSpace - (c.Height + c.Margin.Top + c.Margin.Bottom)) / 2;
                c.Top = x;
            }
        }

        /// <summary>
        /// 使得只存在一个子控件的控件具备子控件自适应父控件的功能。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void ScaleAndCenterFirstChild(object sender, EventArgs e)
        {
            // Scales the first child so that the ratio of its width to width + 2 * Left stays the
            // same against the available width, then centers it.
            Control p = (System.Windows.Forms.Control)sender;
            if (p.Controls.Count > 0 && p.Width > 0)
            {

                Control c = p.Controls[0];
                int parentClientWidth = p.ClientSize.Width;//父控件的宽度
                int paddingLeftWithBorderWidth = p.Padding.Left;//父控件的左边界
                int paddingRightWithBorderWidth = p.Padding.Right;//父控件的右边界
                int leftSpace = parentClientWidth - paddingLeftWithBorderWidth - paddingRightWithBorderWidth;
                int x = c.Left;
                int y = c.Width + 2 * x;
                // y is 0 only when width + 2 * Left is 0; returning here avoids an integer
                // DivideByZeroException.
                if (y == 0)
                    return;
                // Integer arithmetic that multiplies before it divides, so the result is
                // truncated. Example: 400 available, no margins, width 200 at Left 50 gives y =
                // 300, a new width of 400 * 200 / 300 = 266 and a Left of (400 - 266) / 2 = 67.
                c.Width = ((leftSpace - (c.Margin.Left + c.Margin.Right)) * c.Width) / y;
                c.Left = (leftSpace - (c.Width + c.Margin.Left + c.Margin.Right)) / 2;
            }
        }

        /// <summary>
        /// 维持最后一列控件的背景宽度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void AlignLastToRight(object sender, EventArgs e)
        {
            // Shifts the last child in the collection without resizing it. The shift is the client
            // width less both paddings, minus the child's current Right. Example: client 500,
            // padding 10/10 and Right 420 give a shift of 60, so Right becomes 480. There is no
            // max_size guard, and a negative difference moves the child left.
            Control parent = (System.Windows.Forms.Control)sender;
            int count = parent.Controls.Count;
            if (count > 0)
            {
                Control last_cell = parent.Controls[count - 1];
                int right_border = last_cell.Right;
                int parent_width = parent.ClientSize.Width;
                int padd_left = parent.Padding.Left;
                int padd_right = parent.Padding.Right;
                int delta_left = parent_width - padd_left - padd_right - right_border;
                last_cell.Left = last_cell.Left + delta_left;
            }
        }
        #endregion

        #region 主服务上面的控件自适应
        /// <summary>
        /// 基于顺序垂直布局的动态调整控件高度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void FitHeightToChildren(object sender, EventArgs e)
        {
            // Sets the container's Height to the largest child Bottom, so the lowest child just
            // fits. The running maximum starts at 0, so if every Bottom is 0 or less, the height
            // becomes 0.
            Control parent = (System.Windows.Forms.Control)sender;
            int count = parent.Controls.Count;
            if (count > 0)
            {
                int HeightOfParent = 0;
                foreach(Control c in parent.Controls)
                {
                    HeightOfParent = Math.Max(c.Bottom, HeightOfParent);
                }
                parent.Height = HeightOfParent;
            }
        }

        /// <summary>
        /// 基于顺序水平布局的动态调整控件宽度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void FitWidthToChildren(object sender, EventArgs e)
        {
            // Horizontal form: the container's Width becomes the largest child Right.
            Control parent = (System.Windows.Forms.Control)sender;
            int count = parent.Controls.Count;
            if (count > 0)
            {
                int WidthOfParent = 0;
                foreach (Control c in parent.Controls)
                {
                    WidthOfParent = Math.Max(c.Right, WidthOfParent);
                }
                parent.Width = WidthOfParent;
            }
        }
        #endregion

        #region 布局管理器上的控件自适应(运用自适应的最后一个动作来代替主服务，当然也兼顾主服务函数)
        /// <summary>
        /// 垂直布局管理器上的控件自适应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void GrowParentHeight(object sender, EventArgs e)
        {
            // Handler whose sender is a child; it resizes the child's parent rather than the
            // child. A control with no parent is ignored.
            Control current = (System.Windows.Forms.Control)sender;
            if(current.Parent == null)
            {
                return;
            }
            // Outside a FlowLayoutPanel, the parent is made just tall enough to reach the sender's
            // Bottom.
            int heightOfGridLayoutPanel = current.Bottom;
            if(current.Parent.GetType() == typeof(System.Windows.Forms.FlowLayoutPanel))
            {
                Control last;
                // In an exact FlowLayoutPanel, the height is the space the helper measures before
                // the panel's last child plus the sender's own client height, not the last child's
                // height.
                heightOfGridLayoutPanel = CalculateIndexOfIndependentVerti(current.Parent, out last) + current.ClientSize.Height;
            }
            current.Parent.Height = heightOfGridLayoutPanel;
        }

        /// <summary>
        /// 水平布局管理器上的控件大小自适应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void GrowParentWidth(object sender, EventArgs e)
        {
            // Horizontal form of GrowParentHeight. The parent's Width becomes the sender's Right;
            // in an exact FlowLayoutPanel it becomes the helper's measured width plus the sender's
            // client width.
            Control current = (System.Windows.Forms.Control)sender;
            if (current.Parent == null)
            {
                return;
            }
            int widthOfGridLayoutPanel = current.Right;
            if (current.Parent.GetType() == typeof(System.Windows.Forms.FlowLayoutPanel))
            {
                Control last;
                widthOfGridLayoutPanel = CalculateIndexOfIndependentFlow(current.Parent, out last) + current.ClientSize.Width;
            }
            current.Parent.Width = widthOfGridLayoutPanel;
        }

        /// <summary>
        /// 水平布局管理器上的控件最小宽度调整
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void FitToParentWidth(object sender, EventArgs e)
        {
            // Sizes the sender, not the parent. Its minimum width and width become the parent's
            // client width, less the helper's measured space when the parent is an exact
            // FlowLayoutPanel. Padding is not subtracted and no min_size floor is applied.
            Control current = (System.Windows.Forms.Control)sender;
            if (current.Parent == null)
            {
                return;
            }
            int widthPPP = current.Parent.ClientSize.Width;
            if (current.Parent.GetType() == typeof(System.Windows.Forms.FlowLayoutPanel))
            {
                Control last;
                widthPPP = widthPPP - CalculateIndexOfIndependentFlow(current.Parent, out last);
            }
            current.MinimumSize = new Size(widthPPP, current.MinimumSize.Height);
            current.Width = widthPPP;
        }
        #endregion

        #region 控件尺寸被子控件撑满

        /// <summary>
        /// WebBrowser高度随文档内容自适应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void FitWebBrowserHeight(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            // DocumentCompleted handler that makes the browser as tall as the loaded body's scroll
            // rectangle, and returns when it already has that height.
            WebBrowser browser = (System.Windows.Forms.WebBrowser)sender;
            var scrollHeight = browser.Document.Body.ScrollRectangle.Height;
            if (scrollHeight == browser.Height)
                return;
            browser.Height = scrollHeight;
        }

        /// <summary>
        /// 水平FlowLayoutPanel的尺寸随子控件的尺寸增加而变大
        /// </summary>
        /// <param name="lp"></param>
        public static void LayoutChildrenHorizontally(Control lp)
        {
            // Called directly with the container rather than as an event handler. Each child's
            // current Left is read as its gap after the previous child's Right, so children are
            // laid end to end in collection order. The container is widened to the last Right plus
            // the first child's gap. Example: A with Left 5 and width 50 and B with Left 5 and
            // width 40 end up at 5 and 60, and the width becomes 100 + 5 = 105. Because each Left
            // is rewritten to an absolute position, a second call reads it as a gap again and
            // moves the children further right.
            if (lp.Controls.Count > 0)
            {
                int total = 0;
                foreach (Control c in lp.Controls)
                {
                    c.Left = total + c.Left;
                    total = c.Right;
                }
                lp.Width = total + lp.Controls[0].Left;
            }
        }

        /// <summary>
        /// 垂直FlowLayoutPanel的尺寸随子控件的尺寸增加而变大
        /// </summary>
        /// <param name="lp"></param>
        public static void LayoutChildrenVertically(Control lp)
        {
            // Vertical form: each Top is read as a gap below the previous Bottom, and the
            // container's Height becomes the last Bottom plus the first child's Top.
            if (lp.Controls.Count > 0)
            {
                int total = 0;
                foreach (Control c in lp.Controls)
                {
                    c.Top = total + c.Top;
                    total = c.Bottom;
                }
                lp.Height = total + lp.Controls[0].Top;

            }
        }
        #endregion

        #region 控件相互遮挡不互相影响的规则
        /// <summary>
        /// Handler whose sender is a child. It moves the next child in the parent's collection so
        /// that its Left equals the sender's Right; that child's size and Top are untouched. The
        /// last child, or a sender with no parent, causes no change.
        /// </summary>
        public static void AlignNextControl(object sender, EventArgs e)
        {
            Control s = sender as Control;
            if (s.Parent == null)
                return;
            Control parent = s.Parent;
            var count = parent.Controls.Count;

            // IndexOf finds the sender because the sender is one of its parent's children.
            int left_pre = parent.Controls.IndexOf(s);
            //最后一个
            if (left_pre + 1 == count)
                return;
            parent.Controls[left_pre + 1].Left = s.Right;

        }
        #endregion
    }
}
