using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FTD2XX_NET;
using GS2Downloader;
using Xunit;

public class DeviceTests
{
    static string[] Items(MainForm form)
    {
        return Ui.Files(form).Items.Cast<string>().ToArray();
    }

    static int Stored(MainForm form, string model)
    {
        // Asks the device itself, not the form, so the count shows what was really deleted.
        return new Spectrometer().GetNumOfFiles(Ui.Get<FTDI>(form, "device"), model == "2K");
    }

    [Theory]
    [InlineData("2K")]
    [InlineData("II")]
    public void Deleting_checked_files_removes_them_from_the_device(string model)
    {
        MainForm form = Ui.Start(model);
        string[] before = Items(form);
        Ui.Check(form, 0, 2);
        // Cancelling the confirmation must leave every file on the device.
        Ui.Answer(Ui.Press(DialogResult.Cancel));
        Ui.Click(form, "btnDeleteSelected_Click");
        Assert.Equal(before.Length, Stored(form, model));

        Ui.Answer(Ui.Press(DialogResult.OK));
        Ui.Click(form, "btnDeleteSelected_Click");
        // Checking items 0 and 2 leaves item 1 followed by items 3 onward.
        Assert.Equal(new[] { before[1] }.Concat(before.Skip(3)), Items(form));
        Assert.Equal(before.Length - 2, Stored(form, model));
        Assert.False(new Spectrometer().DeleteFile(Ui.Get<FTDI>(form, "device"), 1));
    }

    [Fact]
    public void Connect_lists_the_files_that_the_device_holds_now()
    {
        MainForm form = Ui.Start("2K");
        string[] before = Items(form);
        // Deletes the first listed file behind the form's back, so only a fresh connect can show
        // the change.
        Assert.True(new Spectrometer().DeleteFile(Ui.Get<FTDI>(form, "device"), Ui.Get<int[]>(form, "fileIndexes")[0]));
        Ui.Click(form, "btnConnect_Click");
        Assert.Equal(before.Skip(1), Items(form));
        Assert.Equal("ROAD", Ui.Get<List<GS2Downloader.File>>(form, "FileList")[0].GetFilename());
    }

    /// <summary>
    /// An S-record file of the given type holding data from address to address + length.
    /// </summary>
    static string SRecords(int type, int address, byte[] data)
    {
        // Starts with a fixed header record and ends with a fixed end record.
        StringBuilder text = new StringBuilder("S00600004844521B\n");
        // Each record carries 32 data bytes, so the data lengths used here are multiples of 32.
        for (int i = 0; i < data.Length; i += 32)
        {
            int a = address + i;
            // The count byte covers the type + 1 big-endian address bytes, 32 data bytes and the
            // checksum; for type 3 at 0x80000 it is 37 and the address bytes are 00 08 00 00.
            byte[] record = new byte[] { (byte)(type + 2 + 32) }
                .Concat(Enumerable.Range(0, type + 1).Select(n => (byte)(a >> (8 * (type - n)))))
                .Concat(data.Skip(i).Take(32)).ToArray();
            // The checksum is the ones' complement of the low byte of the sum of count, address
            // and data bytes.
            byte sum = (byte)~record.Aggregate(0, (s, b) => s + b);
            text.Append("S" + type + string.Concat(record.Select(b => b.ToString("X2"))) + sum.ToString("X2") + "\n");
        }
        string path = Path.Combine(Ui.Temp(), "fw.mot");
        System.IO.File.WriteAllText(path, text + "S804000000FB\n");
        return path;
    }

    static byte[] Image(int length)
    {
        // i * 7 repeats every 256 bytes, so adding i / 256 makes each block differ: byte 1 is 7
        // and byte 257 is 1800 mod 256 = 8.
        return Enumerable.Range(0, length).Select(i => (byte)(i * 7 + i / 256)).ToArray();
    }

    static void Upgrade(MainForm form, string file, params Action<Form>[] more)
    {
        // The confirmation is answered Yes, the file dialog gets the path, and the remaining
        // answers follow in turn.
        Ui.Answer(new[] { Ui.Press(DialogResult.Yes), Ui.Choose(file) }.Concat(more).ToArray());
        Ui.Click(form, "upgradeDeviceToolStripMenuItem_Click");
    }

