using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SpectrumViewer
{
	/// <summary>
	/// Lists the spectrum files of one folder, shows the chosen file's header and points, and
	/// draws the chosen point's spectrum.
	/// </summary>
	public partial class MainForm : Form
	{
		private string directory;
		private File file;

		public MainForm(string directory_)
		{
			InitializeComponent();
			directory = directory_;
			Text = "Spectrum Viewer - " + directory;
			if (Directory.Exists(directory))
				foreach (string path in Directory.GetFiles(directory, "*.sp"))
					lbFiles.Items.Add(Path.GetFileName(path));
		}

		/// <summary>
		/// A file that ReadFile refuses, or that breaks off, leaves the shown file as it was.
		/// </summary>
		private void lbFiles_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (lbFiles.SelectedIndex < 0)
				return;
			File read = new File();
			FileType ft;
			bool ok;
			try
			{
				ok = read.ReadFile(Path.Combine(directory, (string)lbFiles.SelectedItem), out ft);
			}
			catch
			{
				ok = false;
			}
			if (!ok)
			{
				MessageBox.Show("The file is not a spectrum file.", "Spectrum Viewer", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			if (file != null)
			{
				read.HorizontalZoom = file.HorizontalZoom;
				read.VerticalZoom = file.VerticalZoom;
			}
			file = read;
			ShowFile();
		}

		private void ShowFile()
		{
			string[] types = { "Point", "Profile", "Borehole", "Continous" };
			lblFilename.Text = "Filename: " + file.Filename;
			lblLocality.Text = "Locality: " + file.Locality;
			lblNote.Text = "Note: " + file.Note;
			lblMeasTime.Text = "Measure time: " + file.MeasTime + " s";
			lblType.Text = "Type: " + types[file.Type];
			lbPoints.Items.Clear();
			for (int i = 0; i < file.Points; i++)
			{
				string item = "Point " + file.Point(i);
				if (file.Type == 1 || file.Type == 2)
					item += ", profile " + file.Profile(i);
				lbPoints.Items.Add(item + ", " + file.Date(i) + ", " + file.PNote(i));
			}
			if (file.Points > 0)
				lbPoints.SelectedIndex = 0;
			pnlSpectrum.Invalidate();
		}

		private void lbPoints_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (lbPoints.SelectedIndex < 0)
				return;
			file.ActualDisplayedIndex = lbPoints.SelectedIndex;
			pnlSpectrum.Invalidate();
		}

		private void nudZoom_ValueChanged(object sender, EventArgs e)
		{
			if (file == null)
				return;
			file.HorizontalZoom = (int)nudHZoom.Value;
			file.VerticalZoom = (int)nudVZoom.Value;
			pnlSpectrum.Invalidate();
		}

		private void pnlSpectrum_Paint(object sender, PaintEventArgs e)
		{
			DrawSpectrum(e.Graphics, pnlSpectrum.ClientSize);
		}

		/// <summary>
		/// Draws the displayed point's channels as bars: the whole spectrum fills the area at zoom
		/// 1, and each zoom step stretches it once more from the lower left corner.
		/// </summary>
		public void DrawSpectrum(Graphics g, Size area)
		{
			g.Clear(Color.White);
			if (file == null || file.ActualDisplayedIndex >= file.Points)
				return;
			float[] spectrum = file.Spectrum(file.ActualDisplayedIndex);
			int channels = file.SP_resolution(file.ActualDisplayedIndex);
			float max = 1;
			for (int i = 0; i < channels; i++)
				max = Math.Max(max, spectrum[i]);
			float width = (float)area.Width * file.HorizontalZoom / channels;
			for (int i = 0; i < channels; i++)
			{
				float height = spectrum[i] / max * area.Height * file.VerticalZoom;
				g.FillRectangle(Brushes.Blue, i * width, area.Height - height, Math.Max(width, 1), height);
			}
		}
	}
}
