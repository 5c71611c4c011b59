/*
 * Checks what the downloader window shows and keeps without downloading: the connection line and
 * file list for each model, a clicked file's details, select all and none, the download directory,
 * program options, About, Exit and a missing device. Settings.Default.Reload rereads the saved
 * settings, so a check after it proves a value was saved and not just held in memory. Dialogs are
 * answered by callbacks queued before the click that opens them.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GS2Downloader;
using Xunit;
using Settings = GS2Downloader.Properties.Settings;

public class StartTests
{
    /// <summary>
    /// Each list item is the file name followed by its kind in parentheses, in device order.
    /// </summary>
    [Theory]
    [InlineData("2K", "Spectrometer connected     SN: 1E240   Fw: 2.10", "QUARRY (Spectrum & assay)|ROAD (Spectrum & assay)|DOSE (Dose rate)|QUARRY_point1 (audio)")]
    [InlineData("II", "Spectrometer connected     SN: 2F1A3   Fw: 2.05", "HILL (Spectrum & assay)|FIELD (Spectrum & assay)|DRATE (Dose rate)")]
    public void Connecting_shows_the_device_and_lists_its_files(string model, string info, string files)
    {
        MainForm form = Ui.Start(model);
        Assert.Equal(info, Ui.Get<Label>(form, "lblConnectionInfo").Text);
        Assert.Equal(files, string.Join("|", Ui.Files(form).Items.Cast<string>()));
        Assert.True(Ui.Get<Button>(form, "btnDownloadSelected").Enabled);
    }

    [Fact]
    public void Clicking_a_file_shows_its_details()
    {
        MainForm form = Ui.Start("2K");
        Ui.Files(form).SelectedIndex = 1;
        Assert.Equal("ROAD", Ui.Get<Label>(form, "lblFilename").Text);
        Assert.Equal("Road cut", Ui.Get<Label>(form, "lblLocality").Text);
        Assert.Equal("profile A", Ui.Get<Label>(form, "lblNote").Text);
        // A Label shows a doubled ampersand as one, because a single ampersand marks a mnemonic.
        Assert.Equal("Spectrum && assay, profile measurement", Ui.Get<Label>(form, "lblType").Text);
        Ui.Files(form).SelectedIndex = 3;
        Assert.Equal("Audio", Ui.Get<Label>(form, "lblType").Text);
    }

    [Fact]
    public void Select_all_and_select_none_check_and_clear_the_list()
    {
        MainForm form = Ui.Start("II");
        Ui.Click(form, "btnSelectAll_Click");
        Assert.Equal(3, Ui.Files(form).CheckedIndices.Count);
        Ui.Click(form, "btnSelectNone_Click");
        Assert.Empty(Ui.Files(form).CheckedIndices);
    }

    [Fact]
    public void Changing_the_directory_is_kept_after_a_restart()
    {
        MainForm form = Ui.Start("2K");
        string dir = Ui.Temp();
        // The queued answer picks dir in the folder dialog that the menu item opens.
        Ui.Answer(Ui.Choose(dir));
        Ui.Click(form, "changeDirectoryToolStripMenuItem_Click");
        Assert.Equal(dir, Ui.Get<TextBox>(form, "tbDirectory").Text);
        Settings.Default.Reload();
        Assert.Equal(dir, Settings.Default.DownloadDirectory);
        // A new window reads the saved directory when it is constructed.
        Assert.Equal(dir, Ui.Get<TextBox>(new MainForm(), "tbDirectory").Text);
    }

    [Fact]
    public void Program_options_are_kept_after_OK_and_not_after_Cancel()
    {
        MainForm form = Ui.Start("2K");
        frmOptions seen = null;
        Ui.Answer(f =>
        {
            seen = (frmOptions)f;
            // The defaults are geographic coordinates, ellipsoid 52 of 54, and dose rate in nGy.
            Assert.False(seen.rbUtm.Checked);
            Assert.Equal(52, seen.cbElipsoide.SelectedIndex);
            Assert.Equal(54, seen.cbElipsoide.Items.Count);
            Assert.True(seen.rbnGy.Checked);
            seen.rbUtm.Checked = true;
            seen.cbElipsoide.SelectedIndex = 3;
            seen.rbnSv.Checked = true;
            seen.cbTimeSynchro.Checked = true;
            f.DialogResult = DialogResult.OK;
        });
        Ui.Click(form, "programOptionsToolStripMenuItem_Click");
        Settings.Default.Reload();
        Assert.True(Settings.Default.useUtm);
        Assert.Equal(3, Settings.Default.Elipsoide);
        Assert.False(Settings.Default.usenGy);
        Assert.True(Settings.Default.timeSynchronization);

        // Cancel must discard the changes, so the values saved in the OK round remain.
        Ui.Answer(f =>
        {
            seen.cbElipsoide.SelectedIndex = 7;
            seen.rbnGy.Checked = true;
            f.DialogResult = DialogResult.Cancel;
        });
        Ui.Click(form, "programOptionsToolStripMenuItem_Click");
        Settings.Default.Reload();
        Assert.Equal(3, Settings.Default.Elipsoide);
        Assert.False(Settings.Default.usenGy);
    }

    [Fact]
    public void About_shows_the_program_and_its_version()
    {
        MainForm form = Ui.Start("2K");
        string text = null;
        Ui.Answer(f =>
        {
            // The first control of the About dialog holds the program name and version.
            text = f.Controls[0].Text;
            f.DialogResult = DialogResult.OK;
        });
        Ui.Click(form, "aboutToolStripMenuItem_Click");
        Assert.Equal("GS2Downloader  version 3.3", text);
    }

    [Fact]
    public void Exit_closes_the_window()
    {
        MainForm form = Ui.Start("2K");
        // The form is shown first so that Exit acts on a live window, which must end disposed.
        form.Show();
        Ui.Click(form, "exitToolStripMenuItem_Click");
        Assert.True(form.IsDisposed);
    }

    [Fact]
    public void Without_the_device_file_the_spectrometer_is_not_connected()
    {
        // SPECTROMETER_DEVICE points to a missing file, so connecting fails and shows exactly one
        // message.
        Environment.SetEnvironmentVariable("SPECTROMETER_DEVICE", "/nonexistent/device.txt");
        MainForm form = new MainForm();
        Ui.Answer(Ui.Press(DialogResult.OK));
        Assert.False(form.SpectrometerConnect());
        Assert.Equal("Spectrometer is not connected.\r\nCheck connection cable.", Ui.Seen.Single());
    }
}
