using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using App.Controls;
using App.Text;
using Acoustics.Charting;
using Controls;

namespace App.Experiments
{
    /// <summary>
    /// A slide that steps through the frames of an instrument scene with a slider.
    /// </summary>
    class ImageSliderPanel : SimulationView
    {

        /** The fields. */
        private PictureBox _picureBox;
        private Panel _controlPanel;
        private Slider _sceneSlider;
        /// <summary>
        /// Set when a scene render is requested while _backWork is busy; UpdateScenery then starts
        /// one more render, so several requests made during one render collapse into a single
        /// rerun.
        /// </summary>
        private bool _again;
        private BackgroundWorker _backWork;
        /// <summary>
        /// Separate worker for the magnifier cursor, so a scene render and a cursor render can run
        /// at the same time.
        /// </summary>
        private BackgroundWorker _backWork2;
        private SvgButton _magnifierBox;
        /// <summary>
        /// Magnifier cursor currently applied; kept so its icon handle can be released when the
        /// next cursor replaces it.
        /// </summary>
        private Cursor _cursor;
        private int _border = 10;
        private int _panelHeight = 60;
        private ToolTip _toolTip;

        /// <summary>
        /// Frees the icon handle made by Bitmap.GetHicon, which the Cursor built from it does not
        /// own.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr handle);

        /**
         * Creates the slider slide.
         */
        public ImageSliderPanel(PanelHost _parent, TransitionBase _slide, EventHandler _handler) 
            : base(_parent, _slide, _handler)
        {
        }

        /**
         * Create the content panel of this slide.
         */
        public override Control BuildControl()
        {

            /* create the big panel. */
            Panel _panel = ControlFactory.CreatePanel(10, 10, null);
            _toolTip = new System.Windows.Forms.ToolTip();
            _panel.BackColor = Theme.BackgroundColor;

            /* the main visualization panel. */
            _picureBox = new PictureBox()
            {
                Margin = new Padding(0),
                Padding = new Padding(0),
                Top = _border,
                Left = _border,
                SizeMode = PictureBoxSizeMode.CenterImage,
                BackColor = Theme.BackgroundColor
            };
            // Mouse moves drive the magnifier cursor rendering.
            _picureBox.MouseMove += this.PictureBoxMouseMoved;

            /* the control panel at the bottom. */
            _controlPanel = ControlFactory.CreatePanel(100, _panelHeight, null);
            _controlPanel.BackColor = Theme.BackgroundColor;

            /* a slider. */
            SvgDocument _sliderImage = new SvgDocument(ScienceVirtualLab.Properties.Resources.hor_slider_view);
            _sceneSlider = ControlFactory.CreateProgress(_sliderImage, 500, _panelHeight);

            /* Put the magnifier box together. */
            _magnifierBox = ControlFactory.CreateBadge(ScienceVirtualLab.Properties.Resources.magnifier_svg, _border, _border, true);
            // The badge is a child of the picture box, so it sits over the image at (_border,
            // _border).
            _picureBox.Controls.Add(_magnifierBox);
            _magnifierBox.Click += this.MagnifierClick;
            _toolTip.SetToolTip(_magnifierBox, StringTable.MagnifierToolTip());

            /* finally assemble all the content. */
            _controlPanel.Controls.Add(_sceneSlider);
            _panel.Controls.Add(_picureBox);
            _panel.Controls.Add(_controlPanel);

            /* listen to control panel resize. */
            _controlPanel.Resize += this.RepositionControlPane;
            // Resizing the outer panel resizes the picture box and renders the scene again.
            _panel.Resize += this.UpdatePanelSize;

            /* listen to control changes. */
            _sceneSlider.ValueChanged += new EventHandler(this.ChangeScene);

            /* prepare the background worker. */
            this._backWork = new BackgroundWorker();
            this._backWork.DoWork += this.CreateScenery;
            this._backWork.RunWorkerCompleted += this.UpdateScenery;
            this._backWork2 = new BackgroundWorker();
            this._backWork2.DoWork += this.CreateMagnifier;
            this._backWork2.RunWorkerCompleted += this.UpdateMagnifier;
            

            /* return the main panel. */
            return _panel;
        }

