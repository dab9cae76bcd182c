/*
 * Shows an SVG splash image for about six seconds while a background worker creates caches, then
 * opens MainForm if a user id is stored or LoginForm if not. The constructor runs
 * AppConfig.InitializeConfiguration before anything else reads configuration. The splash stays the
 * application's main form while hidden, and callbacks from the forms it opens close it, which ends
 * the message loop.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using App.Text;
using Controls;

namespace Acoustics.Charting
{
	public  class SplashForm : Form
	{
		private SvgDocument Source;
		
		private int angle;
		
		private Stopwatch loadStopWatch;
		
		private IContainer components;

		private Timer MoveBubbleTimer;

		private PictureBox _sceneBox;

		private BackgroundWorker _initWorker;
		
		private int maxAngle = 360;
		
		private int angleStep = 2;
		
		private int frameStep = 1;
		
		private System.Random _ran = new System.Random();
		
		private long totalTimeInMilliSeconds = 6000L;

		public SplashForm()
		{
			InitializeComponent();
			AppConfig.InitializeConfiguration();
			Icon = AppConfig.GetIcon();
			string svgText = System.IO.File.ReadAllText(AppConfig.SplashSvgPath);
			

			svgText = svgText.Replace(StringTable.GetString500(), Theme.FontFamilyName);
			this.Source = new SvgDocument(svgText);
			ModalDialog.DialogIcon = AppConfig.GetIcon();

			this.Height = Convert.ToInt32(Source.GetHeight() / Source.GetWidth() * this.Width);
			
			loadStopWatch = new Stopwatch();
			loadStopWatch.Start();
			
			ShowCurrentFrame();
		}

		/// <summary>
		/// The timer is disabled while the tick runs and re-enabled at the end, so ticks do not
		/// overlap. Once 6000 ms have passed it stops the stopwatch and loads the next form without
		/// re-enabling the timer. The angle grows by 2 per tick and wraps at 360.
		/// </summary>
		private void MoveBubbleTimer_Tick(object sender, EventArgs e)
		{
			MoveBubbleTimer.Enabled = false;

			UpdateBubbles();

			angle = ((this.angle + angleStep) % maxAngle);

			if ((loadStopWatch.ElapsedMilliseconds >= totalTimeInMilliSeconds))
			{
				loadStopWatch.Stop();
				LoadApplication();
				return;
			}
			MoveBubbleTimer.Enabled = true;
		}
		
		/// <summary>
		/// A stored id greater than zero opens MainForm. Zero, set by logout, or a stored default
		/// goes to login. In both cases the splash is hidden rather than closed, because closing
		/// the form passed to Application.Run would end the application.
		/// </summary>
		private void LoadApplication()
		{
			if ((AppConfig.GetUserId() > 0))
			{
				MainForm frmApplication = new MainForm();
				frmApplication.FormClosed += new FormClosedEventHandler(FormClosedCallback);
				frmApplication.Show();
				this.Hide();
				return;
			}
			
			LoginForm frmLogin = new LoginForm(new EventHandler(Cancel_Login_Click), new EventHandler(Login_Success));
			frmLogin.Show();
			this.Hide();
		}
		
		/// <summary>
		/// Starts the worker and the 30 ms timer. The stopwatch started in the constructor, so the
		/// six seconds include construction and load time.
		/// </summary>
		private void pcbLoading_Load(object sender, System.EventArgs e)
		{
			_initWorker.RunWorkerAsync();
			UpdateBubbles();
			ShowCurrentFrame();
			MoveBubbleTimer.Interval = 30;
			MoveBubbleTimer.Enabled = true;
		}

		/// <summary>
		/// Always renders the same frame of Source at 0,0. The previous bitmap is disposed first to
		/// release its image memory.
		/// </summary>
		private void ShowCurrentFrame()
		{
			//Retreive the Bitmap from the current frame
			if (_sceneBox.Image != null)
			{
				_sceneBox.Image.Dispose();
			}
			_sceneBox.Image = Source.CreateBitmap(0, 0);
		}
		
		private void pcbLoading_FormClosing(object sender, FormClosingEventArgs e)
		{
			MoveBubbleTimer.Enabled = false;
			MoveBubbleTimer.Dispose();
			loadStopWatch.Stop();
		}
		
		private void UpdateBubbles()
		{
		}
		
		private void PictureBox1_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Runs on a background thread and creates the stored user id and the cache singletons
		/// while the splash animates.
		/// </summary>
		private void mShuttle_DoWork(object sender, DoWorkEventArgs e)
		{
			AppConfig.GetUserId();
			ExperimentCache.GetInstance();
			UserCache.GetInstance();
			ScoreCache.GetInstance();
			AlvoToApi.RegisterDevice(null, null);
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashForm));
			this.MoveBubbleTimer = new System.Windows.Forms.Timer(this.components);
			this._sceneBox = new System.Windows.Forms.PictureBox();
			this._initWorker = new System.ComponentModel.BackgroundWorker();
			((System.ComponentModel.ISupportInitialize)(this._sceneBox)).BeginInit();
			this.SuspendLayout();
			// 
			// MoveBubbleTimer
			// 
			this.MoveBubbleTimer.Tick += new System.EventHandler(this.MoveBubbleTimer_Tick);
			// 
			// _sceneBox
			// 
			this._sceneBox.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
			this._sceneBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this._sceneBox.Location = new System.Drawing.Point(0, 0);
			this._sceneBox.Name = StringTable.GetString501();
			this._sceneBox.Size = new System.Drawing.Size(683, 393);
			this._sceneBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this._sceneBox.TabIndex = 0;
			this._sceneBox.TabStop = false;
			this._sceneBox.Click += new System.EventHandler(this.PictureBox1_Click);
			// 
			// _initWorker
			// 
			this._initWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.mShuttle_DoWork);
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.ClientSize = new System.Drawing.Size(683, 393);
			this.Controls.Add(this._sceneBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = AppConfig.GetIcon();
			this.Name = StringTable.GetString503();
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = StringTable.GetString503();
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.pcbLoading_FormClosing);
			this.Load += new System.EventHandler(this.pcbLoading_Load);
			((System.ComponentModel.ISupportInitialize)(this._sceneBox)).EndInit();
			this.ResumeLayout(false);

		}
		
		/// <summary>
		/// Closing the hidden splash ends Application.Run once MainForm closes. Cancel_Login_Click
		/// does the same when login is cancelled.
		/// </summary>
		private void FormClosedCallback(object sender, FormClosedEventArgs e)
		{
			Close();
		}
		
		private void Cancel_Login_Click(object sender, EventArgs e)
		{
			Close();
		}
		
		/// <summary>
		/// Opens MainForm after a successful login. The splash stays hidden and closes when
		/// MainForm closes.
		/// </summary>
		private void Login_Success(object sender, EventArgs e)
		{
			MainForm frmApplication = new MainForm();
			frmApplication.FormClosed += new FormClosedEventHandler(ChangeFormTitle);
			frmApplication.Show();
		}
		
		private void ChangeFormTitle(object sender, FormClosedEventArgs e)
		{
			Close();
		}
	}
}
