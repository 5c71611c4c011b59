/*
 * Checks the rules beneath the downloader: reading point records from the connected device,
 * converting coordinates, projecting to UTM and moving a spectrum peak. Open starts the window for
 * a model and returns its device handle and the file headers listed on connecting. GetDataPoint
 * then reads a record from a file's data address using that handle. The coordinate and spectrum
 * checks need no device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FTD2XX_NET;
using GS2Downloader;
using Xunit;

public class RuleTests
{
    /// <summary>
    /// The program's device and the file headers that it listed on connecting.
    /// </summary>
    static FTDI Open(string model, out List<File> files)
    {
        MainForm form = Ui.Start(model);
        files = Ui.Get<List<File>>(form, "FileList");
        return Ui.Get<FTDI>(form, "device");
    }

    [Fact]
    public void The_II_point_record_gives_its_values_and_the_next_address()
    {
        List<File> files;
        FTDI device = Open("II", out files);
        Spectrometer spectrometer = new Spectrometer();
        DataPoint first = spectrometer.GetDataPoint(device, files[1].GetDataAddress(), 0, 60, false);
        Assert.Equal("49°12.4'N", first.GPS_Latitude_external);
        Assert.Equal("gate", first.Note);
        Assert.Equal(3, first.Profile);
        Assert.Equal(1024, first.Spectrum.Length);
        // Records form a chain: each NextPointer is the address of the next record. In FIELD, 0
        // after the second point, number 25, ends the chain.
        DataPoint last = spectrometer.GetDataPoint(device, first.NextPointer, 0, 60, false);
        Assert.Equal(25, last.Point);
        Assert.Equal(0u, last.NextPointer);
    }

    [Fact]
    public void The_2K_point_record_gives_GPS_probe_status_and_ROI_slots()
    {
        List<File> files;
        FTDI device = Open("2K", out files);
        Assert.Equal(4, files.Count);
        Spectrometer spectrometer = new Spectrometer();
        // In these calls the last argument is true for 2K files and false for II files.
        DataPoint p = spectrometer.GetDataPoint(device, files[0].GetDataAddress(), 0, 120, true);
        Assert.Equal("4912.3400N|01636.7800E|249.5|7|1", string.Join("|", p.GPS_Latitude_internal, p.GPS_Longitude_internal, p.GPS_Altitude_internal, p.GPS_Sattelites_internal, p.GPS_FixQuality_internal));
        Assert.Equal("4912.3456N|250.1|080200", string.Join("|", p.GPS_Latitude_external, p.GPS_Altitude_external, p.GPS_Time_external));
        Assert.Equal(new DateTime(2026, 5, 1, 10, 2, 0), p.Date_Time);
        Assert.True(p.containsAudioNote);
        Assert.True(p.Service_enable);
        Assert.Equal("VB6|1.2.0|K+Th", string.Join("|", p.Status.probe_type, p.Status.fw, p.Status.stabilization));
        Assert.Equal(1024, p.spectrum_channels);
        // An empty ROI slot reads as energy 65535, and its count reads as -1.
        Assert.Equal(new[] { 1370, 1570, 65535 }, new[] { p.Roi_table[0].energy_from, p.Roi_table[0].energy_to, p.Roi_table[2].energy_from });
        Assert.Equal("Th", p.Roi_table[1].name);
        Assert.Equal(new[] { 12.5f, 3.25f, -1f }, p.Roi_cps.Take(3));
        DataPoint audio = spectrometer.GetDataPoint(device, files[3].GetDataAddress(), 0x20, 0, true);
        Assert.Equal(new uint[] { 0x12345678, 2023406814, 16909060, 4278255360 }, audio.Audio_data);
    }

    [Fact]
    public void Coordinates_convert_from_both_device_formats_to_degrees()
    {
        UTM utm = new UTM();
        // Minutes are divided by 60: 12.3456 / 60 = 0.20576, so 49°12.3456'S gives -49.20576. S
        // and W, in either letter case, give a negative sign. With true, the text is degrees then
        // minutes with no separators.
        Assert.Equal(-49.20576, utm.LatLon_To_Deg("49°12.3456'S", false), 9);
        Assert.Equal(16.61315, utm.LatLon_To_Deg("16°36.789'E", false), 9);
        Assert.Equal(-16.61315, utm.LatLon_To_Deg("01636.7890w", true), 9);
        // Empty and malformed text both give 0 instead of throwing.
        Assert.Equal(0, utm.LatLon_To_Deg("", true));
        Assert.Equal(0, utm.LatLon_To_Deg("123.45N", true));
    }

    [Fact]
    public void UTM_zones_and_projection()
    {
        UTM utm = new UTM();
        // Paris at 2.29°E falls in regular zone 31. 5°E at 60°N is put in zone 32, and a latitude
        // beyond the zone range, such as 85°, gives -1.
        Assert.Equal(31, utm.LatLon_To_zoneNo(48.8583701, 2.2944813));
        Assert.Equal(32, utm.LatLon_To_zoneNo(60, 5));
        Assert.Equal(33, utm.LatLon_To_zoneNo(78, 15));
        Assert.Equal(-1, utm.LatLon_To_zoneNo(85, 15));
        // Index 0 is northing and index 1 is easting, both compared at zero decimal places.
        double[] eiffel = utm.LatLon_To_UTM(48.8583701, 2.2944813);
        Assert.Equal(5411951.6, eiffel[0], 0);
        Assert.Equal(448250.6, eiffel[1], 0);
        Assert.Equal(new double[] { -1, -1 }, utm.LatLon_To_UTM(0, 15));
    }

    static float[] Peak(int channel)
    {
        float[] spectrum = new float[1024];
        // A Gaussian of height 1000 and width 6 channels, over a flat level of 10.
        for (int i = 0; i < 1024; i++)
            spectrum[i] = 10 + 1000 * (float)Math.Exp(-Math.Pow((i - channel) / 6.0, 2) / 2);
        return spectrum;
    }

    [Fact]
    public void SpectrumTransformation_moves_a_clear_peak_to_channel_485()
    {
        float[] spectrum = Peak(470);
        Assert.True(new MainForm().SpectrumTransformation(spectrum));
        Assert.Equal(485, Array.IndexOf(spectrum, spectrum.Max()));

        float[] poor = Peak(470);
        // A plateau of 500 over channels 425 to 440 makes SpectrumTransformation return false, and
        // the spectrum must stay exactly as it was.
        for (int i = 425; i < 441; i++) poor[i] = 500;
        float[] before = (float[])poor.Clone();
        Assert.False(new MainForm().SpectrumTransformation(poor));
        Assert.Equal(before, poor);
    }
}