    [Theory]
    [InlineData("II", 2, 0x20000)]
    [InlineData("2K", 3, 0x40000)]
    public void Upgrading_writes_and_verifies_every_page_from_0x80000(string model, int type, int written)
    {
        MainForm form = Ui.Start(model);
        FTDI device = Ui.Get<FTDI>(form, "device");
        byte[] image = Image(0x40000);
        // Seen[1] is the file dialog's title, so the result message is Seen[2].
        Upgrade(form, SRecords(type, 0x80000, image), Ui.Press(DialogResult.OK));
        Assert.Equal("Are you sure you want to upload a new firmware?", Ui.Seen[0]);
        Assert.Equal("Firmware upgrade completed successfully", Ui.Seen[2]);
        byte[] flash = Ui.Get<byte[]>(device, "flash");
        Assert.Equal(image.Take(written), flash.Skip(0x80000).Take(written));
        // The rest of the 0x40000 range reads 0xFF, as erased and unwritten flash.
        Assert.All(flash.Skip(0x80000 + written).Take(0x40000 - written), b => Assert.Equal(0xFF, b));
        Assert.False(device.IsOpen);
        Assert.True(form.IsDisposed);
    }

    [Fact]
    public void S1_records_carry_count_minus_3_data_bytes()
    {
        MainForm form = Ui.Start("2K");
        byte[] image = Image(0x100);
        Upgrade(form, SRecords(1, 0x1200, image), Ui.Press(DialogResult.OK));
        Assert.Equal("Firmware upgrade completed successfully", Ui.Seen[2]);
        // S1 records have two address bytes, so their data length is the count minus 3.
        Assert.Equal(image, Ui.Get<byte[]>(form, "ROM_data").Skip(0x1200).Take(0x100));
    }

    [Fact]
    public void A_file_with_a_wrong_checksum_is_refused_before_erasing()
    {
        MainForm form = Ui.Start("II");
        string path = SRecords(3, 0x80000, Image(0x400));
        string[] lines = System.IO.File.ReadAllLines(path);
        lines[5] = lines[5].Substring(0, lines[5].Length - 2) + "00";
        System.IO.File.WriteAllLines(path, lines);
        Upgrade(form, path, Ui.Press(DialogResult.OK));
        Assert.Equal("Firmware file is not valid!", Ui.Seen[2]);
        // The byte stays 0, whereas an erase would leave 0xFF, so nothing was erased.
        Assert.Equal(0, Ui.Get<byte[]>(Ui.Get<FTDI>(form, "device"), "flash")[0x80000]);
    }

    [Fact]
    public void A_II_with_a_probe_asks_for_the_combined_probe_firmware_first()
    {
        string path = Ui.Device("II");
        System.IO.File.WriteAllText(path, System.IO.File.ReadAllText(path).Replace("probe=0", "probe=1"));
        MainForm form = new MainForm();
        Assert.True(form.SpectrometerConnect());
        Ui.Answer(Ui.Press(DialogResult.No));
        Ui.Click(form, "upgradeDeviceToolStripMenuItem_Click");
        // Only one dialog was shown, because answering No ends the upgrade.
        Assert.Equal(new[] { "Are you sure you want to upload a new combined probe firmware?" }, Ui.Seen);
    }

    [Fact]
    public void A_II_whose_cable_is_pulled_is_shown_disconnected_and_reconnects_by_itself()
    {
        string path = Ui.Device("II");
        GS2Downloader.Properties.Settings.Default.DownloadDirectory = Ui.Temp();
        MainForm form = new MainForm();
        try
        {
            Ui.Click(form, "MainForm_Shown");
            Assert.Equal(3, Items(form).Length);
            string saved = System.IO.File.ReadAllText(path);
            // Deleting the device file stands in for the pulled cable; reading headers then gives
            // null.
            System.IO.File.Delete(path);
            int count = 0;
            int[] indexes = new int[1000];
            Assert.Null(new Spectrometer().GetFileHeaders(Ui.Get<FTDI>(form, "device"), ref count, ref indexes, false));
            Ui.Check(form, 0);
            Ui.Answer(Ui.Press(DialogResult.OK), Ui.Press(DialogResult.OK), Ui.Press(DialogResult.OK));
            Stopwatch clock = Stopwatch.StartNew();
            Ui.Click(form, "btnDeleteSelected_Click");
            // The failed delete must give up within 3 seconds rather than hang on the missing
            // device.
            Assert.InRange(clock.ElapsedMilliseconds, 0, 3000);
            Assert.Equal("Device is not connected.", Ui.Seen.Last());
            Assert.Empty(Items(form));
            Assert.False(Ui.Get<Button>(form, "btnDownloadSelected").Enabled);

            System.IO.File.WriteAllText(path, saved);
            // DoEvents lets the form's own events run, so it can reconnect while the test waits up
            // to 10 seconds in total.
            while (Items(form).Length == 0 && clock.ElapsedMilliseconds < 10000)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            Assert.Equal(3, Items(form).Length);
            Assert.True(Ui.Get<Button>(form, "btnDownloadSelected").Enabled);
        }
        finally
        {
            // Disposing in finally closes the form even when an assertion fails.
            form.Dispose();
        }
    }
}
