using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GS2Downloader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the programs as a user would: starts the downloader on a copy of a stand-in device
/// file, calls its handlers, and answers the dialogs that they open.
/// </summary>
static class Ui
{
    const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
    public static readonly string Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../GS2Downloader/stubs"));

    /// <summary>
    /// Texts of the dialogs answered so far: a message box's message, else the form's title.
    /// </summary>
    public static List<string> Seen = new List<string>();
    static Timer timer;

    public static object Call(object o, string method, params object[] args)
    {
        Type t = o.GetType();
        while (t.GetMethod(method, All) == null) t = t.BaseType;
        return t.GetMethod(method, All).Invoke(o, args);
    }

    public static T Get<T>(object o, string field)
    {
        Type t = o.GetType();
        while (t.GetField(field, All) == null) t = t.BaseType;
        return (T)t.GetField(field, All).GetValue(o);
    }

    public static void Click(object form, string handler)
    {
        Call(form, handler, form, EventArgs.Empty);
    }

    /// <summary>
    /// Answers the next modal dialogs in turn: each action gets the dialog's form.
    /// </summary>
    public static void Answer(params Action<Form>[] answers)
    {
        Queue<Action<Form>> queue = new Queue<Action<Form>>(answers);
        Seen.Clear();
        if (timer != null) timer.Dispose();
        timer = new Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible);
            if (f == null || queue.Count == 0) return;
            FieldInfo text = f.GetType().GetField("msgbox_text", All);
            Seen.Add(text != null ? (string)text.GetValue(f) : f.Text);
            queue.Dequeue()(f);
        };
        timer.Start();
    }

    public static Action<Form> Press(DialogResult result)
    {
        return f => f.DialogResult = result;
    }

    /// <summary>
    /// Picks a folder in a folder dialog, or opens a file in a file dialog.
    /// </summary>
    public static Action<Form> Choose(string path)
    {
        return f =>
        {
            CommonDialog dialog = Get<CommonDialog>(f, "owner");
            if (dialog is FolderBrowserDialog)
            {
                ((FolderBrowserDialog)dialog).SelectedPath = path;
                f.DialogResult = DialogResult.OK;
                return;
            }
            Get<ComboBox>(dialog, "fileNameComboBox").Text = path;
            Call(dialog, "OnClickOpenSaveButton", null, EventArgs.Empty);
        };
    }

    /// <summary>
    /// A temporary copy of a stand-in device file, named by SPECTROMETER_DEVICE.
    /// </summary>
    public static string Device(string model)
    {
        string dir = Temp();
        string path = Path.Combine(dir, "device.txt");
        System.IO.File.Copy(Path.Combine(Stubs, "device-" + model + ".txt"), path);
        Environment.SetEnvironmentVariable("SPECTROMETER_DEVICE", path);
        return path;
    }

    public static string Temp()
    {
        string dir = Path.Combine(Path.GetTempPath(), "gs2tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>
    /// Starts the downloader on the given model's device file, downloading into a new folder.
    /// </summary>
    public static MainForm Start(string model)
    {
        Device(model);
        GS2Downloader.Properties.Settings.Default.Reset();
        GS2Downloader.Properties.Settings.Default.DownloadDirectory = Temp();
        MainForm form = new MainForm();
        Assert.True(form.SpectrometerConnect());
        return form;
    }

    public static CheckedListBox Files(MainForm form)
    {
        return Get<CheckedListBox>(form, "listOfFiles");
    }

    public static void Check(MainForm form, params int[] indexes)
    {
        foreach (int i in indexes) Files(form).SetItemChecked(i, true);
    }

    public static string Downloaded(string name)
    {
        return Path.Combine(GS2Downloader.Properties.Settings.Default.DownloadDirectory, name);
    }
}
