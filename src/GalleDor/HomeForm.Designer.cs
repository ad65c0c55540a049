namespace GalleDor
{
    partial class HomeForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HomeForm));
            this.DebugBtn = new System.Windows.Forms.Button();
            this.FindParkingBtnTimer = new System.Windows.Forms.Timer();
            this.CloseBtnTimer = new System.Windows.Forms.Timer();
            this.PreferencesBtnTimer = new System.Windows.Forms.Timer();
            this.MinimizeBtnTimer = new System.Windows.Forms.Timer();
            this.MapButton = new System.Windows.Forms.Button();
            this.StatusTimer = new System.Windows.Forms.Timer();
            this.MarkButton = new System.Windows.Forms.Button();
            this.RecButton = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer();
            this.PreventSleepTimer = new System.Windows.Forms.Timer();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.PkdBtn = new System.Windows.Forms.Button();
            this.OutBtn = new System.Windows.Forms.Button();
            this.DeleteBtn = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.TodayWriterTimer = new System.Windows.Forms.Timer();
            this.label1 = new System.Windows.Forms.Label();
            this.GpsTimeoutTimer = new System.Windows.Forms.Timer();            
            this.DebugTimer = new System.Windows.Forms.Timer();
            this.RandomTimer = new System.Windows.Forms.Timer();
            this.SuspendLayout();
            // 
            // DebugBtn
            // 
            this.DebugBtn.BackColor = System.Drawing.Color.Silver;
            this.DebugBtn.ForeColor = System.Drawing.SystemColors.ControlLight;
            this.DebugBtn.Location = new System.Drawing.Point(93, 28);
            this.DebugBtn.Name = "DebugBtn";
            this.DebugBtn.Size = new System.Drawing.Size(52, 55);
            this.DebugBtn.TabIndex = 52;
            this.DebugBtn.Text = "DEBUG";
            this.DebugBtn.Visible = false;
            this.DebugBtn.Click += new System.EventHandler(this.DebugBtn_Click);
            // 
            // FindParkingBtnTimer
            // 
            this.FindParkingBtnTimer.Interval = 300;
            this.FindParkingBtnTimer.Tick += new System.EventHandler(this.FindParkingBtnTimer_Tick);
            // 
            // CloseBtnTimer
            // 
            this.CloseBtnTimer.Interval = 150;
            this.CloseBtnTimer.Tick += new System.EventHandler(this.CloseBtnTimer_Tick);
            // 
            // PreferencesBtnTimer
            // 
            this.PreferencesBtnTimer.Interval = 300;
            this.PreferencesBtnTimer.Tick += new System.EventHandler(this.PreferencesBtnTimer_Tick);
            // 
            // MinimizeBtnTimer
            // 
            this.MinimizeBtnTimer.Interval = 150;
            this.MinimizeBtnTimer.Tick += new System.EventHandler(this.MinimizeBtnTimer_Tick);
            // 
            // MapButton
            // 
            this.MapButton.Location = new System.Drawing.Point(202, 211);
            this.MapButton.Name = "MapButton";
            this.MapButton.Size = new System.Drawing.Size(38, 24);
            this.MapButton.TabIndex = 65;
            this.MapButton.Text = "Map";
            this.MapButton.Click += new System.EventHandler(this.MapButton_Click);
            // 
            // StatusTimer
            // 
            this.StatusTimer.Interval = 10000;
            this.StatusTimer.Tick += new System.EventHandler(this.StatusTimer_Tick);
            // 
            // MarkButton
            // 
            this.MarkButton.Location = new System.Drawing.Point(202, 101);
            this.MarkButton.Name = "MarkButton";
            this.MarkButton.Size = new System.Drawing.Size(38, 18);
            this.MarkButton.TabIndex = 61;
            this.MarkButton.Text = "Mark";
            this.MarkButton.Visible = false;
            this.MarkButton.Click += new System.EventHandler(this.MarkButton_Click);
            // 
            // RecButton
            // 
            this.RecButton.Location = new System.Drawing.Point(202, 134);
            this.RecButton.Name = "RecButton";
            this.RecButton.Size = new System.Drawing.Size(38, 17);
            this.RecButton.TabIndex = 57;
            this.RecButton.Text = "Rec";
            this.RecButton.Visible = false;
            this.RecButton.Click += new System.EventHandler(this.RecButton_Click);
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // PreventSleepTimer
            // 
            this.PreventSleepTimer.Interval = 10000;
            this.PreventSleepTimer.Tick += new System.EventHandler(this.PreventSleepTimer_Tick);

            // 
            // pictureBox1
            // 
            this.pictureBox1.Enabled = false;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(240, 22);
            this.pictureBox1.Visible = false;
            // 
            // PkdBtn
            // 
            this.PkdBtn.Location = new System.Drawing.Point(25, 31);
            this.PkdBtn.Name = "PkdBtn";
            this.PkdBtn.Size = new System.Drawing.Size(62, 30);
            this.PkdBtn.TabIndex = 80;
            this.PkdBtn.Text = "Parked";
            this.PkdBtn.Visible = false;
            this.PkdBtn.Click += new System.EventHandler(this.PkdBtn_Click);
            // 
            // OutBtn
            // 
            this.OutBtn.Location = new System.Drawing.Point(157, 31);
            this.OutBtn.Name = "OutBtn";
            this.OutBtn.Size = new System.Drawing.Size(47, 30);
            this.OutBtn.TabIndex = 102;
            this.OutBtn.Text = "Out";
            this.OutBtn.Visible = false;
            this.OutBtn.Click += new System.EventHandler(this.OutBtn_Click);
            // 
            // DeleteBtn
            // 
            this.DeleteBtn.Location = new System.Drawing.Point(89, 89);
            this.DeleteBtn.Name = "DeleteBtn";
            this.DeleteBtn.Size = new System.Drawing.Size(62, 30);
            this.DeleteBtn.TabIndex = 124;
            this.DeleteBtn.Text = "Delete";
            this.DeleteBtn.Visible = false;
            this.DeleteBtn.Click += new System.EventHandler(this.DeleteBtn_Click);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(160, 68);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(42, 21);
            this.textBox1.TabIndex = 126;
            this.textBox1.Visible = false;
            // 
            // 
            // TodayWriterTimer
            //
            this.TodayWriterTimer.Interval = 1000;
            this.TodayWriterTimer.Tick += new System.EventHandler(this.TodayWriterTimer_Tick);
            
            this.label1.Font = new System.Drawing.Font("Tahoma", 7.0F, System.Drawing.FontStyle.Regular);
            this.label1.Location = new System.Drawing.Point(80, 122);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(76, 38);
            this.label1.Text = "FindMyCar";
            this.label1.Visible = false;
            // 
            // GpsTimeoutTimer
            //
            this.GpsTimeoutTimer.Interval = 120000;  
            this.GpsTimeoutTimer.Tick += new System.EventHandler(this.GpsTimeoutTimer_Tick);

            this.DebugTimer.Interval = 3000;
            this.DebugTimer.Tick += new System.EventHandler(this.DebugTimer_Tick);
            // 
            // RandomTimer
            // 
            this.RandomTimer.Tick += new System.EventHandler(this.RandomTimer_Tick);
            // 
            // HomeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.HighlightText;
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.DeleteBtn);
            this.Controls.Add(this.OutBtn);
            this.Controls.Add(this.PkdBtn);
            this.Controls.Add(this.DebugBtn);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.MapButton);
            this.Controls.Add(this.MarkButton);
            this.Controls.Add(this.RecButton);            
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "HomeForm";
            this.Text = "FindMyCar";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.HomeForm_Load);
            this.Resize += new System.EventHandler(this.HomeForm_Resize);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.HomeForm_KeyDown);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button DebugBtn;
        private System.Windows.Forms.Timer FindParkingBtnTimer;
        private System.Windows.Forms.Timer CloseBtnTimer;
        private System.Windows.Forms.Timer PreferencesBtnTimer;
        private System.Windows.Forms.Timer MinimizeBtnTimer;
        private System.Windows.Forms.Button MapButton;
        private System.Windows.Forms.Timer StatusTimer;
        private System.Windows.Forms.Button MarkButton;
        private System.Windows.Forms.Button RecButton;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Timer PreventSleepTimer;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button PkdBtn;
        private System.Windows.Forms.Button OutBtn;
        private System.Windows.Forms.Button DeleteBtn;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Timer TodayWriterTimer;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Timer GpsTimeoutTimer;
        private System.Windows.Forms.Timer DebugTimer;
        private System.Windows.Forms.Timer RandomTimer;
        
    }
}