        /**
         * create and update control panel. 
         */
        private void RepositionControlPane(object sender, EventArgs e){

            int parentW = _controlPanel.Width;
            int parentH = _controlPanel.Height;
            // Centers the slider, e.g. a 800-wide panel and a 500-wide slider give Left = 150.
            _sceneSlider.Left = (parentW - _sceneSlider.Width) / 2;
            _sceneSlider.Top = (parentH - _sceneSlider.Height) / 2;
        }

        /**
         * Applies the magnifier cursor once it is created.
         */
        private void UpdateMagnifier(object sender, RunWorkerCompletedEventArgs e)
        {
            // A null result means CreateMagnifier failed; the plain arrow is shown instead.
            if (e.Result == null)
            {
                _picureBox.Cursor = System.Windows.Forms.Cursors.Arrow;
                return;
            }
            _picureBox.Cursor = (Cursor)e.Result;
            if(_cursor != null)
            {
                // The handle is read before Dispose, which clears it.
                IntPtr _oldHandle = _cursor.Handle;
                _cursor.Dispose();
                // DestroyIcon is a user32 import, so it is only called on Windows NT.
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    DestroyIcon(_oldHandle);
                }
            }
            // Owned from now on, and released when the next cursor arrives.
            _cursor = _picureBox.Cursor;
        }

        /**
         * Creates the magnifier cursor in the background.
         */
        private void CreateMagnifier(object sender, DoWorkEventArgs e)
        {
            
           /* collect all calculation. */
            object[] _data = (object[])e.Argument;
            // Layout must match the array built in PictureBoxMouseMoved: relative X, relative Y,
            // background color. The unboxing casts need exactly float and Color.
            float _atX = (float) _data[0];
            float _atY = (float) _data[1];
            Color _backColor = (Color) _data[2];

            /* request an image from the visualization. */
            ScaleBase _visualization = this.currentItem.GetInstrument();
            Size _imgDim = ControlFactory.ScaleSize(new Size(_picureBox.Width, _picureBox.Height));
            int _imgW = _imgDim.Width;
            int _imgH = _imgDim.Height;
            int _magW = ControlFactory.DefaultTileWidth;
            int _magH = ControlFactory.DefaultTileHeight;

            /* get an image. */
            try
            {
                /* compose the image. */
                Bitmap _image = _visualization.RenderBitmap(_imgW, _imgH, _magW, _magH, _atX, _atY,
                    _backColor, ContentAlignment.MiddleCenter);
                // GetHicon makes an icon handle separate from the bitmap, so the bitmap can be
                // disposed right after; the handle is destroyed later in UpdateMagnifier.
                Cursor _cursor = new Cursor(_image.GetHicon());

                /* dispose the image and applpy the result. */
                _image.Dispose();
                e.Result = _cursor;
            }
            catch
            {
                // Any rendering failure falls back to the arrow cursor.
                e.Result = null;
            }
        }

        /**
         * Moves the mouse above the visalization.
         */
        private void PictureBoxMouseMoved(Object sender, MouseEventArgs args)
        {
            // Only while the magnifier is checked; points within 4 pixels of the top or left edge
            // are ignored.
            if(!_magnifierBox.IsChecked || (args.Location.X < 4 || args.Location.Y<4))
            {
                return;
            }
            int _parentW = _picureBox.Width;
            int _parentH = _picureBox.Height;
            Point _atAbs = args.Location;
            // Position as a fraction of the box, e.g. X = 200 in a 400-wide box gives 0.5.
            // ResizePictureBox keeps width and height at least 1.
            float _atRelX = (float)_atAbs.X / (float)_parentW;
            float _atRelY = (float)_atAbs.Y / (float)_parentH;

            object[] _data = new object[] { 
                _atRelX, _atRelY, this._picureBox.BackColor
            };

            // Moves during a cursor render are dropped, not queued; the next move after it
            // finishes renders again.
            if (!this._backWork2.IsBusy)
            {
               this._backWork2.RunWorkerAsync(_data);
            }
        }

