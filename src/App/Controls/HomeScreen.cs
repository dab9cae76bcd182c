/*
 * Draws an animated home scene from an SVG file into a PictureBox and turns four named groups of
 * its elements into clickable menu bubbles. While the screen is active, a 100 ms timer drives each
 * tick. A tick moves rising cloud elements, sometimes repositions decorative cloud shapes,
 * re-renders the document scaled to cover the picture box and updates hover state from the last
 * mouse position. Hovering changes the cursor and spawns new clouds from the hovered bubble.
 * Clicking the hovered bubble opens the matching screen, which is built on first use and then
 * cached.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Controls;
using Acoustics.Charting;
using App.Text;
using Experiments;

namespace App.Controls
{
    class HomeScreen : ScreenBase
    {
        SvgDocument svg;
        SvgElement cloudTemplate;
        /// <summary>
        /// Four fixed elements whose visibility and transform are randomized on even frames; they
        /// never enter the clouds list.
        /// </summary>
        List<SvgElement> cloudShapes;
        /// <summary>
        /// Elements spawned by hovered bubbles that drift upward each tick; the list is rebuilt
        /// every tick from the clouds that remain.
        /// </summary>
        List<SvgElement> clouds;
        /// <summary>
        /// Keyed by menu id; hit testing and FindHoveredMenu both walk its values.
        /// </summary>
        Dictionary<string, Bubble> menus;

        private const string ApparatusMenu = "apparatus_menu";
        private const string ApparatusOverlay = "apparatus_overlay";
        private const string ApparatusIcon = "apparatus_icon";
        private const string ApparatusText = "apparatus_text";

        private const string ExperimentMenu = "experiment_menu";
        private const string ExperimentOverlay = "experiment_overlay";
        private const string ExperimentIcon = "experiment_icon";
        private const string ExperimentText = "experiment_text";

        private const string AssessmentMenu = "assessment_menu";
        private const string AssessmentOverlay = "assessment_overlay";
        private const string AssessmentIcon = "assessment_icon";
        private const string AssessmentText = "assessment_text";

        private const string ProgressMenu = "progress_menu";
        private const string ProgressOverlay = "progress_overlay";
        private const string ProgressIcon = "progress_icon";
        private const string ProgressText = "progress_text";


        private const string Cloud = "cloud";

        /// <summary>
        /// frame wraps at this even value, so the even/odd alternation that AnimateClouds and
        /// SpawnCloud rely on continues across the wrap.
        /// </summary>
        private int frameLimit = 1000000;

        private Random random = new Random();

        private PictureBox scene;
        private Timer timer;
        private int frame;
        private float sceneWidth;
        private float sceneHeight;
        private bool animating;
        /// <summary>
        /// Holds (-1, -1) after the mouse leaves and (1, 1) from MouseEnter until the first
        /// MouseMove; UpdateBubblePositions passes whatever it holds to CheckHit.
        /// </summary>
        private Point mousePosition;

        private LessonListPage lessonListPage;
        private ExperimentView experimentView;
        private ResultsScreen resultsScreen;
        private ProgressScreen progressScreen;


        public HomeScreen(PanelHost host, TransitionBase transition) : base(host, transition)
        {
        }

        /// <summary>
        /// Called from the base constructor; the field initializers for frameLimit and random have
        /// already run, and the PictureBox becomes the root control.
        /// </summary>
        public override Control BuildControl()
        {
            scene = new PictureBox
            {
                Top = 0,
                Left = 0,
                Width = 100,
                Height = 200,
                BackColor = Theme.PrimaryColor,
                SizeMode = PictureBoxSizeMode.CenterImage,
                Margin = new Padding(0)
            };
            // SVG图形
            svg = new SvgDocument(System.IO.File.ReadAllText(AppConfig.HomePagePath));
            // Each Bubble receives the SVG registry to look up its elements and OnMenuClick as its
            // click callback.
            menus = new Dictionary<string, Bubble>();
            menus.Add(ApparatusMenu,
                new Bubble(ApparatusMenu, ApparatusOverlay, ApparatusIcon, ApparatusText, svg.registry, OnMenuClick));
            menus.Add(ExperimentMenu,
                new Bubble(ExperimentMenu, ExperimentOverlay, ExperimentIcon, ExperimentText, svg.registry, OnMenuClick));
            menus.Add(AssessmentMenu,
                new Bubble(AssessmentMenu, AssessmentOverlay, AssessmentIcon, AssessmentText, svg.registry, OnMenuClick));
            menus.Add(ProgressMenu, new Bubble(ProgressMenu, ProgressOverlay, ProgressIcon, ProgressText, svg.registry, OnMenuClick));
            cloudTemplate = svg.registry.GetElement(Cloud);

            cloudShapes = new List<SvgElement>();
            cloudShapes.Add(svg.registry.GetElement("culound1"));
            cloudShapes.Add(svg.registry.GetElement("culound2"));
            cloudShapes.Add(svg.registry.GetElement("culound3"));
            cloudShapes.Add(svg.registry.GetElement("culound4"));
            clouds = new List<SvgElement>();

            mousePosition = new Point(-1);

            // Starts disabled; OnActivated starts it through SetAnimating.
            timer = new Timer
            {
                Enabled = false,
                Interval = 100
            };
            timer.Tick += OnTimerTick;
            // The document's own size, which GetScale treats as the unscaled scene size.
            sceneWidth = svg.GetWidth();
            sceneHeight = svg.GetHeight();

            // Events
            scene.ClientSizeChanged += OnSceneResize;
            // Mouse handlers only record the position; hit testing happens during the timer tick,
            // so hover feedback lags by up to one tick.
            scene.MouseMove += OnSceneMouseMove;
            scene.MouseEnter += OnSceneMouseEnter;
            scene.MouseLeave += OnSceneMouseLeave;
            scene.Click += OnSceneClick;
            return scene;
        }

        /// <summary>
        /// 鼠标点击事件
        /// </summary>
        private void OnSceneClick(object sender, EventArgs e)
        {
            // Uses hover state from the latest tick rather than testing the click point itself.
            Bubble hovered = FindHoveredMenu();
            if (hovered == null)
            {
                return;
            }
            hovered.RaiseClick();
        }

        public override void OnActivated()
        {
            base.OnActivated();
            SetAnimating(true);


            host2.Menu.ApplyVisibility(new[] { StringTable.GetString494(), StringTable.GetString495() });
        }

        public override void OnDeactivated()
        {
            base.OnDeactivated();
            SetAnimating(false);
        }

        private void OnSceneMouseLeave(object sender, EventArgs e)
        {
            mousePosition = new Point(-1);
        }

        private void OnSceneMouseEnter(object sender, EventArgs e)
        {
            mousePosition = new Point(1);
        }

        private void OnSceneMouseMove(object sender, MouseEventArgs e)
        {
            mousePosition = new Point(e.X, e.Y);
        }

        private void OnSceneResize(object sender, EventArgs e)
        {
            RedrawScene(true);
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            // The timer is stopped for the whole tick and restarted only if animation is still on,
            // so ticks cannot overlap and SetAnimating(false) takes effect at the next check.
            timer.Enabled = false;
            if (!animating)
            {
                return;
            }
            AnimateClouds();
            RedrawScene();
            if (animating)
            {
                timer.Enabled = true;
            }
            frame++;
            frame %= frameLimit;
        }

        private void AnimateClouds()
        {
            int cloudCount = clouds.Count;

            // Shapes are reshuffled only on even frames and only once at least two clouds exist;
            // with exactly two, every shape ends up hidden because showing one also needs more
            // than two.
            if (frame % 2 == 0)
            {
                if (cloudCount > 1)
                {
                    for (var i = 0; i < cloudShapes.Count; i++)
                    {
                        SvgElement shape = cloudShapes[i];
                        var key = random.NextDouble();
                        // Each shape is shown with probability 0.3 per reshuffle and hidden
                        // otherwise.
                        shape.SetVisibility(key < 0.3f && cloudCount > 2);
                        if (shape.IsVisible2)
                        {
                            var rect = shape.GetBounds2();
                            float cx = rect.X + rect.Width / 2;
                            float cy = rect.Y + rect.Height / 2;
                            // Next(-45, 45) yields -45 to 44 degrees, applied as a rotation about
                            // the shape's bounding-box center.
                            float randN = random.Next(-45, 45);
                            Matrix mat = new Matrix();
                            mat.RotateAt(randN, new PointF(cx, cy));
                            float left = -rect.Width;
                            float top = -rect.Height / 2;
                            float right = -left;
                            float bottom = -top;
                            // Appended after the rotation, the offset is drawn from [-width,
                            // width) horizontally and [-height/2, height/2) vertically; for 40 by
                            // 20 bounds that is x in [-40, 40) and y in [-10, 10).
                            mat.Translate(
                                (float) ((right - left) * random.NextDouble() + left),
                                (float) ((bottom - top) * random.NextDouble() + top),
                                MatrixOrder.Append
                            );
                            // The previous Matrix is disposed before it is replaced, releasing its
                            // GDI+ resource.
                            if (shape.Attributes.Transform != null)
                            {
                                shape.Attributes.Transform.Dispose();
                            }
                            shape.Attributes.Transform = mat;
                        }
                    }
                }
            }

            List<SvgElement> nc = new List<SvgElement>();
            var snapshot = new List<SvgElement>(clouds);
            for (var i = 0; i < cloudCount; i++)
            {
                SvgElement cloud = snapshot[i];
                // Because Next's upper bound is exclusive, each tick shifts a cloud by -4 to 3
                // horizontally and raises it by 10 to 14.
                var changeX = cloud.Attributes.CenterX + random.Next(-4, 4); //水平扰动
                var changeY = cloud.Attributes.CenterY - random.Next(10, 15); //垂直风速
                // A cloud at 0 or below on either axis is detached and dropped; one starting at y
                // 25 is gone after two or three ticks.
                if (changeX <= 0 || changeY <= 0)
                {
                    cloud.Detach();
                }
                else
                {
                    cloud.SetAttribute(StringTable.GetString131(), changeX.ToString(CultureInfo.InvariantCulture) ?? StringTable.GetString0(), false);
                    cloud.SetAttribute(StringTable.GetString132(), changeY.ToString(CultureInfo.InvariantCulture) ?? StringTable.GetString0(), false);
                    nc.Add(cloud);
                }
            }
            clouds = nc;
        }


        /// <summary>
        /// 开启动画
        /// </summary>
        public void SetAnimating(bool enabled)
        {
            // Sets both the timer and the flag; a tick already in progress checks the flag before
            // restarting the timer.
            animating = enabled;
            timer.Enabled = enabled;
        }

        /// <summary>
        /// 取得缩放比例
        /// </summary>
        public float GetScale()
        {
            var clientWidth = scene.ClientRectangle.Width;
            var clientHeight = scene.ClientRectangle.Height;

            var srWidth = clientWidth / sceneWidth;
            var srHeight = clientHeight / sceneHeight;
            // The larger ratio makes the scene cover the whole box and overflow in one direction:
            // a 400 by 400 scene in an 800 by 600 box gives max(2, 1.5) = 2.
            return Math.Max(srWidth, srHeight);
        }

        /// <summary>
        /// 绘制场景
        /// </summary>
        public void RedrawScene(bool redraw = false)
        {
            var scPercent = GetScale();
            // In that example the render is 800 by 800, and the PictureBox's CenterImage mode
            // shows its middle 600 rows.
            var width = System.Convert.ToInt32(sceneWidth * scPercent);
            var height = System.Convert.ToInt32(sceneHeight * scPercent);

            svg.RenderTopLeft(width, height);
            // Hit states are refreshed first so that SpawnCloud and UpdateCursor read current
            // values.
            UpdateBubblePositions();
            SpawnCloud();
            // A new bitmap is made only while clouds exist, when there is no image yet, or on the
            // forced redraw after a resize; otherwise the previous image stays.
            if (clouds.Count > 0 || scene.Image == null || redraw)
            {
                var bitmap = svg.CreateBitmap(width, height);
                if (scene.Image != null)
                {
                    // The replaced bitmap is disposed before the new one is assigned.
                    scene.Image.Dispose();
                }
                scene.Image = bitmap;
            }
            UpdateCursor();
        }

        /// <summary>
        /// 创建新的云朵
        /// </summary>
        private void SpawnCloud()
        {
            // Adds at most one cloud every other tick, only while a bubble is hovered, and none
            // once more than 100 exist, so the list tops out at 101.
            if (frame % 2 != 0)
            {
                return;
            }
            if (clouds.Count > 100)
            {
                return;
            }
            Bubble hovered = FindHoveredMenu();
            if (hovered == null)
            {
                return;
            }
            clouds.Add(hovered.CreateBubble());
        }

        /// <summary>
        /// 更新按钮位置
        /// </summary>
        private void UpdateBubblePositions()
        {
            var scPercent = GetScale();
            var width = System.Convert.ToInt32(sceneWidth * scPercent);
            var height = System.Convert.ToInt32(sceneHeight * scPercent);

            Point mouse = this.mousePosition;
            // Adds half the overflow to map picture-box coordinates into the rendered image; for
            // the 800 by 800 render in a 600-high box, the mouse y gains 100.
            var left = mouse.X + (width - scene.ClientRectangle.Width) / 2f;
            var top = mouse.Y + (height - scene.ClientRectangle.Height) / 2f;

            foreach (Bubble item in menus.Values)
            {
                item.CheckHit(left, top);
            }
        }

        private void UpdateCursor() {
            Bubble hovered = FindHoveredMenu();
            if (hovered == null && scene.Cursor != Cursors.Default) {
                scene.Cursor = Cursors.Default;
                return;
            }
            if (hovered != null && scene.Cursor != Cursors.Hand) {
                scene.Cursor = Cursors.Hand;
            }
        }

        /// <summary>
        /// 判断鼠标指上
        /// </summary>
        public Bubble FindHoveredMenu()
        {
            // Returns the first bubble, in dictionary enumeration order, whose IsHit is set, or
            // null when none is.
            foreach (Bubble bubble in menus.Values)
            {
                if (bubble.IsHit)
                {
                    return bubble;
                }
            }
            return null;
        }

        private void OnMenuClick(object sender, EventArgs e) {
            // Compares the bubble's FirstText with the menu ids; each branch builds its screen
            // once with a slide transition, caches it in a field and opens it.
            String menuId = ((Bubble)sender).FirstText;
            if (menuId == ApparatusMenu) {
                if (lessonListPage == null) {
                    lessonListPage = new LessonListPage(host2, ScreenBase.CreateSlideTransition(1));
                }
                lessonListPage.Open();
            }
            else if (menuId == ExperimentMenu)
            {
                if (experimentView == null)
                {
                    experimentView = new ExperimentView(host2, ScreenBase.CreateSlideTransition(1));
                }
                experimentView.Open();
            }
            else if (menuId == StringTable.GetString1014())
            {
                if (resultsScreen == null)
                {
                    resultsScreen = new ResultsScreen(host2, ScreenBase.CreateSlideTransition(1));
                }
                resultsScreen.Open();
            }
            else if (menuId == AssessmentMenu)
            {
                if (progressScreen == null)
                {
                    progressScreen = new ProgressScreen(host2, ScreenBase.CreateSlideTransition(1));
                }
                progressScreen.Open();
            }
        }
        

        /// <summary>
        /// Drops the cached lesson, experiment and results screens, so the next matching click
        /// constructs them again.
        /// </summary>
        public void ResetScreens()
        {
            lessonListPage = null;
            experimentView = null;
            resultsScreen = null;
        }
    }
}
