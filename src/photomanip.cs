 /*
  * Resizes every .jpg in a chosen folder into two smaller JPEG copies, each saved in its own
  * subfolder. Form1 gathers the folder, the subfolder names and the target sizes, wraps them in a
  * TaskProps and queues it. A one-second UI timer hands each queued TaskProps to the single BgTask
  * worker by setting CurrentProps and then signalling GoButton. The worker processes the files,
  * publishes status text in Info and raises IsFinished, which the timer polls to restore the form.
  * Closing during a run sets dieNow on both sides, so the worker stops between files and the timer
  * closes the form once the worker is idle.
  */
 using System ;
 using System.Drawing ;
 using System.ComponentModel ;
 using System.Windows.Forms ;
 using System.Threading ;
 using System.IO ;
 using System.Collections ;
 using System.Drawing.Drawing2D ;
 using System.Drawing.Imaging ;

namespace PhotoManip
 {
  // For the combo box.
  public enum ImageDimension
   {
    /// <summary>
    /// Order matters: both combo boxes list height then width, and bGo_Click casts SelectedIndex
    /// straight to this enum, so index 0 is height and 1 is width.
    /// </summary>
    height
    , width
   }

  /// <summary>
  /// Read-only inputs for one folder run, built on the UI thread and then read by the worker
  /// thread.
  /// </summary>
  public class TaskProps
  {
   private string curDir;
   private string manipDir;
   private string thmbDir;
   /// <summary>
   /// Target size in pixels along the side named by dimManip; bGo_Click keeps it within 10..99999.
   /// </summary>
   private int manipD;
   private ImageDimension dimManip;
   private int thmbD;
   private ImageDimension dimThmb;

   public string CurDir
   {
    get { return curDir; }
   }
   public string ManipDir
   {
    get { return manipDir; }
   }
   public string ThmbDir
   {
    get { return thmbDir; }
   }
   public int ManipD
   {
    get { return manipD; }
   }
   public ImageDimension DimManip
   {
    get { return dimManip; }
   }
   public int ThmbD
   {
    get { return thmbD; }
   }
   public ImageDimension DimThmb
   {
    get { return dimThmb; }
   }

   public TaskProps(string curDir, string manipDir, string thmbDir
    , int manipD, ImageDimension dimManip
    , int thmbD, ImageDimension dimThmb)
   {
    this.curDir = curDir;
    this.manipDir = manipDir;
    this.thmbDir = thmbDir;
    this.manipD = manipD;
    this.dimManip = dimManip;
    this.thmbD = thmbD;
    this.dimThmb = dimThmb;
   }
  }  // ------- END of TaskProps -------- //

  /// <summary>
  /// Owns one worker thread, started in the constructor, that sleeps on GoButton between runs and
  /// lives until Kill.
  /// </summary>
  internal class BgTask
  {
   /// <summary>
   /// Written by the worker and polled by the form's timer; it reads false before the first run.
   /// </summary>
   private bool isFinished;
   private string info;
   private Thread myThreadObject;
   /// <summary>
   /// Checked when the worker wakes and before each file, so a stop takes effect between files, not
   /// in the middle of one.
   /// </summary>
   private bool dieNow;

   /// <summary>
   /// Manual-reset, so it stays signalled until the worker resets it at the end of a run.
   /// </summary>
   public ManualResetEvent GoButton;

   /// <summary>
   /// Must be assigned before GoButton.Set, because the worker reads it as soon as it wakes.
   /// </summary>
   public TaskProps CurrentProps;

   public bool IsFinished
   {
    get { return isFinished; }
   }
   public string Info
   {
    get { return info; }
   }

   public BgTask()
   {
    dieNow = false;
    GoButton = new ManualResetEvent(false);
    myThreadObject = new Thread(new ThreadStart(BgTestBody));
    myThreadObject.Start();
   }

   /// <summary>
   /// When the worker is idle (CurrentProps null), it is blocked in WaitOne, so Set wakes it to see
   /// dieNow and return, and Join waits for that. When it is busy, only the flag is set and the
   /// loop breaks at the next file.
   /// </summary>
   public void Kill()
   {
    dieNow = true;
    if(CurrentProps == null)
    {
     GoButton.Set();
     myThreadObject.Join();
    }
   }

   public void BgTestBody()
   {
    try
    {
     while(true)
     {
      GoButton.WaitOne();
      if(dieNow)
       return;
      isFinished = false;
      // Set up the directory info.
      DirectoryInfo di = new DirectoryInfo(CurrentProps.CurDir);
      // GetFiles with a pattern searches only the top directory, so copies written into the
      // subfolders are not picked up by a later run.
      FileInfo[] fiA = di.GetFiles("*.jpg");
      Image srcImg, manipImg, thmbImg;
      string manipPath, thmbPath;

      // for each file info in the directory....
      foreach(FileInfo fi in fiA)
      {
       if(dieNow)
        break;
       // Read by the timer on the UI thread to show progress.
       info = "Processing " + fi.Name + " ...";
       srcImg = null;
       try
       {
        // Open the image for processing.
        srcImg = Image.FromFile(fi.FullName);
        // Build the new image(s) based on the dimensions selected.
        manipImg = BgTask.resizeByDim(srcImg, CurrentProps.ManipD, CurrentProps.DimManip);
        // Either result can be srcImg itself when no shrink is needed.
        thmbImg = BgTask.resizeByDim(srcImg, CurrentProps.ThmbD, CurrentProps.DimThmb);
        // Create the file names.
        manipPath = CurrentProps.CurDir + Path.DirectorySeparatorChar
         + CurrentProps.ManipDir + Path.DirectorySeparatorChar
         + CurrentProps.ManipDir + "_" + fi.Name;
        // Like manipPath, the output goes in a subfolder with the subfolder name as a prefix:
        // folder C:\pics, subfolder manip and file a.jpg give C:\pics\manip\manip_a.jpg.
        thmbPath = CurrentProps.CurDir + Path.DirectorySeparatorChar
         + CurrentProps.ThmbDir + Path.DirectorySeparatorChar
         + CurrentProps.ThmbDir + "_" + fi.Name;
        // Save the new images.
        saveJpeg(manipPath, manipImg, 85);
        // Both copies are saved at JPEG quality 85 on the 0-100 scale.
        saveJpeg(thmbPath, thmbImg, 85);
        // Clean-up.
        srcImg.Dispose();
        manipImg.Dispose();
        thmbImg.Dispose();
       }
       catch(Exception E)
       {
        // A file that fails to open, resize or save is skipped, and its source is released so
        // the file is not left locked. The rest of the folder and later runs go on.
        Console.WriteLine("PhotoManip DEBUG: {0} {1}", E.Message, E.StackTrace);
        if(srcImg != null)
         srcImg.Dispose();
       }
      }
      // Also reached after a break on dieNow, so the timer sees the run as finished either way.
      isFinished = true;
      // GoButton is reset before CurrentProps goes null, so a Kill that finds the worker idle sets
      // it after the reset, and the next WaitOne returns.
      GoButton.Reset();
      CurrentProps = null;
     }
    }
    catch(Exception E)
    {
     // A failure outside the work on one file ends the loop. isFinished is still set so the timer
     // releases the form.
     Console.WriteLine("PhotoManip DEBUG: {0} {1}", E.Message, E.StackTrace);
     GoButton.Reset();
     isFinished = true;
    }
   }

   /// <summary>
   /// Returns without writing anything if no JPEG encoder is installed.
   /// </summary>
   private void saveJpeg(string path, Image img, long quality)
   {
    // Encoder parameter for image quality
    EncoderParameter qualityParam =
     new EncoderParameter(Encoder.Quality, quality);

    // Jpeg image codec
    ImageCodecInfo jpegCodec = this.getEncoderInfo("image/jpeg");
    if(jpegCodec == null)
     return;

    EncoderParameters encoderParams = new EncoderParameters(1);
    encoderParams.Param[0] = qualityParam;

    img.Save(path, jpegCodec, encoderParams);
   }

   /// <summary>
   /// Linear search over the installed GDI+ encoders; returns the first with an exact MIME type
   /// match, or null.
   /// </summary>
   private ImageCodecInfo getEncoderInfo(string mimeType)
   {
    ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
    for(int i = 0; i < encoders.Length; i ++)
     if(encoders[i].MimeType == mimeType)
      return encoders[i];
    return null;
   }

   /// <summary>
   /// Scales so the chosen side equals destDim and the other side keeps the aspect ratio, truncated
   /// to an int. It never enlarges: if destDim is at least the source side, the source image itself
   /// is returned, not a copy.
   /// </summary>
   private static Image resizeByDim(Image imgToResize, int destDim, ImageDimension dimension)
   {
    float prop;
    int destWidth;
    int destHeight;

    int srcWidth = imgToResize.Width;
    int srcHeight = imgToResize.Height;

    if(dimension == ImageDimension.height)
    {
     // THIS CUZ I AM LAZY !
     if(destDim >= srcHeight)
      return imgToResize;

     // For example, with height 512 and a 2048x1536 source, prop is 512/1536 and the width is
     // (int)682.67 = 682, giving 682x512.
     prop = (float)destDim / srcHeight;
     destWidth = (int)(srcWidth * prop);
     destHeight = destDim;
    }
    else
    {
     // THIS CUZ I AM LAZY !
     if(destDim >= srcWidth)
      return imgToResize;

     // For example, with width 100 and a 2048x1536 source, prop is 100/2048 and the height is 75,
     // giving 100x75.
     prop = (float)destDim / srcWidth;
     destHeight = (int)(srcHeight * prop);
     destWidth = destDim;
    }

    Bitmap bmp = new Bitmap(destWidth, destHeight);
    Graphics gfx = Graphics.FromImage(bmp);

    gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;

    gfx.DrawImage(imgToResize, 0, 0, destWidth, destHeight);
    gfx.Dispose();

    return bmp;
   }

  }  // ------- END of BgTask -------- //

  public class Form1 : System.Windows.Forms.Form
  {
   private System.ComponentModel.IContainer components;
   private System.Windows.Forms.Button bSelectDir;
   private System.Windows.Forms.TextBox tbPathText;
   private System.Windows.Forms.Button bGo;
   private System.Windows.Forms.FolderBrowserDialog fBD1;
   private System.Windows.Forms.Label lManipFolder;
   private System.Windows.Forms.TextBox tbManipFolder;
   private System.Windows.Forms.TextBox tbThmbFolder;
   private System.Windows.Forms.Label lThmbFolder;
   private System.Windows.Forms.TextBox tbThmbDim;
   private System.Windows.Forms.Label lThmbDim;
   private System.Windows.Forms.TextBox tbManipDim;
   private System.Windows.Forms.Label lManipDim;
   private System.Windows.Forms.Button bExit;
   private System.Windows.Forms.Label lStatus;
   private System.Windows.Forms.ComboBox cbManipDim;
   private System.Windows.Forms.ComboBox cbThmbDim;
   private System.Windows.Forms.GroupBox groupBox_All;

   /// <summary>
   /// A single worker serves every run; queued runs wait until it reports finished.
   /// </summary>
   private BgTask bg;

   private System.Windows.Forms.Timer myTimer;
   /// <summary>
   /// Filled by bGo_Click and drained one entry at a time by Timer_Tick; both run on the UI thread.
   /// </summary>
   private System.Collections.Generic.Queue<TaskProps> TaskQueue = new System.Collections.Generic.Queue<TaskProps>();
   /// <summary>
   /// Non-null while a run is in progress; Timer_Tick and Form1_FormClosing use it as the busy
   /// flag.
   /// </summary>
   private TaskProps currentProps;

   /// <summary>
   /// Set when the user confirms quitting during a run; Timer_Tick then closes the form once the
   /// run ends.
   /// </summary>
   private bool dieNow;

   protected override void Dispose( bool disposing )
   {
    if( disposing )
    {
     if (components != null)
     {
      components.Dispose();
     }
    }
    base.Dispose( disposing );
   }

   private void InitializeComponent()
   {
    ComponentResourceManager resources = new ComponentResourceManager(typeof(Form1));
    this.bSelectDir = new System.Windows.Forms.Button();
    this.tbPathText = new System.Windows.Forms.TextBox();
    this.bGo = new System.Windows.Forms.Button();
    this.fBD1 = new System.Windows.Forms.FolderBrowserDialog();
    this.lManipFolder = new System.Windows.Forms.Label();
    this.tbManipFolder = new System.Windows.Forms.TextBox();
    this.tbThmbFolder = new System.Windows.Forms.TextBox();
    this.lThmbFolder = new System.Windows.Forms.Label();
    this.tbThmbDim = new System.Windows.Forms.TextBox();
    this.lThmbDim = new System.Windows.Forms.Label();
    this.tbManipDim = new System.Windows.Forms.TextBox();
    this.lManipDim = new System.Windows.Forms.Label();
    this.bExit = new System.Windows.Forms.Button();
    this.lStatus = new System.Windows.Forms.Label();
    this.cbManipDim = new System.Windows.Forms.ComboBox();
    this.cbThmbDim = new System.Windows.Forms.ComboBox();
    this.groupBox_All = new System.Windows.Forms.GroupBox();
    this.groupBox_All.SuspendLayout();
    this.SuspendLayout();
    this.bSelectDir.Location = new System.Drawing.Point(308, 24);
    this.bSelectDir.Margin = new System.Windows.Forms.Padding(4);
    this.bSelectDir.Name = "bSelectDir";
    this.bSelectDir.Size = new System.Drawing.Size(148, 28);
    this.bSelectDir.TabIndex = 0;
    this.bSelectDir.Text = "Select &Directory";
    this.bSelectDir.UseVisualStyleBackColor = true;
    this.bSelectDir.Click += new System.EventHandler(this.bSelectDir_Click);
    this.tbPathText.Location = new System.Drawing.Point(18, 90);
    this.tbPathText.Margin = new System.Windows.Forms.Padding(4);
    this.tbPathText.Name = "tbPathText";
    this.tbPathText.ReadOnly = true;
    this.tbPathText.Size = new System.Drawing.Size(712, 22);
    this.tbPathText.TabIndex = 1;
    this.tbPathText.TabStop = false;
    this.bGo.Location = new System.Drawing.Point(272, 267);
    this.bGo.Margin = new System.Windows.Forms.Padding(4);
    this.bGo.Name = "bGo";
    this.bGo.Size = new System.Drawing.Size(100, 28);
    this.bGo.TabIndex = 7;
    this.bGo.Text = "&Start";
    this.bGo.UseVisualStyleBackColor = true;
    this.bGo.Visible = false;
    this.bGo.Click += new System.EventHandler(this.bGo_Click);
    this.fBD1.ShowNewFolderButton = false;
    this.lManipFolder.AutoSize = true;
    this.lManipFolder.Location = new System.Drawing.Point(73, 190);
    this.lManipFolder.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
    this.lManipFolder.Name = "lManipFolder";
    this.lManipFolder.Size = new System.Drawing.Size(216, 17);
    this.lManipFolder.TabIndex = 3;
    this.lManipFolder.Text = "Manipulated Image Folder Name:";
    this.lManipFolder.Visible = false;
    this.tbManipFolder.Location = new System.Drawing.Point(246, 159);
    this.tbManipFolder.Margin = new System.Windows.Forms.Padding(4);
    this.tbManipFolder.Name = "tbManipFolder";
    this.tbManipFolder.Size = new System.Drawing.Size(132, 22);
    this.tbManipFolder.TabIndex = 1;
    this.tbManipFolder.Text = "manip";
    this.tbManipFolder.Visible = false;
    this.tbThmbFolder.Location = new System.Drawing.Point(246, 197);
    this.tbThmbFolder.Margin = new System.Windows.Forms.Padding(4);
    this.tbThmbFolder.Name = "tbThmbFolder";
    this.tbThmbFolder.Size = new System.Drawing.Size(132, 22);
    this.tbThmbFolder.TabIndex = 2;
    this.tbThmbFolder.Text = "thmb";
    this.tbThmbFolder.Visible = false;
    this.lThmbFolder.AutoSize = true;
    this.lThmbFolder.Location = new System.Drawing.Point(73, 228);
    this.lThmbFolder.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
    this.lThmbFolder.Name = "lThmbFolder";
    this.lThmbFolder.Size = new System.Drawing.Size(205, 17);
    this.lThmbFolder.TabIndex = 5;
    this.lThmbFolder.Text = "Thumbnail Image Folder Name:";
    this.lThmbFolder.Visible = false;
    this.tbThmbDim.Location = new System.Drawing.Point(660, 197);
    this.tbThmbDim.Margin = new System.Windows.Forms.Padding(4);
    this.tbThmbDim.MaxLength = 5;
    this.tbThmbDim.Name = "tbThmbDim";
    this.tbThmbDim.Size = new System.Drawing.Size(69, 22);
    this.tbThmbDim.TabIndex = 6;
    this.tbThmbDim.Text = "100";
    this.tbThmbDim.Visible = false;
    this.lThmbDim.AutoSize = true;
    this.lThmbDim.Location = new System.Drawing.Point(472, 228);
    this.lThmbDim.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
    this.lThmbDim.Name = "lThmbDim";
    this.lThmbDim.Size = new System.Drawing.Size(74, 17);
    this.lThmbDim.TabIndex = 9;
    this.lThmbDim.Text = "Thumbnail";
    this.lThmbDim.Visible = false;
    this.tbManipDim.Location = new System.Drawing.Point(660, 159);
    this.tbManipDim.Margin = new System.Windows.Forms.Padding(4);
    this.tbManipDim.MaxLength = 5;
    this.tbManipDim.Name = "tbManipDim";
    this.tbManipDim.Size = new System.Drawing.Size(69, 22);
    this.tbManipDim.TabIndex = 4;
    this.tbManipDim.Text = "512";
    this.tbManipDim.Visible = false;
    this.lManipDim.AutoSize = true;
    this.lManipDim.Location = new System.Drawing.Point(471, 190);
    this.lManipDim.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
    this.lManipDim.Name = "lManipDim";
    this.lManipDim.Size = new System.Drawing.Size(85, 17);
    this.lManipDim.TabIndex = 7;
    this.lManipDim.Text = "Manipulated";
    this.lManipDim.Visible = false;
    this.bExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
    this.bExit.Location = new System.Drawing.Point(408, 267);
    this.bExit.Margin = new System.Windows.Forms.Padding(4);
    this.bExit.Name = "bExit";
    this.bExit.Size = new System.Drawing.Size(100, 28);
    this.bExit.TabIndex = 8;
    this.bExit.Text = "&Exit";
    this.bExit.UseVisualStyleBackColor = true;
    this.bExit.Visible = false;
    this.bExit.Click += new System.EventHandler(this.bExit_Click);
    this.lStatus.AutoSize = true;
    this.lStatus.ForeColor = System.Drawing.Color.Blue;
    this.lStatus.Location = new System.Drawing.Point(319, 350);
    this.lStatus.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
    this.lStatus.Name = "lStatus";
    this.lStatus.Size = new System.Drawing.Size(94, 17);
    this.lStatus.TabIndex = 10;
    this.lStatus.Text = "Processing ...";
    this.lStatus.Visible = false;
    this.cbManipDim.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
    this.cbManipDim.FormattingEnabled = true;
    this.cbManipDim.Items.AddRange(new object[] {
        "height",
        "width"});
    this.cbManipDim.Location = new System.Drawing.Point(515, 159);
    this.cbManipDim.Margin = new System.Windows.Forms.Padding(4);
    this.cbManipDim.MaxDropDownItems = 2;
    this.cbManipDim.Name = "cbManipDim";
    this.cbManipDim.Size = new System.Drawing.Size(116, 24);
    this.cbManipDim.TabIndex = 3;
    this.cbManipDim.TabStop = false;
    this.cbManipDim.Visible = false;
    this.cbThmbDim.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
    this.cbThmbDim.FormattingEnabled = true;
    this.cbThmbDim.Items.AddRange(new object[] {
        "height",
        "width"});
    this.cbThmbDim.Location = new System.Drawing.Point(515, 197);
    this.cbThmbDim.Margin = new System.Windows.Forms.Padding(4);
    this.cbThmbDim.Name = "cbThmbDim";
    this.cbThmbDim.Size = new System.Drawing.Size(116, 24);
    this.cbThmbDim.TabIndex = 5;
    this.cbThmbDim.TabStop = false;
    this.cbThmbDim.Visible = false;
    this.groupBox_All.Controls.Add(this.cbThmbDim);
    this.groupBox_All.Controls.Add(this.bExit);
    this.groupBox_All.Controls.Add(this.bSelectDir);
    this.groupBox_All.Controls.Add(this.tbThmbDim);
    this.groupBox_All.Controls.Add(this.cbManipDim);
    this.groupBox_All.Controls.Add(this.tbPathText);
    this.groupBox_All.Controls.Add(this.tbManipDim);
    this.groupBox_All.Controls.Add(this.bGo);
    this.groupBox_All.Controls.Add(this.tbManipFolder);
    this.groupBox_All.Controls.Add(this.tbThmbFolder);
    this.groupBox_All.Location = new System.Drawing.Point(53, 26);
    this.groupBox_All.Name = "groupBox_All";
    this.groupBox_All.Size = new System.Drawing.Size(760, 321);
    this.groupBox_All.TabIndex = 11;
    this.groupBox_All.TabStop = false;
    this.AcceptButton = this.bGo;
    this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    this.CancelButton = this.bExit;
    this.ClientSize = new System.Drawing.Size(860, 377);
    this.Controls.Add(this.lStatus);
    this.Controls.Add(this.lThmbDim);
    this.Controls.Add(this.lManipDim);
    this.Controls.Add(this.lThmbFolder);
    this.Controls.Add(this.lManipFolder);
    this.Controls.Add(this.groupBox_All);
    this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
    this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
    this.Margin = new System.Windows.Forms.Padding(4);
    this.MaximizeBox = false;
    this.Name = "Form1";
    this.Text = "PhotoManip";
    this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
    this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
    this.groupBox_All.ResumeLayout(false);
    this.groupBox_All.PerformLayout();
    this.ResumeLayout(false);
    this.PerformLayout();

   }
   /// <summary>
   /// The timer is created disabled and starts only in EnqueueTask, while the worker thread starts
   /// at once and waits for its first signal.
   /// </summary>
   public Form1()
   {
    InitializeComponent();
    this.myTimer = new System.Windows.Forms.Timer();
    this.myTimer.Tick += new System.EventHandler(Timer_Tick);

    // Initialize the task thread.
    this.bg = new BgTask();
    this.currentProps = null;
    this.dieNow = false;
   }

   /// <summary>
   /// Locks the controls until Timer_Tick finds the queue empty and the worker idle.
   /// </summary>
   public void EnqueueTask(TaskProps Props)
   {
    // Disable the Select Directory button.
    groupBox_All.Enabled = false;
    TaskQueue.Enqueue(Props);
    myTimer.Interval = 1000;
    this.myTimer.Enabled = true;
   }

   /// <summary>
   /// Runs once a second on the UI thread. While a run is active, it only updates the status or
   /// clears the run. Once idle, it closes the form if quitting is pending, otherwise starts the
   /// next queued run, otherwise stops itself and unlocks the form. Each step needs its own tick.
   /// </summary>
   private void Timer_Tick(object sender, EventArgs e)
   {
    if(currentProps != null)
    {
     // Busy.
     if(bg.IsFinished)
     {
      lStatus.Text = "";
      lStatus.Visible = false;
      currentProps = null;
      return;
     }
     else
     {
      lStatus.Text = bg.Info;
      return;
     }
    }

    if(dieNow)
    {
     Close();
     return;
    }

    if(TaskQueue.Count > 0)
    {
     currentProps = TaskQueue.Dequeue();
     // CurrentProps is assigned before Set so the worker never wakes to stale or null settings.
     bg.CurrentProps = currentProps;
     bg.GoButton.Set();
     return;
    }

    this.myTimer.Enabled = false;

    // Re-enable the Select Directory button.
    this.AcceptButton = bSelectDir;
    groupBox_All.Enabled = true;
   }

   private void bGo_Click(object sender, System.EventArgs e)
   {
    // Get the manipulated dimension selection.
    ImageDimension manipDim = (ImageDimension)cbManipDim.SelectedIndex;
    // Get the thumbnail dimension selection.
    ImageDimension thmbDim = (ImageDimension)cbThmbDim.SelectedIndex;

    int md;
    // The 5-character limit on the text boxes matches the upper bound below.
    if(!Int32.TryParse(tbManipDim.Text.Trim(), out md))
    {
     MessageBox.Show("Invalid Manipulated Dimension value");
     tbManipDim.SelectAll();
     return;
    }
    if(md < 10 || md >= 100000)
    {
     MessageBox.Show("Manipulated Dimension must be between 10 and 99999");
     tbManipDim.SelectAll();
     return;
    }

    int td;
    if(!Int32.TryParse(tbThmbDim.Text.Trim(), out td))
    {
     MessageBox.Show("Invalid Thumbnail Dimension value");
     tbThmbDim.SelectAll();
     return;
    }
    if(td < 10 || td >= 100000)
    {
     MessageBox.Show("Thumbnail Dimension must be between 10 and 99999");
     tbThmbDim.SelectAll();
     return;
    }

    // Set the current processing directory.
    string curDir = tbPathText.Text.Trim();
    string manipDir = tbManipFolder.Text.Trim();
    string thmbDir = tbThmbFolder.Text.Trim();

    // if the entered directory does not exist, create it.
    if(!Directory.Exists(curDir + Path.DirectorySeparatorChar + manipDir))
    {
     // The subfolders must exist before the worker saves into them.
     Directory.CreateDirectory(curDir + Path.DirectorySeparatorChar + manipDir);
    }

    // if the entered directory does not exist, create it.
    if(!Directory.Exists(curDir + Path.DirectorySeparatorChar + thmbDir))
    {
     Directory.CreateDirectory(curDir + Path.DirectorySeparatorChar + thmbDir);
    }

    lStatus.Visible = true;
    EnqueueTask(new TaskProps(curDir, manipDir, thmbDir, md, manipDim, td, thmbDim));
   }

   private void bSelectDir_Click(object sender, System.EventArgs e)
   {
    DialogResult dr = fBD1.ShowDialog();
    // Only a confirmed choice reveals the rest of the form; a cancelled dialog leaves it
    // unchanged.
    if (dr == DialogResult.OK || dr == DialogResult.Yes)
    {
     // Put selected pathname in textbox.
     tbPathText.Text = fBD1.SelectedPath;
     bGo.Visible = true;
     bExit.Visible = true;

     lManipFolder.Visible = true;
     lManipDim.Visible = true;
     lThmbFolder.Visible = true;
     lThmbDim.Visible = true;

     tbManipFolder.Visible = true;
     tbManipDim.Visible = true;
     tbThmbFolder.Visible = true;
     tbThmbDim.Visible = true;

     cbManipDim.Visible = true;
     cbThmbDim.Visible = true;
     // Defaults both combo boxes to height on the first choice only, so a later folder choice
     // keeps the user's selection.
     if(cbManipDim.SelectedIndex == -1)
      this.cbManipDim.SelectedIndex = (int)ImageDimension.height;
     if(cbThmbDim.SelectedIndex == -1)
      this.cbThmbDim.SelectedIndex = (int)ImageDimension.height;

     tbManipFolder.Focus();
     this.AcceptButton = bGo;
    }
   }

   private void bExit_Click(object sender, System.EventArgs e)
   {
    Close();
   }

   /// <summary>
   /// Stops the worker thread so the process can exit once the form is gone.
   /// </summary>
   private void Form1_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
   {
    if(this.bg != null)
    {
     this.bg.Kill();
    }
   }

   /// <summary>
   /// While a run is active, the close is always cancelled. On Yes, the worker is told to stop and
   /// the timer is restarted so it calls Close again after the run ends, when currentProps is null
   /// and the close goes through.
   /// </summary>
   private void Form1_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
   {
    if(this.currentProps != null)
    {
     if (MessageBox.Show("Abandon current task and quit?", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
     {
      this.dieNow = true;
      this.myTimer.Enabled = true;
      if(this.bg != null)
      {
       this.bg.Kill();
      }
     }
     e.Cancel = true;
    }
   }

  }  // ------- END of Form1 -------- //
 }
