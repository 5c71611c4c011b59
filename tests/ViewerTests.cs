/*
 * Checks the spectrum viewer on files the downloader writes and on hand-made files in the older
 * 512-channel format. Folder downloads one file and returns the download folder. Open builds a
 * viewer on a folder and selects a file in lbFiles, which loads it. Draw renders the displayed
 * spectrum into a bitmap, and Highest and Height measure its blue bars, so peak position and zoom
 * are checked in pixels. Read writes text to a fresh file and returns what ReadFile reports.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Viewer = SpectrumViewer.MainForm;
using ViewerFile = SpectrumViewer.File;

public class ViewerTests
{
    /// <summary>
    /// A file in the older format: one point whose 512 channels are given as 256 lines.
    /// </summary>
    const string Older = "Measure:\tPoint\nLocality:\tHill\nNote:\told\nTime:\t60 s\nCalibration:\t1\nStabilization:\t1\n\nPoint:\t7\nK:\t1\nU:\t1\nNote:\tp\nSpectrum[512]:\n";

    /// <summary>
    /// The older format's point with one peak, on line 100 of its 256.
    /// </summary>
    static readonly string OlderPeak = Older + string.Concat(Enumerable.Range(0, 256).Select(i => "\t" + (i == 100 ? 50 : 1) + "\n")) + "\n";

    static string Folder(string model, int file)
    {
        GS2Downloader.MainForm form = Ui.Start(model);
        Ui.Check(form, file);
        Ui.Answer(Ui.Press(DialogResult.OK));
        Ui.Click(form, "btnDownloadSelected_Click");
        return GS2Downloader.Properties.Settings.Default.DownloadDirectory;
    }

    static Viewer Open(string folder, string name)
    {
        Viewer viewer = new Viewer(folder);
        ListBox files = Ui.Get<ListBox>(viewer, "lbFiles");
        files.SelectedItem = name;
        return viewer;
    }

    static string Label(Viewer viewer, string name)
    {
        return Ui.Get<Label>(viewer, name).Text;
    }

    /// <summary>
    /// The displayed spectrum drawn into a bitmap 200 pixels high.
    /// </summary>
    static Bitmap Draw(Viewer viewer, int width)
    {
        Bitmap bitmap = new Bitmap(width, 200);
        using (Graphics g = Graphics.FromImage(bitmap))
            viewer.DrawSpectrum(g, bitmap.Size);
        return bitmap;
    }

    /// <summary>
    /// Only exact Color.Blue pixels count as spectrum bars.
    /// </summary>
    static bool Blue(Bitmap bitmap, int x, int y)
    {
        return bitmap.GetPixel(x, y).ToArgb() == Color.Blue.ToArgb();
    }

    /// <summary>
    /// The leftmost column of the bar that reaches highest.
    /// </summary>
    static int Highest(Bitmap bitmap)
    {
        // Rows are scanned from the top, so the first blue pixel found belongs to the tallest bar.
        // A result of -1 means nothing was drawn.
        for (int y = 0; y < bitmap.Height; y++)
            for (int x = 0; x < bitmap.Width; x++)
                if (Blue(bitmap, x, y)) return x;
        return -1;
    }

    static int Height(Bitmap bitmap, int x)
    {
        return Enumerable.Range(0, bitmap.Height).Count(y => Blue(bitmap, x, y));
    }

    [Fact]
    public void The_downloaders_button_starts_the_viewer_on_the_download_folder()
    {
        GS2Downloader.MainForm form = Ui.Start("2K");
        string folder = GS2Downloader.Properties.Settings.Default.DownloadDirectory;
        Ui.Click(form, "btnRunSV_Click");
        Stopwatch clock = Stopwatch.StartNew();
        Process viewer = null;
        // Polls for up to five seconds for a process whose Linux command line, with arguments
        // separated by NUL, names the viewer followed by the download folder. Processes that end
        // or cannot be read are skipped by the catch.
        while (viewer == null && clock.ElapsedMilliseconds < 5000)
            viewer = Process.GetProcesses().FirstOrDefault(p =>
            {
                try { return System.IO.File.ReadAllText("/proc/" + p.Id + "/cmdline").Contains("SpectrumViewer.exe\0" + folder); }
                catch { return false; }
            });
        Assert.NotNull(viewer);
        viewer.Kill();
    }

    [Theory]
    [InlineData("2K", 1, "ROAD.sp", "Type: Profile", "Point 10, profile 1, {0}, ditch", "2026-05-02 09:03:00", 160)]
    [InlineData("II", 0, "HILL.sp", "Type: Point", "Point 1, {0}, top", "2026-04-10 11:00:00", 150)]
    public void A_downloaded_spectrum_file_shows_its_header_points_and_spectrum(string model, int file, string name, string type, string point, string date, int peak)
    {
        Viewer viewer = Open(Folder(model, file), name);
        Assert.Equal("Filename: " + Path.Combine(GS2Downloader.Properties.Settings.Default.DownloadDirectory, name), Label(viewer, "lblFilename"));
        Assert.Equal(type, Label(viewer, "lblType"));
        ListBox points = Ui.Get<ListBox>(viewer, "lbPoints");
        // The date is parsed and then formatted in the current culture, as {0} in the item text.
        Assert.Equal(string.Format(point, DateTime.Parse(date)), points.Items.Cast<string>().Last());
        points.SelectedIndex = points.Items.Count - 1;
        Assert.Equal(points.Items.Count - 1, Ui.Get<ViewerFile>(viewer, "file").ActualDisplayedIndex);
        // At width 1024 each channel takes one column, so the tallest bar's column is the peak
        // channel that the downloader tests find.
        Assert.Equal(peak, Highest(Draw(viewer, 1024)));
    }

    [Fact]
    public void A_file_in_the_older_format_shows_its_512_channels()
    {
        string folder = Ui.Temp();
        System.IO.File.WriteAllText(Path.Combine(folder, "old.sp"), OlderPeak);
        Viewer viewer = Open(folder, "old.sp");
        Assert.Equal("Locality: Hill", Label(viewer, "lblLocality"));
        Assert.Equal("Measure time: 60 s", Label(viewer, "lblMeasTime"));
        // A point in the older format has no date, so it shows DateTime.MinValue.
        Assert.Equal("Point 7, " + DateTime.MinValue + ", p", Ui.Get<ListBox>(viewer, "lbPoints").Items[0]);
        Assert.Equal(200, Highest(Draw(viewer, 512)));
    }

    [Fact]
    public void A_file_in_neither_format_gives_a_message_and_changes_nothing()
    {
        string folder = Ui.Temp();
        System.IO.File.WriteAllText(Path.Combine(folder, "bad.sp"), "Spectrum\n");
        System.IO.File.WriteAllText(Path.Combine(folder, "good.sp"), Older + "\t5\n");
        Viewer viewer = Open(folder, "good.sp");
        Ui.Answer(Ui.Press(DialogResult.OK));
        Ui.Get<ListBox>(viewer, "lbFiles").SelectedItem = "bad.sp";
        Assert.Equal("The file is not a spectrum file.", Ui.Seen.Single());
        // Opening with FileShare.None succeeds only if the viewer no longer holds bad.sp open.
        new FileStream(Path.Combine(folder, "bad.sp"), FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        // The refused file leaves good.sp's header and its single point on display.
        Assert.Equal("Note: old", Label(viewer, "lblNote"));
        Assert.Equal(1, Ui.Get<ListBox>(viewer, "lbPoints").Items.Count);
    }

    [Fact]
    public void Changing_the_zoom_changes_the_drawing()
    {
        string folder = Ui.Temp();
        System.IO.File.WriteAllText(Path.Combine(folder, "old.sp"), OlderPeak);
        Viewer viewer = Open(folder, "old.sp");
        int height = Height(Draw(viewer, 512), 0);
        Ui.Get<NumericUpDown>(viewer, "nudHZoom").Value = 2;
        // Horizontal zoom 2 doubles the columns per line, so the peak moves from column 200 to
        // column 400.
        Assert.Equal(400, Highest(Draw(viewer, 512)));
        Ui.Get<NumericUpDown>(viewer, "nudHZoom").Value = 1;
        Ui.Get<NumericUpDown>(viewer, "nudVZoom").Value = 2;
        // Vertical zoom 2 doubles the height of the bar at column 0.
        Assert.Equal(2 * height, Height(Draw(viewer, 512), 0));
    }

    static bool Read(string text, out SpectrumViewer.FileType ft, ViewerFile file = null)
    {
        string path = Path.Combine(Ui.Temp(), "f.sp");
        System.IO.File.WriteAllText(path, text);
        // Without a file argument a new ViewerFile is used, and only the result and the format are
        // observed.
        return (file ?? new ViewerFile()).ReadFile(path, out ft);
    }

    [Fact]
    public void ReadFile_tells_the_formats_apart_and_refuses_broken_headers()
    {
        SpectrumViewer.FileType ft;
        ViewerFile file = new ViewerFile();
        // A Device line marks the newer format. The point's Depth is read as Point, Borehole as
        // Profile, and Spectrum[3] as the resolution.
        Assert.True(Read("Device:\t1\nMeasure:\tAssay, Borehole\nLocality:\tL\nNote:\tN\nMeasure time:\t30 sec\n\nDepth:\t2.5\nBorehole:\t4\nDate:\t05/01/2026 10:00:00\nNote:\tn\nSpectrum[3]:\n\t1\n\t2.5\n\t3\n\n", out ft, file));
        Assert.Equal(SpectrumViewer.FileType.FTGS2, ft);
        // A Borehole measure gives Type 2, and the measure time of 30 sec is read as 30.
        Assert.Equal(new object[] { 2, 30, 1, 2.5f, 4, 3 }, new object[] { file.Type, file.MeasTime, file.Points, file.Point(0), file.Profile(0), file.SP_resolution(0) });
        Assert.Equal(new[] { 1, 2.5f, 3 }, file.Spectrum(0));
        Assert.True(Read(Older + "\t4\n", out ft));
        Assert.Equal(SpectrumViewer.FileType.FTGS1, ft);

        // Each of these is refused: a Device header without its Measure line, an unknown measure
        // kind, an older header with Calibration renamed, and an older header cut short. A refused
        // read reports FTNONE.
        Assert.False(Read("Device:\t1\nLocality:\tL\n", out ft));
        Assert.False(Read("Device:\t1\nMeasure:\tAssay, Sweep\n", out ft));
        Assert.False(Read(Older.Replace("Calibration", "Gain"), out ft));
        Assert.False(Read("Measure:\tPoint\nNote:\tN\n", out ft));
        Assert.Equal(SpectrumViewer.FileType.FTNONE, ft);
    }
}