        /**
         * Renders the scene in the background.
         */
        private void CreateScenery(Object sender, DoWorkEventArgs args)
        {
            /* request an image from the visualization. */
            Size _dim = (Size)args.Argument;
            // Runs on a worker thread; CurrentStep was set on the UI thread before the worker
            // started.
            ScaleBase _visualization = this.currentItem.GetInstrument();
            args.Result = _visualization.RenderBitmap(_dim.Width, _dim.Height, ContentAlignment.MiddleCenter);
        }

        /**
         * Applies the rendered scene.
         */
        private void UpdateScenery(Object sender, RunWorkerCompletedEventArgs args)
        {
            /* update the image. */
            if(_picureBox.Image != null)
            {
                // The previous image is disposed here before the new one replaces it.
                _picureBox.Image.Dispose();
            }
            _picureBox.Image = (Image) args.Result;

            /* check whether painting should be redone. */
            if (_again && !this._backWork.IsBusy)
            {
                _again = false;
                // Uses the box size at rerun time, not the size when the request was made.
                this._backWork.RunWorkerAsync(new Size(_picureBox.Width, _picureBox.Height));
            }
        }

        /**
         * When the slider is moved.
         */
        private void ChangeScene(object sender, EventArgs e)
        {
            this.UpdateScene();
        }

        /**
         * Resize the picture box and the control panel.
         */
        private void ResizePictureBox()
        {
            int parentW = this.rootControl.Width;
            int parentH = this.rootControl.Height;

            /* decrease the chart's size. */
            this._picureBox.Width = Math.Max(1, parentW - 2 * _border);
            // Leaves room for the top border and the control panel, e.g. height 600 with panel 60
            // and border 10 gives 530.
            this._picureBox.Height = Math.Max(1, parentH - _panelHeight - _border);

            /* reposition the control panel. */
            this._controlPanel.Top = parentH - _panelHeight;
            this._controlPanel.Width = parentW;
        }

        /**
         * Update control panel.
         **/
        private void UpdatePanelSize(Object sender, EventArgs args)
        {
            ResizePictureBox();

            /* and update the scene. */
            if (this.currentItem.IsLoaded())
            {
                // Rendering waits until the item is loaded.
                this.UpdateScene();
            }
        }

        /**
         * Update the view when the panel is shown.
         */
        public override void RefreshContent()
        {
            ScaleBase _visualization = this.currentItem.GetInstrument();
            ResizePictureBox();
            // The handler ignores its arguments, so nulls are passed.
            RepositionControlPane(null, null);

            /* adjust the slider. */
            this._sceneSlider.Maximum = (float) _visualization.TickCount();
            // Every refresh starts again at the first step.
            this._sceneSlider.Value = 0;
            this._sceneSlider.Enabled = AppConfig.HasFullAccess(this.currentItem);

            /* adjust size of the animation. */
            this.UpdateScene();
        }

        /**
         * Calculate the scene for the current slider position.
         */
        private void UpdateScene()
        {
            /* send a screnshot request to the visualization. */
            ScaleBase _visualization = this.currentItem.GetInstrument();
            // The float slider value is rounded to a whole step; Convert.ToInt32 rounds halves to
            // even, so 2.5 gives 2.
            _visualization.CurrentStep = Convert.ToInt32(_sceneSlider.Value);
            _sceneSlider.Text = _visualization.DisplayText();

            /* start the background process. */
            if (!this._backWork.IsBusy)
            {
                this._backWork.RunWorkerAsync(new Size(_picureBox.Width, _picureBox.Height));
            }
            else this._again = true;
        }

        /**
         * Update the mouse cursor.
         */
        private void MagnifierClick(Object sender, EventArgs args)
        {
            /* update the cursor. */
            if(!_magnifierBox.IsChecked)
            {
                // Turning the magnifier off restores the arrow; the last magnifier cursor stays in
                // _cursor until replaced.
                _picureBox.Cursor = System.Windows.Forms.Cursors.Arrow;
            }
        }

    }
}
