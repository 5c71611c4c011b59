/*
 * Runs the downloader window end to end for the 2K and II models and checks the files each
 * download writes. A test starts the form for a model, checks list entries by index or selects
 * all, and calls Download. The written files are then read back. Cell finds table values by column
 * name, and Spectrum takes the 1024 channels of a .sp file. Settings changed beforehand decide the
 * coordinate format and the dose-rate units in the output.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GS2Downloader;
using Xunit;
using Settings = GS2Downloader.Properties.Settings;

public class DownloadTests
{
    static string[] Lines(string name)
    {
        return System.IO.File.ReadAllLines(Ui.Downloaded(name));
    }

    /// <summary>
    /// Answers are used in the order their dialogs appear, such as an overwrite prompt. An OK press
    /// is always added last, for the message that ends the download, and that message must be the
    /// asserted one.
    /// </summary>
    static void Download(MainForm form, params Action<Form>[] answers)
    {
        Ui.Answer(answers.Concat(new[] { Ui.Press(DialogResult.OK) }).ToArray());
        Ui.Click(form, "btnDownloadSelected_Click");
        Assert.Equal("Downloading finished.", Ui.Seen.Last());
    }

    /// <summary>
    /// The value of a table's row under the given column name; in a file with the text header,
    /// the units line follows the names.
    /// </summary>
    static string Cell(string[] lines, int row, string column)
    {
        int names = Array.FindIndex(lines, l => l.StartsWith("Point\t") || l.StartsWith("Station\t"));
        int first = lines[0].StartsWith("Device:") ? names + 2 : names + 1;
        return lines[first + row].Split('\t')[Array.IndexOf(lines[names].Split('\t'), column)];
    }

    /// <summary>
    /// The channels of the first spectrum in a .sp file.
    /// </summary>
    static float[] Spectrum(string[] sp)
    {
        int spectrum = Array.IndexOf(sp, "Spectrum[1024]:");
        return sp.Skip(spectrum + 1).Take(1024).Select(l => float.Parse(l.Trim())).ToArray();
    }

    [Fact]
    public void Downloading_from_the_2K_writes_assay_dose_rate_and_audio_files()
    {
        MainForm form = Ui.Start("2K");
        Ui.Click(form, "btnSelectAll_Click");
        Download(form);

        string[] quarry = Lines("QUARRY.as");
        Assert.Equal(new[] { "Device:\t1E240 v2.10", "Measure:\tAssay, Point", "Locality:\tOld quarry", "Note:\tgranite + audio", "Measure time:\t120 sec", "Coordinates format:\tLat / Long", "" }, quarry.Take(7));
        // The names, units and first data lines must have equal field counts, so every column has
        // a unit and a value.
        Assert.Equal(quarry[7].Split('\t').Length, quarry[8].Split('\t').Length);
        Assert.Equal(quarry[7].Split('\t').Length, quarry[9].Split('\t').Length);
        Assert.Equal("1", Cell(quarry, 0, "Point"));
        Assert.Equal("49.20576", Cell(quarry, 0, "Ext. Latitude"));
        Assert.Equal("16.61315", Cell(quarry, 0, "Ext. Longitude"));
        // The internal value 4912.3400N converts as 49 + 12.34 / 60 = 49.2056666667. The external
        // 4912.3456N gives 49 + 12.3456 / 60 = 49.20576.
        Assert.Equal("49.2056666667", Cell(quarry, 0, "Int. Latitude"));
        Assert.Equal("3.1|4.25|18.5|120.5", string.Join("|", new[] { "K", "eU", "eTh", "DR" }.Select(c => Cell(quarry, 0, c))));
        Assert.Equal("12.5", Cell(quarry, 0, "Roi1(KkeV)"));
        // An unused ROI slot, which the device record gives as energy 65535 and count -1, is
        // written as an empty cell.
        Assert.Equal("", Cell(quarry, 0, "Roi3"));
        Assert.Equal("outcrop + audio", Cell(quarry, 0, "Note"));
        Assert.Equal("VB6 snA1B2 fw1.2.0", Cell(quarry, 0, "Probe"));
        Assert.Equal("1462.5", Cell(quarry, 0, "K_peak_ch"));
        Assert.Equal("12.5", Cell(Lines("QUARRY.as.dat"), 0, "Roi1(KkeV)"));

        string[] road = Lines("ROAD.as");
        Assert.Equal(road[7].Split('\t').Length, road[8].Split('\t').Length);
        Assert.Equal("10|1|64|ditch", string.Join("|", new[] { "Station", "Profile", "DR", "Note" }.Select(c => Cell(road, 1, c))));

        string[] sp = Lines("ROAD.sp");
        Assert.Equal(new[] { "Station:\t0", "Profile:\t1" }, sp.Skip(Array.IndexOf(sp, "Spectrum[1024]:") - 4).Take(2));
        float[] channels = Spectrum(sp);
        Assert.Equal(160, Array.IndexOf(channels, channels.Max()));

        Assert.Equal("90", Cell(Lines("DOSE.dr"), 1, "DR"));
        Assert.Equal("90", Cell(Lines("DOSE.dr.dat"), 1, "DR"));
        // The length is a 24-byte header plus the four 4-byte words that the device's audio record
        // holds.
        byte[] au = System.IO.File.ReadAllBytes(Ui.Downloaded("QUARRY_point1.au"));
        Assert.Equal(24 + 4 * 4, au.Length);
        Assert.Equal(new byte[] { 0x2E, 0x73, 0x6E, 0x64 }, au.Take(4));
        Assert.Equal(new byte[] { 0x78, 0x56, 0x34, 0x12 }, au.Skip(24).Take(4));
    }

    [Fact]
    public void Downloading_from_the_II_writes_assay_and_dose_rate_files()
    {
        MainForm form = Ui.Start("II");
        Ui.Click(form, "btnSelectAll_Click");
        Download(form);

        string[] hill = Lines("HILL.as");
        Assert.Equal("Device:\t2F1A3", hill[0]);
        // The II names row has a single Latitude and Longitude pair instead of the 2K's internal
        // and external ones. It ends in a tab, which leaves an empty last field.
        Assert.Equal("Point\tDate\tLatitude\tLongitude\tK\teU\teTh\tDR\tNote\t", hill[7]);
        Assert.Equal("1", Cell(hill, 0, "Point"));
        // The date part is fixed text, and the time follows the current culture's long time
        // format, joined by an underscore.
        Assert.Equal("4/10/2026_" + new DateTime(2026, 4, 10, 11, 0, 0).ToLongTimeString(), Cell(hill, 0, "Date"));
        Assert.Equal("49.20576|16.61315|1.2|40.25|top", string.Join("|", new[] { "Latitude", "Longitude", "K", "DR", "Note" }.Select(c => Cell(hill, 0, c))));
        Assert.Equal("25|3|tree", string.Join("|", new[] { "Station", "Profile", "Note" }.Select(c => Cell(Lines("FIELD.as"), 1, c))));

        float[] channels = Spectrum(Lines("HILL.sp"));
        Assert.Equal(150, Array.IndexOf(channels, channels.Max()));
        Assert.Equal(0, channels[1023]);
        Assert.Equal("80.25", Cell(Lines("DRATE.dr"), 1, "DR"));
    }

    [Fact]
    public void Answering_No_to_overwrite_leaves_the_file()
    {
        MainForm form = Ui.Start("II");
        Ui.Check(form, 2);
        Download(form);
        System.IO.File.WriteAllText(Ui.Downloaded("DRATE.dr"), "kept");
        // DRATE.dr now exists, so the No answer goes to the overwrite prompt, which is the first
        // message seen. The file keeps the text written just before.
        Download(form, Ui.Press(DialogResult.No));
        Assert.Equal("File DRATE exists. Overwrite?", Ui.Seen[0]);
        Assert.Equal("kept", System.IO.File.ReadAllText(Ui.Downloaded("DRATE.dr")));
    }

    [Fact]
    public void UTM_coordinates_follow_the_chosen_ellipsoid()
    {
        MainForm form = Ui.Start("II");
        Settings.Default.useUtm = true;
        Ui.Check(form, 0);
        Download(form);
        string[] wgs84 = Lines("HILL.as");
        Assert.Equal("Coordinates format:\tUTM Zone 33", wgs84[5]);
        Assert.Equal("Point\tDate\tNorthing\tEasting\tK\teU\teTh\tDR\tNote\t", wgs84[7]);
        Assert.Equal(5451581.97, double.Parse(Cell(wgs84, 0, "Northing")), 1);
        Assert.Equal(617500.81, double.Parse(Cell(wgs84, 0, "Easting")), 1);

        Settings.Default.Elipsoide = 0;
        // wgs84 keeps the lines read under the default ellipsoid. After ellipsoid 0 is set, the
        // rewrite needs a Yes to overwrite, and the .as and .as.dat coordinates must both differ.
        Download(form, Ui.Press(DialogResult.Yes));
        Assert.NotEqual(Cell(wgs84, 0, "Northing"), Cell(Lines("HILL.as"), 0, "Northing"));
        Assert.NotEqual(Cell(wgs84, 0, "Easting"), Cell(Lines("HILL.as.dat"), 0, "Easting"));
    }

    [Fact]
    public void Dose_rate_in_nSv_is_0_7_times_nGy()
    {
        MainForm form = Ui.Start("2K");
        Settings.Default.usenGy = false;
        Ui.Check(form, 0, 2);
        Download(form);
        // 120.5 nGy times 0.7 gives 84.35 nSv, and 59.85 is 0.7 of 85.5. The units line changes to
        // nSv/h in both files.
        Assert.Equal("84.35", Cell(Lines("QUARRY.as"), 0, "DR"));
        Assert.Contains("[nSv/h]", Lines("QUARRY.as")[8]);
        Assert.Equal("59.85", Cell(Lines("DOSE.dr"), 0, "DR"));
        Assert.Contains("[nSv/h]", Lines("DOSE.dr")[8]);
    }
}
