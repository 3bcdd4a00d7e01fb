/*
 * Shows a small borderless notice with a heading, a message and an optional icon, placed near a
 * corner or the centre of a screen's working area. Properties set before Show take effect in
 * SoftNotification_Load. Load positions the form, converts the colour names, starts the fade-in
 * timer and, when AutoClose is positive, the close timer. Both timers fire on pool threads and
 * change Opacity or close the form through Invoke on the UI thread. A click on any part of the
 * notice closes it at once.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

namespace Dalnetia
{
    /// <summary>
    /// <para>create a (soft) notification over the system tray. </para>
    /// </summary>
    [Guid("64d60f70-ca48-4d72-a957-0bc1a8d073ad")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(ISoftNotification_Events))]
    [ComVisible(true)]
    public class SoftNotification : Form, ISoftNotification
    {
        /// <summary>
        /// Heading of the SoftNotification
        /// </summary>
        public string Heading { get; set; }
        /// <summary>
        /// Message of the SoftNotification
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Position of the SoftNotification on the screen
        /// </summary>
        public string DisplayAnchor { get; set; }
        /// <summary>
        /// Display offset form the edge of the screen
        /// </summary>
        public int DisplayMargin { get; set; }
        /// <summary>
        /// <para>shows an icon on the left </para>
        /// <para>[Accept|Alert|Error|Reminder] </para>
        /// <para>default: None </para>
        /// </summary>
        public string DisplayIcon { get; set; }
        /// <summary>
        /// fades the SoftNotification in or out
        /// </summary>
        public bool FadeEffekt { get; set; }
        /// <summary>
        /// speed the SoftNotification in in ms
        /// </summary>
        public int FadeSpeed { get; set; }
        /// <summary>
        /// <para>sets the transparency level if fade effect is set</para>
        /// <para>min = 0 (invisible) / max = 1 (opaque)</para>
        /// <para>default: 1</para>
        /// </summary>
        public double maxOpacity { get; set; }
        /// <summary>
        /// <para>background color of the SoftNotification </para>
        /// <para>default [SystemColors.Window]</para>
        /// </summary>
        public string BackgroundColor { get; set; }
        /// <summary>
        /// <para>font color of the SoftNotification</para>
        /// <para>default [Color.Black]</para>
        /// </summary>
        public string TextColor { get; set; }
        /// <summary>
        /// <para>background color of the SoftNotification heading</para>
        /// <para>default [Color.SteelBlue]</para>
        /// </summary>
        public string HeadingBackgroundColor { get; set; }
        /// <summary>
        /// <para>font color of the SoftNotification heading</para>
        /// <para>default [Color.White]</para>
        /// </summary>
        public string HeadingTextColor { get; set; }
        /// <summary>
        /// <para>automatically close the notification after [x] seconds</para>
        /// <para>0 = off</para>
        /// </summary>
        public int AutoClose { get; set; }
        
        /// <summary> prevent sending the form to foreground</summary>
        protected override bool ShowWithoutActivation
        {
            get
            {
                // Returning true makes the form appear without taking focus from the active
                // window.
                return true;
            }
        }
        /// <summary> <para>prevent focus/sending message to foreground and switching window (TopMost) </para>
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;
                // WS_EX_TOPMOST is added to the base window styles, so the notice stays above
                // windows that are not topmost.
                createParams.ExStyle |= WS_EX_TOPMOST;
                return createParams;
            }
        }
        const int WS_EX_TOPMOST = 0x00000008;
        /// <summary>
        /// Steps Opacity up during fade-in; it is created only in Load, and only when FadeEffekt is
        /// set.
        /// </summary>
        System.Timers.Timer FadeTimer;
        /// <summary>
        /// Starts the fade-out once AutoClose seconds have passed.
        /// </summary>
        System.Timers.Timer CloseTimer;
        public SoftNotification()
        {
            this.DisplayAnchor = "BottomRight";
            this.DisplayMargin = 0;
            this.DisplayIcon = "None";
            this.FadeEffekt = true;
            this.FadeSpeed = 25;
            this.BackgroundColor = "Window";
            this.TextColor = "Black";
            // An empty value keeps the SteelBlue heading set in InitializeComponent. Load always
            // applies the other colours.
            this.HeadingBackgroundColor = "";
            this.HeadingTextColor = "White";
            this.maxOpacity = 1;
            this.AutoClose = 0;
            // An idle timer exists from the start, so CloseImage_Click can read Enabled even when
            // AutoClose is 0. Load replaces it when auto-close is used.
            this.CloseTimer = new System.Timers.Timer();
            this.InitializeComponent();
        }
        #region "Visual Studio generated"
        /// <summary>
        /// Lays out a 300×95 form. Every control and the form itself send Click to
        /// CloseImage_Click, so a click anywhere dismisses the notice.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SoftNotification));
            this.MessageLabel = new Label();
            this.HeadingLabel = new Label();
            this.ImageBox = new PictureBox();
            this.CloseImage = new PictureBox();
            ((ISupportInitialize)this.ImageBox).BeginInit();
            ((ISupportInitialize)this.CloseImage).BeginInit();
            this.SuspendLayout();
            // 
            // MessageLabel
            // 
            this.MessageLabel.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
            this.MessageLabel.AutoSize = true;
            this.MessageLabel.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.MessageLabel.Location = new Point(81, 38);
            this.MessageLabel.MaximumSize = new Size(205, 0);
            this.MessageLabel.MinimumSize = new Size(205, 50);
            this.MessageLabel.Name = "MessageLabel";
            this.MessageLabel.Size = new Size(205, 50);
            this.MessageLabel.TabIndex = 0;
            this.MessageLabel.Text = "Benachrichtigung";
            this.MessageLabel.Click += new EventHandler(this.CloseImage_Click);
            // 
            // HeadingLabel
            // 
            this.HeadingLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.HeadingLabel.BackColor = Color.SteelBlue;
            this.HeadingLabel.Font = new Font("Arial", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.HeadingLabel.ForeColor = SystemColors.Window;
            this.HeadingLabel.Location = new Point(0, -1);
            this.HeadingLabel.Name = "HeadingLabel";
            this.HeadingLabel.Size = new Size(301, 24);
            this.HeadingLabel.TabIndex = 1;
            this.HeadingLabel.Text = "Überschrift";
            this.HeadingLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.HeadingLabel.Click += new EventHandler(this.CloseImage_Click);
            // 
            // ImageBox
            // 
            this.ImageBox.Location = new Point(3, 27);
            this.ImageBox.Name = "ImageBox";
            this.ImageBox.Size = new Size(64, 64);
            this.ImageBox.SizeMode = PictureBoxSizeMode.StretchImage;
            this.ImageBox.TabIndex = 2;
            this.ImageBox.TabStop = false;
            this.ImageBox.Click += new EventHandler(this.CloseImage_Click);
            // 
            // CloseImage
            // 
            this.CloseImage.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.CloseImage.BackColor = Color.SteelBlue;
            this.CloseImage.Image = ((Image)(resources.GetObject("CloseImage.Image")));
            this.CloseImage.Location = new Point(280, 2);
            this.CloseImage.Name = "CloseImage";
            this.CloseImage.Size = new Size(18, 18);
            this.CloseImage.SizeMode = PictureBoxSizeMode.StretchImage;
            this.CloseImage.TabIndex = 3;
            this.CloseImage.TabStop = false;
            this.CloseImage.Click += new EventHandler(this.CloseImage_Click);
            this.CloseImage.MouseLeave += new EventHandler(this.CloseImage_MouseLeave);
            this.CloseImage.MouseHover += new EventHandler(this.CloseImage_MouseHover);
            // 
            // form
            // 
            this.BackColor = SystemColors.Window;
            this.ClientSize = new Size(300, 95);
            this.Controls.Add(this.CloseImage);
            this.Controls.Add(this.ImageBox);
            this.Controls.Add(this.HeadingLabel);
            this.Controls.Add(this.MessageLabel);
            this.Cursor = Cursors.Hand;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "SoftNotification";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.SoftNotification_Load);
            this.Click += new EventHandler(this.CloseImage_Click);
            ((ISupportInitialize)this.ImageBox).EndInit();
            ((ISupportInitialize)this.CloseImage).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Label HeadingLabel;
        private PictureBox ImageBox;
        private PictureBox CloseImage;
        private Label MessageLabel;
        #endregion

        #region "Eventhandler und Fadings"
        /// <summary>
        /// Used with Invoke to run Close and setOpacity on the UI thread from the timer threads.
        /// </summary>
        public delegate void closeFormCallback();
        public delegate void setOpacityCallback(double value);
        private void fadeIn(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer fires on a pool thread, so Opacity is changed through Invoke on
            // the UI thread. For example, maxOpacity 0.5 is reached after 10 ticks. A form closed
            // meanwhile stops the timer as well.
            if (!this.IsDisposed && Opacity < maxOpacity)
            {
                // Each tick adds 0.05. With maxOpacity 1 and FadeSpeed 25 that takes 20 ticks,
                // about half a second.
                this.Invoke(new setOpacityCallback(this.setOpacity), Opacity + 0.05);
            }
            else
            {
                // Reaching maxOpacity ends the fade-in and releases the timer.
                FadeTimer.Stop();
                FadeTimer.Dispose();
            }
        }

        /// <summary>
        /// Runs once on the CloseTimer thread. The timer is stopped first, and this thread then
        /// lowers Opacity itself, sleeping FadeSpeed ms between steps.
        /// </summary>
        private void fadeOut(object sender, ElapsedEventArgs e)
        {
            ((System.Timers.Timer)sender).Stop();
            // From Opacity 1 with FadeSpeed 25 this takes 20 steps, about half a second. It runs
            // whether or not FadeEffekt is set.
            do
            {
                this.Invoke(new setOpacityCallback(this.setOpacity), Opacity - 0.05);
                Thread.Sleep(this.FadeSpeed);
            }
            while (Opacity > 0);
            // Once the form is fully transparent, Close is invoked on the UI thread.
            this.Invoke(new closeFormCallback(this.Close));
        }

        private void setOpacity(double value)
        {
            this.Opacity = value;
        }

        #region "set the position of Notification"
        private void SoftNotification_Load(object sender, EventArgs e)
        {
            // The screen is chosen from the form's location before it is moved. WorkingArea leaves
            // out the taskbar.
            Screen screen = Screen.FromPoint(this.Location);
            switch (this.DisplayAnchor)
            {
                case "BottomRight":
                    // Example: a working area with right edge 1920 and bottom 1040, a 300×95 form
                    // and a margin of 10 give (1610, 935).
                    this.Location = new Point(screen.WorkingArea.Right - this.Width - this.DisplayMargin, screen.WorkingArea.Bottom - this.Height - this.DisplayMargin);
                    break;
                case "BottomLeft":
                    this.Location = new Point(screen.WorkingArea.Left + this.DisplayMargin, screen.WorkingArea.Bottom - this.Height - this.DisplayMargin);
                    break;
                // Center ignores DisplayMargin. An anchor name that is not listed keeps the form
                // at its current location.
                case "Center":
                    this.Location = new Point((int)(screen.WorkingArea.Left + screen.WorkingArea.Width * 0.5 - this.Width * 0.5), (int)(screen.WorkingArea.Top + screen.WorkingArea.Height * 0.5 - this.Height * 0.5));
                    break;
                case "TopLeft":
                    this.Location = new Point(screen.WorkingArea.Left + this.DisplayMargin, screen.WorkingArea.Top + this.DisplayMargin);
                    break;
                case "TopRight":
                    this.Location = new Point(screen.WorkingArea.Right - this.Width - this.DisplayMargin, screen.WorkingArea.Top + this.DisplayMargin);
                    break;
            }

            // Colours are looked up by known colour name, such as Window or SteelBlue.
            this.BackColor = Color.FromName(this.BackgroundColor);
            this.MessageLabel.ForeColor = Color.FromName(this.TextColor);
            if (!string.IsNullOrEmpty(this.HeadingBackgroundColor)) { this.HeadingLabel.BackColor = Color.FromName(this.HeadingBackgroundColor); }
            this.HeadingLabel.ForeColor = Color.FromName(this.HeadingTextColor);
            if (this.FadeEffekt)
            {
                // Fade-in starts fully transparent, and fadeIn raises Opacity every FadeSpeed ms
                // up to maxOpacity. Without FadeEffekt the form shows at its normal opacity, and
                // maxOpacity is not used.
                this.Opacity = 0.0;
                this.FadeTimer = new System.Timers.Timer(this.FadeSpeed);
                this.FadeTimer.Elapsed += new ElapsedEventHandler(this.fadeIn);
                this.FadeTimer.Start();
            }
            this.HeadingLabel.Text = this.Heading;
            this.MessageLabel.Text = this.Message;
            // A height of 0 leaves the height open, so long messages wrap at this width and the
            // label grows downward. For the 300-pixel form the width is 208.
            this.MessageLabel.MaximumSize = new Size(this.Width - 92, 0);
            // Icons come from embedded resources. None, or any name not listed, leaves the image
            // box empty.
            switch (this.DisplayIcon)
            {
                case "Accept":
                    this.ImageBox.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("Dalnetia.Resources.accept_64.png"));
                    break;
                case "Alert":
                    this.ImageBox.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("Dalnetia.Resources.alert.png"));
                    break;
                case "Error":
                    this.ImageBox.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("Dalnetia.Resources.error.png"));
                    break;
                case "Reminder":
                    this.ImageBox.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("Dalnetia.Resources.reminder.png"));
                    break;
                case "None":
                    break;
            }
            if (this.AutoClose > 0)
            {
                // AutoClose is in seconds, so a value of 20 gives a 20000 ms interval before
                // fadeOut starts.
                this.CloseTimer = new System.Timers.Timer(this.AutoClose * 1000);
                this.CloseTimer.Elapsed += new ElapsedEventHandler(this.fadeOut);
                this.CloseTimer.Start();
            }
        }
        #endregion
        #region "close button"
        private void CloseImage_Click(object sender, EventArgs e)
        {
            // Stopping the close timer first keeps fadeOut from starting on a form that is
            // closing.
            if (this.CloseTimer.Enabled)
            {
                this.CloseTimer.Stop();
            }
            this.Close();
        }
        /// <summary>
        /// Hover and leave swap between the two close-button images from the resources.
        /// </summary>
        private void CloseImage_MouseHover(object sender, EventArgs e)
        {
            // The image shown before is released.
            this.CloseImage.Image?.Dispose();
            this.CloseImage.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("Dalnetia.Resources.exithover.png"));
        }

        private void CloseImage_MouseLeave(object sender, EventArgs e)
        {
            this.CloseImage.Image?.Dispose();
            this.CloseImage.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("Dalnetia.Resources.exit.png"));
        }
        #endregion
        #endregion

        /// <summary>
        /// These explicit members expose the form's Width and Height to COM callers through
        /// ISoftNotification.
        /// </summary>
        int ISoftNotification.Width 
        { 
            get {
                return this.Width; }
            set {
                this.Width = value;
            } 
        }
        int ISoftNotification.Height 
        { 
            get {
                return this.Height; }
            set {
                this.Height = value;
            } 
        }

        /// <summary>
        /// Shows the form modelessly and returns at once; Load then applies the settings.
        /// </summary>
        void ISoftNotification.Show()
        {
            base.Show();
        }

    }

}
