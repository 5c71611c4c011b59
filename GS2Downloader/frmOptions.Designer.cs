namespace GS2Downloader
{
    partial class frmOptions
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
            this.gbCoordinates = new System.Windows.Forms.GroupBox();
            this.rbUtm = new System.Windows.Forms.RadioButton();
            this.rbLatLong = new System.Windows.Forms.RadioButton();
            this.lblElipsoide = new System.Windows.Forms.Label();
            this.cbElipsoide = new System.Windows.Forms.ComboBox();
            this.gbDoseRate = new System.Windows.Forms.GroupBox();
            this.rbnGy = new System.Windows.Forms.RadioButton();
            this.rbnSv = new System.Windows.Forms.RadioButton();
            this.cbTimeSynchro = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.gbCoordinates.SuspendLayout();
            this.gbDoseRate.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbCoordinates
            // 
            this.gbCoordinates.Controls.Add(this.rbLatLong);
            this.gbCoordinates.Controls.Add(this.rbUtm);
            this.gbCoordinates.Controls.Add(this.lblElipsoide);
            this.gbCoordinates.Controls.Add(this.cbElipsoide);
            this.gbCoordinates.Location = new System.Drawing.Point(12, 12);
            this.gbCoordinates.Name = "gbCoordinates";
            this.gbCoordinates.Size = new System.Drawing.Size(300, 100);
            this.gbCoordinates.TabIndex = 0;
            this.gbCoordinates.TabStop = false;
            this.gbCoordinates.Text = "Coordinates";
            // 
            // rbLatLong
            // 
            this.rbLatLong.AutoSize = true;
            this.rbLatLong.Location = new System.Drawing.Point(9, 20);
            this.rbLatLong.Name = "rbLatLong";
            this.rbLatLong.TabIndex = 0;
            this.rbLatLong.Text = "Lat / Long";
            // 
            // rbUtm
            // 
            this.rbUtm.AutoSize = true;
            this.rbUtm.Location = new System.Drawing.Point(150, 20);
            this.rbUtm.Name = "rbUtm";
            this.rbUtm.TabIndex = 1;
            this.rbUtm.Text = "UTM";
            // 
            // lblElipsoide
            // 
            this.lblElipsoide.AutoSize = true;
            this.lblElipsoide.Location = new System.Drawing.Point(6, 50);
            this.lblElipsoide.Name = "lblElipsoide";
            this.lblElipsoide.TabIndex = 2;
            this.lblElipsoide.Text = "Ellipsoid:";
            // 
            // cbElipsoide
            // 
            this.cbElipsoide.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbElipsoide.Location = new System.Drawing.Point(9, 68);
            this.cbElipsoide.Name = "cbElipsoide";
            this.cbElipsoide.Size = new System.Drawing.Size(282, 21);
            this.cbElipsoide.TabIndex = 3;
            // 
            // gbDoseRate
            // 
            this.gbDoseRate.Controls.Add(this.rbnGy);
            this.gbDoseRate.Controls.Add(this.rbnSv);
            this.gbDoseRate.Location = new System.Drawing.Point(12, 118);
            this.gbDoseRate.Name = "gbDoseRate";
            this.gbDoseRate.Size = new System.Drawing.Size(300, 50);
            this.gbDoseRate.TabIndex = 1;
            this.gbDoseRate.TabStop = false;
            this.gbDoseRate.Text = "Dose rate";
            // 
            // rbnGy
            // 
            this.rbnGy.AutoSize = true;
            this.rbnGy.Location = new System.Drawing.Point(9, 20);
            this.rbnGy.Name = "rbnGy";
            this.rbnGy.TabIndex = 0;
            this.rbnGy.Text = "nGy/h";
            // 
            // rbnSv
            // 
            this.rbnSv.AutoSize = true;
            this.rbnSv.Location = new System.Drawing.Point(150, 20);
            this.rbnSv.Name = "rbnSv";
            this.rbnSv.TabIndex = 1;
            this.rbnSv.Text = "nSv/h";
            // 
            // cbTimeSynchro
            // 
            this.cbTimeSynchro.AutoSize = true;
            this.cbTimeSynchro.Location = new System.Drawing.Point(21, 178);
            this.cbTimeSynchro.Name = "cbTimeSynchro";
            this.cbTimeSynchro.TabIndex = 2;
            this.cbTimeSynchro.Text = "Time synchronization";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(156, 208);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(237, 208);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            // 
            // frmOptions
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(324, 243);
            this.Controls.Add(this.gbCoordinates);
            this.Controls.Add(this.gbDoseRate);
            this.Controls.Add(this.cbTimeSynchro);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmOptions";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Program Options";
            this.gbCoordinates.ResumeLayout(false);
            this.gbCoordinates.PerformLayout();
            this.gbDoseRate.ResumeLayout(false);
            this.gbDoseRate.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox gbCoordinates;
        public System.Windows.Forms.RadioButton rbUtm;
        private System.Windows.Forms.RadioButton rbLatLong;
        private System.Windows.Forms.Label lblElipsoide;
        public System.Windows.Forms.ComboBox cbElipsoide;
        private System.Windows.Forms.GroupBox gbDoseRate;
        public System.Windows.Forms.RadioButton rbnGy;
        public System.Windows.Forms.RadioButton rbnSv;
        public System.Windows.Forms.CheckBox cbTimeSynchro;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
