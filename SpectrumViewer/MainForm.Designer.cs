namespace SpectrumViewer
{
	partial class MainForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.lbFiles = new System.Windows.Forms.ListBox();
			this.lbPoints = new System.Windows.Forms.ListBox();
			this.lblFilename = new System.Windows.Forms.Label();
			this.lblLocality = new System.Windows.Forms.Label();
			this.lblNote = new System.Windows.Forms.Label();
			this.lblMeasTime = new System.Windows.Forms.Label();
			this.lblType = new System.Windows.Forms.Label();
			this.pnlSpectrum = new System.Windows.Forms.Panel();
			this.lblHZoom = new System.Windows.Forms.Label();
			this.nudHZoom = new System.Windows.Forms.NumericUpDown();
			this.lblVZoom = new System.Windows.Forms.Label();
			this.nudVZoom = new System.Windows.Forms.NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this.nudHZoom)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudVZoom)).BeginInit();
			this.SuspendLayout();
			// 
			// lbFiles
			// 
			this.lbFiles.Location = new System.Drawing.Point(12, 12);
			this.lbFiles.Name = "lbFiles";
			this.lbFiles.Size = new System.Drawing.Size(220, 200);
			this.lbFiles.TabIndex = 0;
			this.lbFiles.SelectedIndexChanged += new System.EventHandler(this.lbFiles_SelectedIndexChanged);
			// 
			// lbPoints
			// 
			this.lbPoints.HorizontalScrollbar = true;
			this.lbPoints.Location = new System.Drawing.Point(12, 222);
			this.lbPoints.Name = "lbPoints";
			this.lbPoints.Size = new System.Drawing.Size(220, 226);
			this.lbPoints.TabIndex = 1;
			this.lbPoints.SelectedIndexChanged += new System.EventHandler(this.lbPoints_SelectedIndexChanged);
			// 
			// lblFilename
			// 
			this.lblFilename.AutoSize = true;
			this.lblFilename.Location = new System.Drawing.Point(245, 12);
			this.lblFilename.Name = "lblFilename";
			this.lblFilename.Text = "Filename:";
			// 
			// lblLocality
			// 
			this.lblLocality.AutoSize = true;
			this.lblLocality.Location = new System.Drawing.Point(245, 32);
			this.lblLocality.Name = "lblLocality";
			this.lblLocality.Text = "Locality:";
			// 
			// lblNote
			// 
			this.lblNote.AutoSize = true;
			this.lblNote.Location = new System.Drawing.Point(245, 52);
			this.lblNote.Name = "lblNote";
			this.lblNote.Text = "Note:";
			// 
			// lblMeasTime
			// 
			this.lblMeasTime.AutoSize = true;
			this.lblMeasTime.Location = new System.Drawing.Point(480, 32);
			this.lblMeasTime.Name = "lblMeasTime";
			this.lblMeasTime.Text = "Measure time:";
			// 
			// lblType
			// 
			this.lblType.AutoSize = true;
			this.lblType.Location = new System.Drawing.Point(480, 52);
			this.lblType.Name = "lblType";
			this.lblType.Text = "Type:";
			// 
			// lblHZoom
			// 
			this.lblHZoom.AutoSize = true;
			this.lblHZoom.Location = new System.Drawing.Point(245, 76);
			this.lblHZoom.Name = "lblHZoom";
			this.lblHZoom.Text = "Zoom H:";
			// 
			// nudHZoom
			// 
			this.nudHZoom.Location = new System.Drawing.Point(300, 74);
			this.nudHZoom.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.nudHZoom.Maximum = new decimal(new int[] { 16, 0, 0, 0 });
			this.nudHZoom.Name = "nudHZoom";
			this.nudHZoom.Size = new System.Drawing.Size(45, 20);
			this.nudHZoom.TabIndex = 2;
			this.nudHZoom.Value = new decimal(new int[] { 1, 0, 0, 0 });
			this.nudHZoom.ValueChanged += new System.EventHandler(this.nudZoom_ValueChanged);
			// 
			// lblVZoom
			// 
			this.lblVZoom.AutoSize = true;
			this.lblVZoom.Location = new System.Drawing.Point(355, 76);
			this.lblVZoom.Name = "lblVZoom";
			this.lblVZoom.Text = "V:";
			// 
			// nudVZoom
			// 
			this.nudVZoom.Location = new System.Drawing.Point(375, 74);
			this.nudVZoom.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.nudVZoom.Maximum = new decimal(new int[] { 16, 0, 0, 0 });
			this.nudVZoom.Name = "nudVZoom";
			this.nudVZoom.Size = new System.Drawing.Size(45, 20);
			this.nudVZoom.TabIndex = 3;
			this.nudVZoom.Value = new decimal(new int[] { 1, 0, 0, 0 });
			this.nudVZoom.ValueChanged += new System.EventHandler(this.nudZoom_ValueChanged);
			// 
			// pnlSpectrum
			// 
			this.pnlSpectrum.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlSpectrum.Location = new System.Drawing.Point(245, 102);
			this.pnlSpectrum.Name = "pnlSpectrum";
			this.pnlSpectrum.Size = new System.Drawing.Size(500, 346);
			this.pnlSpectrum.TabIndex = 4;
			this.pnlSpectrum.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlSpectrum_Paint);
			// 
			// MainForm
			// 
			this.ClientSize = new System.Drawing.Size(757, 460);
			this.Controls.Add(this.lbFiles);
			this.Controls.Add(this.lbPoints);
			this.Controls.Add(this.lblFilename);
			this.Controls.Add(this.lblLocality);
			this.Controls.Add(this.lblNote);
			this.Controls.Add(this.lblMeasTime);
			this.Controls.Add(this.lblType);
			this.Controls.Add(this.lblHZoom);
			this.Controls.Add(this.nudHZoom);
			this.Controls.Add(this.lblVZoom);
			this.Controls.Add(this.nudVZoom);
			this.Controls.Add(this.pnlSpectrum);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "MainForm";
			((System.ComponentModel.ISupportInitialize)(this.nudHZoom)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudVZoom)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.ListBox lbFiles;
		private System.Windows.Forms.ListBox lbPoints;
		private System.Windows.Forms.Label lblFilename;
		private System.Windows.Forms.Label lblLocality;
		private System.Windows.Forms.Label lblNote;
		private System.Windows.Forms.Label lblMeasTime;
		private System.Windows.Forms.Label lblType;
		private System.Windows.Forms.Panel pnlSpectrum;
		private System.Windows.Forms.Label lblHZoom;
		private System.Windows.Forms.NumericUpDown nudHZoom;
		private System.Windows.Forms.Label lblVZoom;
		private System.Windows.Forms.NumericUpDown nudVZoom;
	}
}
