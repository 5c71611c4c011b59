/*
 * Runs the main window of a downloader for a spectrometer reached over an FTDI USB link. It opens
 * the device, lists the files stored on it, writes checked files as tab-separated text or binary
 * audio into the download directory, deletes files, and uploads firmware from Motorola S-record
 * files. Connection state lives in the shared device, deviceConnected and deviceGS2K fields, and
 * deviceGS2K switches command variants and output columns throughout. FileList, the list box and
 * fileIndexes share one index per file and are refilled together by ShowFilesInList. A 2000 ms
 * timer reopens the device after it drops, and the ni format keeps the decimal point '.' in every
 * written number.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using FTD2XX_NET;

namespace GS2Downloader
{
    public partial class MainForm : Form
    {
        private Crc CrcCheck = new Crc();
        /// <summary>
        /// Single FTDI handle shared by every device call. Its IsOpen state is how the timer and
        /// the connect paths decide whether an open attempt is needed.
        /// </summary>
        private FTDI device;
        /// <summary>
        /// Sends the device commands; each call made here passes it the device handle explicitly.
        /// </summary>
        private Spectrometer spectrometer = new Spectrometer();
        /// <summary>
        /// Headers of the device's files in the same order as the items of listOfFiles, so a list
        /// index picks the matching File. GetFileData later fills that File's data points in place.
        /// </summary>
        private List<File> FileList;
        /// <summary>
        /// Set true on the first successful open and cleared here only after a finished firmware
        /// upgrade. The timer combines it with device.IsOpen to disable buttons after a drop, and
        /// FormClosing uses it to decide whether to power the device off.
        /// </summary>
        private bool deviceConnected;
        /// <summary>
        /// Raised when the device opened under the 2K description. It selects the 2K reads, the
        /// firmware page count, point numbering, and the extra GPS, ROI and service columns in
        /// saved files.
        /// </summary>
        private bool deviceGS2K;
        /// <summary>
        /// Number of headers returned by the last GetFileHeaders call; 0 leaves the list empty.
        /// </summary>
        private int fileCount;
        /// <summary>
        /// Device file numbers by list index, filled by GetFileHeaders. DeleteFiles sends
        /// fileIndexes[i] for checked item i, and the array is allocated with room for 1000
        /// entries.
        /// </summary>
        private int[] fileIndexes = new int[1000];
        /// <summary>
        /// One options dialog is reused for every opening, and its controls are reloaded from
        /// settings each time it is shown.
        /// </summary>
        private frmOptions options;
        /// <summary>
        /// Serial read at connect time. It is written as the Device line of saved headers when a
        /// file carries no serial of its own.
        /// </summary>
        private String deviceSerial;
        /// <summary>
        /// Firmware image buffer of 1 MiB indexed by absolute address. FwUpgrade presets it to 0xFF
        /// before parsing and writes pages from 0x80000 upward.
        /// </summary>
        private byte[] ROM_data = new byte[1024 * 1024];
        /// <summary>
        /// Factor applied to DR when nSv/h output is chosen instead of nGy/h; for example a DR of
        /// 100 is written as 70.
        /// </summary>
        const double NSV_CONV = 0.7;
        /// <summary>
        /// Number format used for numeric fields written to files. It is a copy of the installed UI
        /// culture's format with the decimal separator forced to '.', so 1.5 never comes out as 1,5
        /// on a comma locale. The field is static and set in the constructor.
        /// </summary>
        private static System.Globalization.NumberFormatInfo ni;
        /// <summary>
        /// Firmware version from the last connect. Its first character gates time synchronisation;
        /// for example "2.1" passes the &gt;= '2' test.
        /// </summary>
        private String fwVersion;

        /** initialisations **/
        public MainForm()
        {
            // Clone gives a writable copy, since the number format of the installed culture itself
            // is read-only. ni must exist before any file is written.
            ni = (System.Globalization.NumberFormatInfo)System.Globalization.CultureInfo.InstalledUICulture.NumberFormat.Clone();
            ni.NumberDecimalSeparator = ".";
            InitializeComponent();
            // The handle is created closed; the first open happens in SpectrometerPresent once the
            // form is shown.
            device = new FTDI();
            FileList = new List<File>();
            options=new frmOptions();
            // An empty saved directory falls back to the per-user application data path, so
            // downloads always have a target folder. The fallback is put into settings but not
            // saved here.
            if(Properties.Settings.Default.DownloadDirectory=="")
                Properties.Settings.Default.DownloadDirectory=Application.UserAppDataPath;
            // Setting the text raises tbDirectory_TextChanged, which scrolls the box to the end of
            // the path.
            tbDirectory.Text = Properties.Settings.Default.DownloadDirectory;
            // Clears the designer placeholder texts of the detail labels until a file is selected.
            lblFilename.Text = "";
            lblLocality.Text = "";
            lblType.Text = "";
            lblNote.Text = "";
        }

        /** is device is connected to pc **/
        public bool SpectrometerPresent()
        {
            // With the handle already open nothing is reopened and the method returns true.
            // Otherwise the two device descriptions are tried in order, II first, then 2K.
            if (!device.IsOpen)
            {
                try
                {
                    // Close runs before the open attempts, so both start from a closed handle.
                    device.Close();
                    if (device.OpenByDescription("Gamma Surveyor II") == FTDI.FT_STATUS.FT_OK)
                    {
                        // Serial setup of 115200 baud, 8 data bits, one stop bit, no parity and no
                        // flow control. 0x11 and 0x13 are the standard XON and XOFF characters
                        // passed with the flow setting.
                        device.SetBaudRate(115200);
                        device.SetDataCharacteristics(8, 0, 0);
                        device.SetFlowControl(0, 0x11, 0x13);
                        // Read timeout of 3000 ms, so a silent device makes a read give up instead
                        // of waiting indefinitely.
                        device.SetTimeouts(3000, 0);
                        deviceConnected = true;
                        // Invalidate followed by DoEvents repaints the label at once, because the
                        // file loading that follows runs on the UI thread.
                        lblConnectionInfo.Text = "Spectrometer connected, loading files....";
                        lblConnectionInfo.Invalidate();
                        Application.DoEvents();
                        return true;
                    }
                    else
                        if (device.OpenByDescription("Gamma Surveyor 2K") == FTDI.FT_STATUS.FT_OK)
                        {
                            // For the 2K description only the timeouts are set here. deviceGS2K is
                            // raised so later reads, saves and the firmware upgrade use the 2K
                            // variants.
                            device.SetTimeouts(3000, 0);
                            deviceConnected = true;
                            deviceGS2K = true;
                            lblConnectionInfo.Text = "Spectrometer connected, loading files....";
                            lblConnectionInfo.Invalidate();
                            Application.DoEvents();
                            return true;
                        }
                        else
                            return false;
                }
                catch
                {
                    // Any exception from the driver is treated as the device not being present.
                    return false;
                }
            }
            return true;
        }

        /** function checks for connection **/
        /** if success get file and device infoj **/
        public bool SpectrometerConnect()
        {
            // Opens the device if needed, then reads the file list, serial and firmware version.
            // Any exception in these reads shows the error, clears the UI and closes the handle,
            // so the timer can try again.
            if (SpectrometerPresent())
            {
                try
                {
                    // The file list is loaded before the serial and version are read; the list box
                    // is therefore filled even while the status line still says loading.
                    ShowFilesInList();
                    deviceSerial = spectrometer.GetSN(device);
                    lblConnectionInfo.Text = "Spectrometer connected     SN: " + deviceSerial;
                    fwVersion = spectrometer.GetFwVersion(device);
                    if (fwVersion != "")
                    {
                        lblConnectionInfo.Text = lblConnectionInfo.Text + "   Fw: " + fwVersion;
                        // 2K devices always get their clock set. Other models get it only when the
                        // firmware starts with '2' or higher and the time synchronisation option
                        // is on. fwVersion is known to be non-empty here, so reading its first
                        // character cannot fail.
                        if (deviceGS2K || (((fwVersion[0] >= '2') && Properties.Settings.Default.timeSynchronization)))
                        {
                            spectrometer.SynchronizeTime(device);
                        }
                    }
                    // Buttons are enabled only after all reads have succeeded.
                    SetButtonsEnabled(true);
                    return true;
                }
                catch
                {
                    CommunicationError();
                    device.Close();
                    return false;
                }
            }
            else
            {
                // Returning false here makes MainForm_Shown exit the application.
                MessageBox.Show("Spectrometer is not connected.\r\nCheck connection cable.", "Connection error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }            
        }

        /** reads file headers from device and fill list of files **/
        /** list contained in first tab **/
        private void ShowFilesInList()
        {
            // The call fills fileCount and fileIndexes. fileIndexes[i] is the value DeleteFiles
            // passes to DeleteFile for list item i.
            File[] fileHeaders = spectrometer.GetFileHeaders(device, ref fileCount, ref fileIndexes, deviceGS2K);
            // Both lists are cleared first, so FileList[i] matches fileHeaders[i] and a device
            // with no files shows none.
            FileList.Clear();
            listOfFiles.Items.Clear();
            if (fileCount == 0)
                return;
            // Items are added in header order, so list index i, FileList[i] and fileIndexes[i] all
            // refer to one file.
            for (int i = 0; i < fileCount; i++)
            {
                FileList.Add(fileHeaders[i]);
                string title = FileList[i].GetFilename();

                // Only the high nibble of the measurement type picks the suffix. For example 0x12
                // masks to 0x10 and shows "(Dose rate)", and any high nibble above 0x20 shows
                // "(unknown)".
                switch (FileList[i].GetMeasType() & 0xF0)
                {
                    case 0x00:
                     title +=" (Spectrum & assay)";
                     break;
                    case 0x10:
                            title += " (Dose rate)";
                     break;
                    case 0x20:
                     title += " (audio)";
                     break;
                    default:
                    title += " (unknown)";
                         break;
                }
                // Items start unchecked, so a reload drops any earlier checks.
                listOfFiles.Items.Add(title, false);
                listOfFiles.Invalidate();
                // DoEvents after each item lets the list repaint while headers are added.
                Application.DoEvents();
            }
        }

        /** show details of selected file (filename, note, locality, measurement mode) **/
        /** index indicates which file data will be shown (returns listOfFiles.SelectedIndex) **/
        private void ShowFileDetails(int fileIndex)
        {
            // A negative index blanks all four labels. This covers -1 when nothing is selected or
            // after the list was cleared.
            if (fileIndex < 0)
            {
                lblFilename.Text = "";
                lblLocality.Text = "";
                lblNote.Text = "";
                lblType.Text = "";
            }
            else
            {
                lblFilename.Text = FileList[fileIndex].GetFilename();
                lblLocality.Text = FileList[fileIndex].GetLocality();
                lblNote.Text = FileList[fileIndex].GetNote();
                // High nibble 0x20 is audio and shows no mode. Any other nonzero high nibble reads
                // as dose rate, and 0 reads as spectrum and assay.
                if ((FileList[fileIndex].GetMeasType() &  0xF0) == 0x20)
                {
                    lblType.Text = "Audio";
                }
                else
                {
                    // The label text doubles the ampersand because a Label treats a single & as a
                    // mnemonic marker. The list titles use a single one.
                    if ((FileList[fileIndex].GetMeasType() &  0xF0) > 0)
                        lblType.Text = "Dose rate, ";
                    else
                        lblType.Text = "Spectrum && assay, ";
                    // The low nibble picks the mode: 0 point, 1 profile, 2 borehole, 3 continuous.
                    // Any other value leaves the text ending in ", ".
                    switch (FileList[fileIndex].GetMeasType() &  0x0F)
                    {
                        case 0x00:
                            lblType.Text += "point measurement";
                            break;
                        case 0x01:
                            lblType.Text += "profile measurement";
                            break;
                        case 0x02:
                            lblType.Text += "borehole measurement";
                            break;
                        case 0x03:
                            lblType.Text += "continous measurement";
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /** fill data into instance of file class **/
        /** file contains data and file-header information **/
        private void GetFileData(List<File> filelist, int fileIndex)
        {
            // Loads every data point of one file by following the device's chain of addresses. It
            // starts at the header's first address and continues with each next address until 0
            // comes back. A file whose first address is 0 keeps whatever data it had, and an empty
            // list loads nothing.
            if (filelist.Count > 0)
                if (filelist[fileIndex].GetDataAddress() != 0)
                {
                    // Clearing first makes a repeated download start from an empty point list
                    // instead of appending duplicates.
                    filelist[fileIndex].ClearAllData();
                    // Only the high nibble of the type is passed, so the reader is told spectrum,
                    // dose rate or audio but not the measurement mode.
                    filelist[fileIndex].AddDataPoint(spectrometer.GetDataPoint(device,
                                        filelist[fileIndex].GetDataAddress(),
                                        (byte)(filelist[fileIndex].GetMeasType() & 0xF0),
                                        filelist[fileIndex].GetMeasTime(),deviceGS2K));
                    // GetNextDataAddr is read again after each AddDataPoint, so the loop stops
                    // only when the File reports 0 after a point was added.
                    while (filelist[fileIndex].GetNextDataAddr() != 0)
                        filelist[fileIndex].AddDataPoint(spectrometer.GetDataPoint(device,
                                            filelist[fileIndex].GetNextDataAddr(),
                                            (byte)(filelist[fileIndex].GetMeasType() & 0xF0),
                                            filelist[fileIndex].GetMeasTime(),deviceGS2K));
                }
        }

        /// <summary>
        /// Splits a 32-bit value into four bytes, lowest first (little-endian); for example
        /// 0x01020304 gives 04 03 02 01.
        /// </summary>
        private byte[] IntToBytes(uint ui)
        {
            byte[] bytes = new byte[4];
            bytes[0] = (byte)ui;
            ui = ui >> 8;
            bytes[1] = (byte)ui;
            ui = ui >> 8;
            bytes[2] = (byte)ui;
            ui = ui >> 8;
            bytes[3] = (byte)ui;
            return bytes;
        }

        /// <summary>
        /// Creates or truncates &lt;filename&gt;.&lt;extension&gt; in the download directory and
        /// writes its header. The data writers called afterwards append to the same file, so this
        /// must run first for .as, .dr, .sp and .au.
        /// </summary>
        private void SaveFileHeaderToFile(File file, string extension)
        {
            string filename = file.GetFilename() + "." + extension;

            // FileMode.Create empties an existing file, which is why DownloadFiles asks before
            // overwriting.
            FileStream fs = new FileStream(Properties.Settings.Default.DownloadDirectory + "/" + filename, FileMode.Create, FileAccess.Write);
            using StreamWriter sw = new StreamWriter(fs);

            // The converter takes the ellipsoid index from settings; here it only serves to find
            // the UTM zone.
            UTM utm = new UTM();
            utm.Ellipsoid_Name_index = Properties.Settings.Default.Elipsoide;
            // Audio files get a fixed binary header of six 32-bit words instead of text. Each word
            // is written in the byte order produced by IntToBytes.
            if ((file.GetMeasType() & 0xF0) == 0x20)//audio note
            {
                sw.BaseStream.Write(IntToBytes(0x646E732E), 0, 4);
                sw.BaseStream.Write(IntToBytes(0x18000000), 0, 4);
                sw.BaseStream.Write(IntToBytes(0xFFFFFFFF), 0, 4);
                sw.BaseStream.Write(IntToBytes(0x03000000), 0, 4);
                sw.BaseStream.Write(IntToBytes(0x841E0000), 0, 4);
                sw.BaseStream.Write(IntToBytes(0x01000000), 0, 4);
            }
            else
            {
                // A serial stored in the file is written in hex; a serial of 0 falls back to the
                // one read at connect time.
                if (file.GetSN() > 0)
                    sw.Write("Device:\t" + file.GetSN().ToString("X"));
                else
                    sw.Write("Device:\t" + deviceSerial);
                
                if (file.GetFW() != "")
                    sw.Write(" v" + file.GetFW());

                sw.WriteLine();
                sw.Write("Measure:\t");
                // High nibble 0 writes Assay. Every other nibble writes Dose rate, since audio was
                // handled by the branch above.
                if ((file.GetMeasType() & 0xF0) == 0)
                    sw.Write("Assay, ");
                else
                    sw.Write("Dose rate, ");


                // The mode comes from the low nibble, with the same mapping as ShowFileDetails.
                switch (file.GetMeasType() & 0x0F)
                {
                    case 0: sw.WriteLine("Point"); break;
                    case 1: sw.WriteLine("Profile"); break;
                    case 2: sw.WriteLine("Borehole"); break;
                    case 3: sw.WriteLine("Continous"); break;
                }

                sw.WriteLine("Locality:\t" + file.GetLocality());
                if (file.GetContainsAudioNote())
                    sw.WriteLine("Note:\t" + file.GetNote() + " + audio");
                else
                    sw.WriteLine("Note:\t" + file.GetNote());

                sw.WriteLine("Measure time:\t" + file.GetMeasTime() + " sec");

                // The spectrum file .sp gets no coordinate line. Data files state whether
                // positions are in UTM or in latitude and longitude.
                if (extension != "sp")
                {
                    if (Properties.Settings.Default.useUtm)
                    {
                        // The zone comes from the first point with a usable position: external GPS
                        // is checked before internal, and a pair counts only when both converted
                        // values are nonzero. With no such point the zone is computed from 0, 0.
                        List<DataPoint> datapoints = file.GetData();
                        double latitude = 0;
                        double longitude = 0;
                        for (int i = 0; i < datapoints.Count; i++)
                        {
                            if ((latitude = utm.LatLon_To_Deg(datapoints[i].GPS_Latitude_external, deviceGS2K)) != 0)
                                if ((longitude = utm.LatLon_To_Deg(datapoints[i].GPS_Longitude_external, deviceGS2K)) != 0)
                                    break;
                            if ((latitude = utm.LatLon_To_Deg(datapoints[i].GPS_Latitude_internal, deviceGS2K)) != 0)
                                if ((longitude = utm.LatLon_To_Deg(datapoints[i].GPS_Longitude_internal, deviceGS2K)) != 0)
                                    break;
                        }
                        int zone = utm.LatLon_To_zoneNo(latitude, longitude);
                        sw.WriteLine("Coordinates format:\t" + "UTM Zone " + zone);
                    }
                    else
                        sw.WriteLine("Coordinates format:\t" + "Lat / Long");
                }
                {
                    // A blank line always ends the text header, separating it from the data
                    // appended later.
                    sw.WriteLine();
                }
            }
            sw.Close();
            fs.Close();
        }

        /// <summary>
        /// Writes the tab-separated measurement table. With datFile true it creates a fresh
        /// &lt;name&gt;.&lt;ext&gt; with one title row and the data. With false it appends to the
        /// header file from SaveFileHeaderToFile and adds a units row under the titles.
        /// </summary>
        private void SaveFileDataToFile(File file, string extension, bool datFile)
        {
            string filename = file.GetFilename() + "." + extension;

            FileStream fs;
            UTM utm = new UTM();
            utm.Ellipsoid_Name_index = Properties.Settings.Default.Elipsoide;
            if (datFile)
                fs = new FileStream(Properties.Settings.Default.DownloadDirectory + "/" + filename, FileMode.Create, FileAccess.Write);
            else
                fs = new FileStream(Properties.Settings.Default.DownloadDirectory + "/" + filename, FileMode.Append, FileAccess.Write);
            using StreamWriter sw = new StreamWriter(fs);
            List<DataPoint> data = file.GetData();
            // By default the position columns are one lat/long or northing/easting pair, and the
            // units follow the same choice.
            string hPos = Properties.Settings.Default.useUtm ? "Northing\tEasting\t" : "Latitude\tLongitude\t";
            string unit = Properties.Settings.Default.useUtm ? "[m]\t[m]\t" : "[deg]\t[deg]\t";
            string rois = "";
            string roisUnit = "";
            string serviceHeader ="";
            string serviceUnit="";

            // 2K devices get an external and an internal GPS block of five columns each: position
            // pair, altitude, satellites and fix quality. The unit string for one block is
            // therefore doubled.
            if (deviceGS2K)
            {
                hPos = (Properties.Settings.Default.useUtm ? "Ext. Northing\tExt. Easting\t" : "Ext. Latitude\tExt. Longitude\t")+"Ext. Altitude\tExt. Sattelites\tExt. Fix quality\t";
                hPos = hPos+(Properties.Settings.Default.useUtm ? "Int. Northing\tInt. Easting\t" : "Int. Latitude\tInt. Longitude\t") + "Int. Altitude\tInt. Sattelites\tInt. Fix quality\t";
                unit = (Properties.Settings.Default.useUtm ? "[m]\t[m]\t" : "[deg]\t[deg]\t") + "[m]\t[-]\t[-]\t";
                unit=unit+unit;

                // ROI and service columns apply only to spectrum files (high nibble 0). Their
                // titles come from the first data point, and every row is written under them.
                if ((file.GetMeasType() & 0xF0) == 0x00)
                {
                    // There are ten ROI slots. An energy_from of 65535 marks an unused slot,
                    // titled RoiN with unit []. A used slot with range 100 to 200 gets the title
                    // RoiN(<name>keV) and the unit 100-200keV[cps]. With no data points, the ten
                    // plain ROI titles are added to the position titles instead.
                    if (data.Count != 0)
                        for (int i = 0; i < 10; i++)
                            if (data[0].Roi_table[i].energy_from != 65535 )
                            {
                                rois += "Roi" + (i + 1).ToString() + "(" + data[0].Roi_table[i].name+"keV)\t";
                                roisUnit += data[0].Roi_table[i].energy_from.ToString() + "-" + data[0].Roi_table[i].energy_to + "keV[cps]\t";
                            }
                            else
                            {
                                rois += "Roi" + (i + 1).ToString() + "\t";
                                roisUnit += "[]\t";
                            }
                    else
                        hPos += "Roi1\tRoi2\tRoi3\tRoi4\tRoi5\tRoi6\tRoi7\tRoi8\tRoi9\tRoi10\t";
                    // Service diagnostic columns are added only when the first point has service
                    // data enabled. Each row then writes its own Status fields under them.
                    if(data.Count!=0 &&data[0].Service_enable){
                        serviceHeader = "Probe\tTemp_scinti\tTemp_tmp112\tGain_Temp_coef_A/B/C/D/type\tOffset_Temp_coef_A/B/C/D/type\tVN_val\tVnap_val\tVbatt_charge\tVbatt_discharge\tphantom_alpha\tphantom_error\tPot_zeropole\tPot_offset\tPot_threshold\tAD5446\tPot_VN\tUsed_cal\tCal_temp1_measured\tCal_temp2_measured\tCal_valid\tK_peak_ch\tTh_peak_ch\tCs_peak_ch\tK_peak_count\tTh_peak_count\tCs_peak_count\tK_peak_wear_level\tTh_peak_wear_level\tStabilization\tLinearization\tStab_quality\tStab_quality_after_gdiff\tGain_diff\tGain_temp\tGain_stab\tGain_diff_timeout\tFilter\t" ;
                        serviceUnit = "[-]\t[°C]\t[°C]\t[-]\t[-]\t[V]\t[mV]\t[mV]\t[mV]\t[-]\t[-]\t[-]\t[-]\t[-]\t[-]\t[-]\t[-]\t[K-U-Th-B]\t[K-U-Th-B]\t[F-U1-U2]\t[keV]\t[keV]\t[keV]\t[-]\t[-]\t[-]\t[-]\t[-]\t[-]\t[-]\t[-]\t[-]\t[-]\t[-]\t[-]\t[-]\t[-]\t";
                    }

                }
            }
            // The full type byte picks the title rows. Modes 0 to 3 are spectrum and assay with K,
            // eU, eTh, DR and ROI columns, and 0x10 to 0x13 are dose rate with DR only. Profile
            // and borehole modes lead with distance and line columns, and audio or unknown types
            // write no titles.
            switch (file.GetMeasType())
            {
                case 0:
                    sw.WriteLine( "Point\tDate\t"+
                        hPos+
                        "K\teU\teTh\tDR\t" + rois + "Note\t"+serviceHeader);
                    if (!datFile)
                    {
                        // The units row goes only into the non-.dat file. Its DR unit follows the
                        // usenGy option, matching the conversion applied to the values below.
                        if (Properties.Settings.Default.usenGy)
                            sw.WriteLine("[-]\t[-]\t" + unit + "[%]\t[ppm]\t[ppm]\t[nGy/h]\t" + roisUnit + "[-]\t" + serviceUnit);
                        else
                            sw.WriteLine("[-]\t[-]\t" + unit + "[%]\t[ppm]\t[ppm]\t[nSv/h]\t" + roisUnit + "[-]\t" + serviceUnit);
                    }
                    break;
                case 1:
                    sw.WriteLine("Station\tProfile\tDate\t" +
                        hPos + 
                        "K\teU\teTh\tDR\t" + rois + "Note\t" + serviceHeader);
                    if (!datFile)
                    {
                        if (Properties.Settings.Default.usenGy)
                            sw.WriteLine("[m]\t[-]\t[-]\t" + unit + "[%]\t[ppm]\t[ppm]\t[nGy/h]\t" + roisUnit + "[-]\t" + serviceUnit);
                        else
                            sw.WriteLine("[m]\t[-]\t[-]\t" + unit + "[%]\t[ppm]\t[ppm]\t[nSv/h]\t" + roisUnit + "[-]\t" + serviceUnit);
                    }
                    break;
                case 2:
                    sw.WriteLine("Depth\tBorehole\tDate\t" + 
                        hPos +
                        "K\teU\teTh\tDR\t" + rois + "Note\t" + serviceHeader);
                    if (!datFile)
                    {
                        if (Properties.Settings.Default.usenGy)
                            sw.WriteLine("[m]\t[-]\t[-]\t" + unit + "[%]\t[ppm]\t[ppm]\t[nGy/h]\t" + roisUnit + "[-]\t" + serviceUnit);
                        else
                            sw.WriteLine("[m]\t[-]\t[-]\t" + unit + "[%]\t[ppm]\t[ppm]\t[nSv/h]\t" + roisUnit + "[-]\t" + serviceUnit);
                    }
                    break;
                case 3:
                    sw.WriteLine( "Point\tDate\t" +
                        hPos +
                        "K\teU\teTh\tDR\t" + rois + "Note\t" + serviceHeader);
                    if (!datFile)
                    {
                        if (Properties.Settings.Default.usenGy)
                            sw.WriteLine("[-]\t[-]\t" + unit + "[%]\t[ppm]\t[ppm]\t[nGy/h]\t" + roisUnit + "[-]\t" + serviceUnit);
                        else
                            sw.WriteLine("[-]\t[-]\t" + unit + "[%]\t[ppm]\t[ppm]\t[nSv/h]\t" + roisUnit + "[-]\t" + serviceUnit);
                    }
                    break;
                case 0x10:
                    sw.WriteLine(
                        "Point\tDate\t" +
                        hPos + "DR\tNote" + serviceHeader);
                    if (!datFile)
                    {
                        if (Properties.Settings.Default.usenGy)
                            sw.WriteLine("[-]\t[-]\t" + unit + "[nGy/h]\t[-]" + serviceUnit);
                        else
                            sw.WriteLine("[-]\t[-]\t" + unit + "[nSv/h]\t[-]" + serviceUnit);
                    }
                    break;
                case 0x11:
                    sw.WriteLine(
                        "Station\tProfile\tDate\t" +
                        hPos
                        + "DR\tNote" + serviceHeader);
                    if (!datFile)
                    {
                        if (Properties.Settings.Default.usenGy)
                            sw.WriteLine("[m]\t[-]\t[-]\t" + unit + "[nGy/h]\t[-]" + serviceUnit);
                        else
                            sw.WriteLine("[m]\t[-]\t[-]\t" + unit + "[nSv/h]\t[-]" + serviceUnit);
                    }
                    break;
                case 0x12:
                    sw.WriteLine("Depth\tBorehole\tDate\t" +
                        hPos + "DR\tNote" + serviceHeader);
                    if (!datFile)
                    {
                        if (Properties.Settings.Default.usenGy)
                            sw.WriteLine("[m]\t[-]\t[-]\t" + unit + "[nGy/h]\t[-]" + serviceUnit);
                        else
                            sw.WriteLine("[m]\t[-]\t[-]\t" + unit + "[nSv/h]\t[-]" + serviceUnit);
                    }
                    break;
                case 0x13:
                    sw.WriteLine(
                        "Point\tDate\t" +
                        hPos + "DR\tNote" + serviceHeader);
                    if (!datFile)
                    {
                        if (Properties.Settings.Default.usenGy)
                            sw.WriteLine("[-]\t[-]\t" + unit + "[nGy/h]\t[-]" + serviceUnit);
                        else
                            sw.WriteLine("[-]\t[-]\t" + unit + "[nSv/h]\t[-]" + serviceUnit);
                    }
                    break;

                case 0x20:
                    break;
                default:
                    break;
            }

            // Audio files get no table rows. Every other type writes one row per data point, in
            // the column order of the titles above.
            if ((file.GetMeasType() & 0xF0) != 0x20)
                for (int i = 0; i < data.Count; i++)
                {
                    // Profile and borehole (low nibble 1 or 2) write Point as station or depth and
                    // Profile as the line number. Other modes write a point number, shifted by one
                    // on non-2K devices so a stored 0 prints as 1.
                    if(( file.GetMeasType() & 0x0F) == 0x01 ||( file.GetMeasType() & 0x0F) == 0x02)
                    {
                        sw.Write(data[i].Point.ToString(ni) + "\t");
                        sw.Write(data[i].Profile.ToString(ni) + "\t");
                    }
                    else
                    {
                        if (deviceGS2K == false)
                            sw.Write((data[i].Point+1).ToString(ni) + "\t");
                        else
                            sw.Write(data[i].Point.ToString(ni) + "\t");

                    }
                    // The date is written as month/day/year, an underscore, then the long time
                    // string of the current culture.
                    sw.Write(data[i].Date_Time.Month.ToString(ni) + "/" + data[i].Date_Time.Day.ToString() + "/" + data[i].Date_Time.Year.ToString() + "_" + data[i].Date_Time.ToLongTimeString());
                    if (Properties.Settings.Default.useUtm)
                    {
                        // The conversion runs before the test, but its result is written only when
                        // at least one of the two coordinate strings is non-empty. Otherwise empty
                        // cells keep the columns aligned.
                        double[] utmcoords = utm.LatLon_To_UTM(utm.LatLon_To_Deg(data[i].GPS_Latitude_external, deviceGS2K), utm.LatLon_To_Deg(data[i].GPS_Longitude_external, deviceGS2K));
                        if (data[i].GPS_Latitude_external + data[i].GPS_Longitude_external != "")
                            sw.Write("\t" + utmcoords[0].ToString("0.##", ni) + "\t" + utmcoords[1].ToString("0.##", ni) + "\t");
                        else
                            sw.Write("\t" + "\t" + "\t");
                        // On 2K devices the external block continues with altitude, satellites and
                        // fix quality, then the internal block repeats the same five columns.
                        if (deviceGS2K)
                        {
                            sw.Write(data[i].GPS_Altitude_external+"\t" +data[i].GPS_Sattelites_external+"\t" + data[i].GPS_FixQuality_external+"\t");
                            utmcoords = utm.LatLon_To_UTM(utm.LatLon_To_Deg(data[i].GPS_Latitude_internal, deviceGS2K), utm.LatLon_To_Deg(data[i].GPS_Longitude_internal, deviceGS2K));
                            if (data[i].GPS_Latitude_internal + data[i].GPS_Longitude_internal != "")
                                sw.Write(utmcoords[0].ToString("0.##", ni) + "\t" + utmcoords[1].ToString("0.##", ni) + "\t");
                            else
                                sw.Write("\t" + "\t");
                            sw.Write(data[i].GPS_Altitude_internal + "\t" + data[i].GPS_Sattelites_internal + "\t" + data[i].GPS_FixQuality_internal + "\t");
                        }
                    }
                    else
                    {
                        // Degrees are written with up to ten decimals and UTM metres with up to
                        // two, both with '.' as the separator.
                        if (data[i].GPS_Latitude_external + data[i].GPS_Longitude_external != "")
                        sw.Write("\t" + utm.LatLon_To_Deg(data[i].GPS_Latitude_external, deviceGS2K).ToString("0.##########", ni) + "\t" + utm.LatLon_To_Deg(data[i].GPS_Longitude_external, deviceGS2K).ToString("0.##########", ni) + "\t");
                        else
                            sw.Write("\t" +"\t" + "\t");
                        if (deviceGS2K)
                        {
                            sw.Write(data[i].GPS_Altitude_external + "\t" + data[i].GPS_Sattelites_external + "\t" + data[i].GPS_FixQuality_external + "\t");
                            if (data[i].GPS_Latitude_internal + data[i].GPS_Longitude_internal !="")
                                sw.Write(utm.LatLon_To_Deg(data[i].GPS_Latitude_internal, deviceGS2K).ToString("0.##########", ni) + "\t" + utm.LatLon_To_Deg(data[i].GPS_Longitude_internal, deviceGS2K).ToString("0.##########", ni) + "\t");
                            else
                                sw.Write("\t" + "\t");
                            sw.Write(data[i].GPS_Altitude_internal + "\t" + data[i].GPS_Sattelites_internal + "\t" + data[i].GPS_FixQuality_internal + "\t");
                        }
                    }
                    // Spectrum files write K, U, Th and DR, while dose rate files write DR only.
                    // With nSv/h chosen, DR is multiplied by NSV_CONV; for example 120 becomes 84.
                    if ((file.GetMeasType() & 0xF0) == 0x00)
                    {
                        if (Properties.Settings.Default.usenGy)
                            sw.Write(data[i].K.ToString("0.##", ni) + "\t" + data[i].U.ToString("0.##", ni) + "\t" + data[i].Th.ToString("0.##", ni) + "\t" + data[i].DR.ToString("0.##", ni));
                        else
                            sw.Write(data[i].K.ToString("0.##", ni) + "\t" + data[i].U.ToString("0.##", ni) + "\t" + data[i].Th.ToString("0.##", ni) + "\t" + (data[i].DR * NSV_CONV).ToString("0.##", ni));
                    }
                    else
                        if (Properties.Settings.Default.usenGy)
                            sw.Write(data[i].DR.ToString("0.##", ni), ni);
                        else
                            sw.Write((data[i].DR * NSV_CONV).ToString("0.##", ni), ni);
                    // ROI counts per second are written only for 2K spectrum points that carry
                    // them. A value of -1 marks an unused slot and leaves its cell empty.
                    if (deviceGS2K && ((file.GetMeasType() & 0xF0) == 0x00) && data[i].Roi_cps != null)
                        for (int ii = 0; ii < 10; ii++)
                            if (data[i].Roi_cps[ii] != -1)
                                sw.Write("\t" + data[i].Roi_cps[ii].ToString("0.###", ni));
                            else
                                sw.Write("\t");
                    // A point with an attached recording gets " + audio" after its note, as in the
                    // header.
                    if(data[i].containsAudioNote)
                        sw.Write("\t" + data[i].Note + " + audio" + "\t");
                    else
                        sw.Write("\t" + data[i].Note + "\t");
                    // Service fields follow the order of serviceHeader. The calibration arrays are
                    // joined with '-', and the temperature coefficients with '/'.
                    if(deviceGS2K && data[i].Service_enable)
                    {
                        sw.Write(data[i].Status.probe_type+" sn"+data[i].Status.sn.ToString("X")+" fw"+data[i].Status.fw+"\t");
                        sw.Write(data[i].Status.temperature_scinti.ToString("0.###", ni) + "\t" + data[i].Status.temperature_tmp112.ToString("0.###", ni) + "\t");
                        sw.Write(data[i].Status.temp_coef_gain_a.ToString("0.#####",ni) + "/" + data[i].Status.temp_coef_gain_b.ToString("0.#####", ni) + "/" + data[i].Status.temp_coef_gain_c.ToString("0.#####", ni) + "/" + data[i].Status.temp_coef_gain_d.ToString("0.#####", ni) + "/" + data[i].Status.temp_coef_gain_type + "\t");
                        sw.Write(data[i].Status.temp_coef_offset_a.ToString("0.#####", ni) + "/" + data[i].Status.temp_coef_offset_b.ToString("0.#####", ni) + "/" + data[i].Status.temp_coef_offset_c.ToString("0.#####", ni) + "/" + data[i].Status.temp_coef_offset_d.ToString("0.#####", ni) + "/" + data[i].Status.temp_coef_offset_type + "\t");
                        sw.Write(data[i].Status.vn_value.ToString()+"\t"+data[i].Status.vnap_value.ToString()+"\t");
                        sw.Write(data[i].Status.vbatt_value_charging.ToString()+"\t"+data[i].Status.vbatt_value_discharging.ToString()+"\t");
                        sw.Write(data[i].Status.phantom_alpha_set.ToString()+"->"+data[i].Status.phantom_alpha.ToString()+"\t"+data[i].Status.phantom_error_code + "\t");
                        sw.Write(data[i].Status.pot_zeropole_value.ToString()+"\t");
                        sw.Write(data[i].Status.pot_offset_value.ToString()+"\t");
                        sw.Write(data[i].Status.pot_threshold_value.ToString()+"\t");
                        sw.Write(data[i].Status.ad5446_value.ToString()+"\t");
                        sw.Write(data[i].Status.pot_vn_value.ToString()+"\t");
                         sw.Write(data[i].Status.used_cal.ToString()+"\t");
                        sw.Write(data[i].Status.cal_temp1_measured[0].ToString()+"-"+data[i].Status.cal_temp1_measured[1].ToString()+"-"+data[i].Status.cal_temp1_measured[2].ToString()+"-"+data[i].Status.cal_temp1_measured[3].ToString()+"\t");
                        sw.Write(data[i].Status.cal_temp2_measured[0].ToString()+"-"+data[i].Status.cal_temp2_measured[1].ToString()+"-"+data[i].Status.cal_temp2_measured[2].ToString()+"-"+data[i].Status.cal_temp2_measured[3].ToString()+"\t");
                        sw.Write(data[i].Status.cal_valid[0].ToString()+"-"+data[i].Status.cal_valid[1].ToString()+"-"+data[i].Status.cal_valid[2].ToString()+"\t");
                        // A peak channel of -1 means no value and prints a dash. Other values are
                        // rescaled by /1024*3072 and printed with one decimal under the [keV]
                        // title.
                        if (data[i].Status.k_peak_ch == -1)
                            sw.Write("-" + "\t");
                        else
                            sw.Write((data[i].Status.k_peak_ch/ 1024 * 3072).ToString("0.#",ni) + "\t");
                        if (data[i].Status.th_peak_ch == -1)
                            sw.Write("-" + "\t");
                        else
                            sw.Write((data[i].Status.th_peak_ch / 1024 * 3072).ToString("0.#", ni) + "\t");
                        if (data[i].Status.cs_peak_ch == -1)
                            sw.Write("-" + "\t");
                        else
                            sw.Write((data[i].Status.cs_peak_ch / 1024 * 3072).ToString("0.#", ni) + "\t");
                        sw.Write(data[i].Status.k_peak_count.ToString()+"\t"+data[i].Status.th_peak_count.ToString()+ "\t"+data[i].Status.cs_peak_count.ToString()+"\t");
                        sw.Write(data[i].Status.k_peak_wear_level.ToString()+"\t"+data[i].Status.th_peak_wear_level.ToString()+"\t");
                        sw.Write(data[i].Status.stabilization+"\t"+data[i].Status.linearization.ToString()+"\t"+data[i].Status.stabilization_quality+"\t"+data[i].Status.stabilization_quality_after_gdiff +"\t");
                        sw.Write(data[i].Status.gain_diff.ToString("0.###",ni)+"\t"+data[i].Status.gain_temp.ToString("0.#",ni)+"\t"+data[i].Status.gain_stab.ToString("0.###",ni)+"\t");
                        sw.Write(data[i].Status.gain_diff_timeout.ToString()+"\t"+data[i].Status.filter.ToString() + "\t");
                    }
                    
                    sw.WriteLine();
                }

            sw.Close();
            fs.Close();
        }

        /// <summary>
        /// Appends each point's full spectrum to the .sp file after its header; non-spectrum types
        /// return without opening the file. Each block holds the point or station/depth
        /// identification, date and note. Then come a Spectrum[n] line, n values one per line, and
        /// a blank line.
        /// </summary>
        private void SaveCompleteSpectrumToFile(File file, String extension)
        {
            if ((file.GetMeasType() & 0xF0) != 0x00)
                return;
            string filename = file.GetFilename() + "." + extension;
            FileStream fs = new FileStream(Properties.Settings.Default.DownloadDirectory + "/" + filename, FileMode.Append, FileAccess.Write);
            using StreamWriter sw = new StreamWriter(fs);
            List<DataPoint> data = file.GetData();
            for (int i = 0; i < data.Count; i++)
            {
                // Point numbering matches SaveFileDataToFile: plus one for non-2K point and
                // continuous modes, the stored value on 2K. Profile and borehole modes write two
                // identification lines.
                switch (file.GetMeasType())
                {
                    case 0:
                        if(deviceGS2K)
                            sw.WriteLine("Point:\t" + data[i].Point.ToString(ni));
                        else
                            sw.WriteLine("Point:\t" + (data[i].Point+1).ToString(ni));
                        break;
                    case 1:
                        sw.WriteLine("Station:\t" + data[i].Point.ToString(ni));
                        sw.WriteLine("Profile:\t" + data[i].Profile.ToString(ni));
                        break;
                    case 2:
                        sw.WriteLine("Depth:\t" + data[i].Point.ToString(ni));
                        sw.WriteLine("Borehole:\t" + data[i].Profile.ToString(ni));
                        break;
                    case 3:
                         if(deviceGS2K)
                            sw.WriteLine("Point:\t" + data[i].Point.ToString(ni));
                         else
                            sw.WriteLine("Point:\t" + (data[i].Point+1).ToString(ni));
                        break;
                }
                sw.WriteLine("Date:\t" + data[i].Date_Time.ToString(ni));
                if (data[i].containsAudioNote)
                    sw.WriteLine("Note:\t" + data[i].Note + " + audio");
                else
                    sw.WriteLine("Note:\t" + data[i].Note);
                sw.WriteLine("Spectrum[" + data[i].spectrum_channels.ToString() + "]:");
                // Only the first spectrum_channels entries are written, each with up to four
                // decimals.
                for (int j = 0; j < data[i].spectrum_channels; j++)
                    sw.WriteLine("\t" + data[i].Spectrum[j].ToString("0.####", ni));
                sw.WriteLine();
            }
            sw.Close();
            fs.Close();
        }

        /// <summary>
        /// Appends the raw samples after the binary header from SaveFileHeaderToFile. For each
        /// point it writes the first spectrum_channels entries of Audio_data, each as four
        /// little-endian bytes. A point with 0 channels adds nothing.
        /// </summary>
        private void SaveAudioToFile(File file, string extension)
        {
            string filename = file.GetFilename();
            filename = filename + "." + extension;
            FileStream fs = new FileStream(Properties.Settings.Default.DownloadDirectory + "/" + filename, FileMode.Append, FileAccess.Write);
            using StreamWriter sw = new StreamWriter(fs);
            List<DataPoint> data = file.GetData();
            for(int i=0;i<data.Count;i++)
            for (int j = 0; j < data[i].spectrum_channels; j++)
            {
                // Bytes go straight to the underlying stream, bypassing the writer's text
                // encoding. No text passes through the writer, so nothing buffered can interleave.
                sw.BaseStream.Write(IntToBytes(data[i].Audio_data[j]), 0, 4);
            }
            sw.Close();
            fs.Close();
        }

        /// <summary>
        /// Downloads every checked file in list order: its data points are read from the device,
        /// then output files are written according to the type's high nibble. Spectrum files
        /// produce .as with header, units and data, a .as.dat table, and .sp with all spectra. Dose
        /// rate files produce .dr and .dr.dat, and everything else .au. Any exception stops the
        /// whole run with one failure message, and files already written stay.
        /// </summary>
        private void DownloadFiles()
        {
                try
                {
                    // One progress step per checked file. A file skipped at the overwrite prompt
                    // takes no step, so the bar can end short of full.
                    progressBar1.Maximum = listOfFiles.CheckedIndices.Count;
                    progressBar1.Value = 0;
                    for (int j = 0; j < listOfFiles.CheckedIndices.Count; j++)
                    {
                        // The data are read before the overwrite question, so a declined file has
                        // still been transferred from the device.
                        GetFileData(FileList, listOfFiles.CheckedIndices[j]);
                        if ((FileList[listOfFiles.CheckedIndices[j]].GetMeasType() & 0xF0) == 0)//spectrum & assay
                        {
                            // Only the main file is tested for an existing copy. Answering No
                            // skips all outputs of that file.
                            if (System.IO.File.Exists(Properties.Settings.Default.DownloadDirectory + "/" + FileList[listOfFiles.CheckedIndices[j]].GetFilename() + ".as"))
                                if (MessageBox.Show("File " + FileList[listOfFiles.CheckedIndices[j]].GetFilename() + " exists. Overwrite?", "File exists", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                                    continue;
                            // Order matters here. The header creates .as and the non-dat call
                            // appends the table to it, while the dat call creates its own file.
                            // The .sp header is written before the spectra are appended.
                            SaveFileHeaderToFile(FileList[listOfFiles.CheckedIndices[j]], "as");
                            SaveFileDataToFile(FileList[listOfFiles.CheckedIndices[j]], "as", false);
                            SaveFileDataToFile(FileList[listOfFiles.CheckedIndices[j]], "as.dat", true);
                            SaveFileHeaderToFile(FileList[listOfFiles.CheckedIndices[j]], "sp");
                            SaveCompleteSpectrumToFile(FileList[listOfFiles.CheckedIndices[j]], "sp");
                        }
                        else
                            if ((FileList[listOfFiles.CheckedIndices[j]].GetMeasType() & 0xF0) == 0x10)//dose rate
                            {
                                if (System.IO.File.Exists(Properties.Settings.Default.DownloadDirectory + "/" + FileList[listOfFiles.CheckedIndices[j]].GetFilename() + ".dr"))
                                    if (MessageBox.Show("File " + FileList[listOfFiles.CheckedIndices[j]].GetFilename() + " exists. Overwrite?", "File exists", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                                        continue;
                                SaveFileHeaderToFile(FileList[listOfFiles.CheckedIndices[j]], "dr");
                                SaveFileDataToFile(FileList[listOfFiles.CheckedIndices[j]], "dr", false);
                                SaveFileDataToFile(FileList[listOfFiles.CheckedIndices[j]], "dr.dat", true);
                            }

                            else//audio
                            {
                                // This branch takes every high nibble other than 0 and 0x10,
                                // unknown types included, and saves them as audio.
                                if (System.IO.File.Exists(Properties.Settings.Default.DownloadDirectory + "/" + FileList[listOfFiles.CheckedIndices[j]].GetFilename() + ".au"))
                                    if (MessageBox.Show("File " + FileList[listOfFiles.CheckedIndices[j]].GetFilename() + " exists. Overwrite?", "File exists", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                                        continue;
                                SaveFileHeaderToFile(FileList[listOfFiles.CheckedIndices[j]], "au");
                                SaveAudioToFile(FileList[listOfFiles.CheckedIndices[j]], "au");
                            }

                        progressBar1.PerformStep();
                    }
                    MessageBox.Show("Downloading finished.");
                }
                catch
                {
                    MessageBox.Show("Downloading failed.");
                }
            
        }

        /// <summary>
        /// Deletes the checked files in list order using fileIndexes, and stops at the first
        /// failure. Files deleted before that point stay deleted. The caller reloads the list from the
        /// device afterwards.
        /// </summary>
        private void DeleteFiles()
        {
            progressBar1.Maximum = listOfFiles.CheckedIndices.Count;
            progressBar1.Value = 0;
            for (int j = 0; j < listOfFiles.CheckedIndices.Count; j++)
            {
                // fileIndexes maps the list position to the device's file number from the last
                // list load; for example, checked item 2 sends fileIndexes[2].
                if (!spectrometer.DeleteFile(device, fileIndexes[listOfFiles.CheckedIndices[j]]))
                {
                    MessageBox.Show("Error deleting files", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                progressBar1.PerformStep();
                // DoEvents lets the progress bar repaint between deletions.
                Application.DoEvents();
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            GetFileData(FileList, 8);
        }

        /// <summary>
        /// Runs every 2000 ms once MainForm_Shown starts the timer. While the handle is closed it
        /// tries to reopen the Gamma Surveyor II description with the same serial setup as
        /// SpectrometerPresent, then reloads the list and device info. The 2K description is not
        /// tried here. Open errors are ignored, so the next tick simply retries.
        /// </summary>
        private void connectionTimer_Tick(object sender, EventArgs e)
        {
            if (device.IsOpen == false)
                try
                {
                    if (device.OpenByDescription("Gamma Surveyor II") == FTDI.FT_STATUS.FT_OK)
                    {
                        device.SetBaudRate(115200);
                        device.SetDataCharacteristics(8, 0, 0);
                        device.SetFlowControl(0, 0x11, 0x13);
                        device.SetTimeouts(3000, 0);
                        deviceConnected = true;
                        lblConnectionInfo.Text = "Spectrometer connected, loading files....";
                        lblConnectionInfo.Invalidate();
                        try
                        {
                            // Reloading the list clears earlier checks. ShowFileDetails then sees
                            // -1 unless an item is selected.
                            ShowFilesInList();
                            ShowFileDetails(listOfFiles.SelectedIndex);
                            lblConnectionInfo.Text = "Spectrometer connected     SN: " + spectrometer.GetSN(device);
                            fwVersion = spectrometer.GetFwVersion(device);
                            if (fwVersion != "")
                            {
                                lblConnectionInfo.Text = lblConnectionInfo.Text + "   Fw: " + fwVersion;
                                if ((fwVersion[0] >= '2')  && Properties.Settings.Default.timeSynchronization)
                                { 
                                    spectrometer.SynchronizeTime(device);
                                }
                            }
                            SetButtonsEnabled(true);                           
                        }
                        catch
                        { 
                            // Closing the handle after a failed load makes the next tick attempt a
                            // fresh open.
                            CommunicationError();
                            device.Close(); 
                        }
                    }
                }
                catch
                { }
            // After a drop the handle reads as closed, so the buttons are disabled.
            // deviceConnected tells this apart from never having connected.
            if ((deviceConnected == true) && (device.IsOpen == false))
                SetButtonsEnabled(false);
        }

        private void listOfFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selecting an item, not checking it, updates the detail labels.
            ShowFileDetails(listOfFiles.SelectedIndex);
        }

        private void btnSelectAll_Click(object sender, EventArgs e)
        {
            for (int j = 0; j < listOfFiles.Items.Count; j++)
                listOfFiles.SetItemChecked(j, true);
        }

        private void btnDirectoryChange_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Opens the folder picker at the current download directory. On OK the new path goes into
        /// the text box and is saved at once, so later downloads and restarts use it. Cancel
        /// changes nothing.
        /// </summary>
        private void btnDirectoryChange_Click_1(object sender, EventArgs e)
        {
            folderBrowserDialog1.SelectedPath = Properties.Settings.Default.DownloadDirectory;
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                tbDirectory.Text = folderBrowserDialog1.SelectedPath;
                Properties.Settings.Default.DownloadDirectory = tbDirectory.Text;
                Properties.Settings.Default.Save();
            }
        }
        
        private void btnDownloadSelected_Click(object sender, EventArgs e)
        {
            // Controls are locked for the whole run because DownloadFiles works on the UI thread,
            // and its message boxes run a message loop that could deliver further clicks.
            SetButtonsDownloading(true);
            DownloadFiles();
            SetButtonsDownloading(false);
        }

        private void SetButtonsEnabled(bool connected)
        {
            // Only the connection-dependent buttons are switched; the directory button and the
            // list keep their state.
            btnDownloadSelected.Enabled = connected;
            btnSelectAll.Enabled = connected;
            btnDeleteSelected.Enabled = connected;
            btnSelectNone.Enabled = connected;
            btnRunSV.Enabled = connected;
        }

        private void SetButtonsDownloading(bool downloading)
        {
            // Locks a wider set of controls than SetButtonsEnabled, including the list and
            // directory controls. Passing false re-enables all of them without looking at the
            // connection state.
            btnDownloadSelected.Enabled = !downloading;
            btnSelectAll.Enabled = !downloading;
            btnDeleteSelected.Enabled = !downloading;
            btnSelectNone.Enabled = !downloading;
            btnDirectoryChange.Enabled = !downloading;
            listOfFiles.Enabled = !downloading;
            tbDirectory.Enabled = !downloading;
            btnRunSV.Enabled = !downloading;
        }

        private void btnDeleteSelected_Click(object sender, EventArgs e)
        {
            // Cancel is the default button, so pressing Enter does not delete.
            if (MessageBox.Show("Do you realy want to delete selected files ? Audio files will not be deleted.", "Delete file",
               MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.OK)
            {
                try
                {
                    DeleteFiles();

                    // The list is reloaded from the device so list indices and fileIndexes match
                    // what remains.
                    FileList.Clear();
                    listOfFiles.Items.Clear();
                    ShowFilesInList();
                    ShowFileDetails(listOfFiles.SelectedIndex);
                }
                catch
                {
                    // An exception during deletion or reload is treated as a lost connection: the
                    // UI is cleared and the handle closed for the timer to reopen.
                    CommunicationError();
                    device.Close();
                }
            }
        }

        private void btnSelectNone_Click(object sender, EventArgs e)
        {
            for (int j = 0; j < listOfFiles.Items.Count; j++)
                listOfFiles.SetItemChecked(j, false);
        }

        private void CommunicationError()
        {
            // Resets the UI to the disconnected state. After the items are cleared SelectedIndex
            // is -1, so the detail labels blank. Callers close the handle themselves.
            MessageBox.Show("Device is not connected.", "Communication error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            FileList.Clear();
            listOfFiles.Items.Clear();
            ShowFileDetails(listOfFiles.SelectedIndex);
            lblConnectionInfo.Text = "Spectrometer not connected";
            SetButtonsEnabled(false);
        }

        private void button1_Click_1(object sender, EventArgs e)
        {

            // Handler of button1, which the designer creates hidden; it powers the device off.
            spectrometer.PowerOff(device);
        }

        /// <summary>
        /// Upgrade firmware of spectrometer
        /// </summary>
        public void FwUpgrade()
        {
            byte[] data;
            
            // Non-2K devices first ask whether an external probe is attached, and an exception
            // from that query leaves the answer false. With a probe, its bootloader must start or
            // the upgrade ends. Without one, a bootloader start is still tried, and its result
            // picks between the combined probe prompt and the plain firmware prompt. 2K devices
            // get only the plain prompt.
            bool externalProbeConnected = false;
            lblUpgradeStatus.Text = "Connecting...";
            Application.DoEvents();
            if (deviceGS2K ==false)
            {
                try
                {
                    if (spectrometer.IsExtProbeConnected(device)) externalProbeConnected = true;
                }
                catch (Exception)
                {
                }

                if (externalProbeConnected)
                {
                    if (MessageBox.Show("Are you sure you want to upload a new combined probe firmware?", "Upgrade firmware", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                        return;
                    lblUpgradeStatus.Text = "Connecting to probe...";
                    Application.DoEvents();
                    if (spectrometer.ExternalProbeBootloaderStart(device) == false)
                    {
                        MessageBox.Show("Probe does not support firmware upgrade\nor firmware upgrade failed", "Firmware upgrade failed", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }
                }
                else
                {
                    if (spectrometer.ExternalProbeBootloaderStart(device))
                    {
                        if (MessageBox.Show("Are you sure you want to upload a new combined probe firmware?", "Upgrade firmware", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                            return;
                        lblUpgradeStatus.Text = "Connecting to probe...";
                        Application.DoEvents();
                    }
                    else
                    {
                        if (MessageBox.Show("Are you sure you want to upload a new firmware?", "Upgrade firmware", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                            return;
                    }
                }
            }
            else
            {
                if (MessageBox.Show("Are you sure you want to upload a new firmware?", "Upgrade firmware", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                    return;
            }


            Stream myStream = null;
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            // Only .mot files are offered in the picker.
            openFileDialog1.Filter = "motorola S-records (*.mot)|*.mot";
            openFileDialog1.FilterIndex = 0;


            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                {
                    try
                    {
                        if ((myStream = openFileDialog1.OpenFile()) != null)
                        {
                            using (StreamReader sr = new StreamReader(myStream))
                            {
                                SetButtonsEnabled(false);
                                // Every byte of the image is preset to 0xFF, so addresses absent
                                // from the file keep that value when pages are checked with
                                // ContainsData.
                                for (int i = 0; i <= 1048575; i++)
                                    ROM_data[i] = 0xFF;
                                int numData = 0;
                                string line;
                                // Each line is one record. S0 and S8 records, and any type other
                                // than S1, S2 and S3, are skipped without a checksum test.
                                while (!sr.EndOfStream)
                                {
                                    line = sr.ReadLine();
                                    byte crc = 0;
                                    try
                                    {
                                        if (line[0] == 'S' && line[1] == '0')
                                            continue;
                                        else if (line[0] == 'S' && line[1] == '8')
                                            continue;
                                        else if (line[0] == 'S' && line[1] == '2')
                                        {
                                            // In an S2 record the count byte in characters 2-3
                                            // covers 3 address bytes, the data and 1 checksum
                                            // byte, so the data length is count - 4. For example,
                                            // a count of 0x14 = 20 gives 16 data bytes.
                                            int len = Convert.ToByte(line[2].ToString() +
                                                        line[3].ToString(), 16) - 3 - 1;
                                            // The 24-bit address comes from characters 4-9: the
                                            // first four hex digits times 256 plus the last two.
                                            // For example, "080000" gives 0x0800*256 + 0 =
                                            // 0x80000.
                                            int address = Convert.ToUInt16(line[4].ToString() +
                                                            line[5].ToString() + line[6].ToString() +
                                                            line[7].ToString(), 16) * 256 +
                                                            Convert.ToByte(line[8].ToString() +
                                                            line[9].ToString(), 16);
                                            // Byte i of the record starts at character 2*i, so
                                            // data bytes 5 to 4+len land at address, address+1,
                                            // and onward.
                                            for (int i = 5; i < 5 + len; i++)
                                            {
                                                ROM_data[address + i - 5] = Convert.ToByte(line[i * 2].ToString() +
                                                                    line[i * 2 + 1].ToString(), 16);
                                                numData++;
                                            }
                                            // The checksum is the sum of bytes 1 to 4+len (count,
                                            // address and data) kept as a byte, then ones'
                                            // complemented. For example, a sum of 0x1F3 wraps to
                                            // 0xF3 and complements to 0x0C.
                                            for (int i = 1; i < 5 + len; i++)
                                                crc += Convert.ToByte(line[i * 2].ToString() +
                                                           line[i * 2 + 1].ToString(), 16);

                                            crc = (byte)~crc;
                                        }
                                        else if (line[0] == 'S' && line[1] == '1')
                                        {
                                            // S1 has a 16-bit address in characters 4 to 7, and
                                            // its data starts at byte 4, so count - 3 bytes are
                                            // data.
                                            int len = Convert.ToByte(line[2].ToString() +
                                                        line[3].ToString(), 16) - 2 - 1;
                                            // The address is the plain 16-bit value in characters
                                            // 4-7; for example, "1000" places the data from index
                                            // 0x1000.
                                            int address = Convert.ToUInt16(line[4].ToString() +
                                                            line[5].ToString() + line[6].ToString() +
                                                            line[7].ToString(), 16);
                                            for (int i = 4; i < 4 + len; i++)
                                            {
                                                ROM_data[address + i - 4] = Convert.ToByte(line[i * 2].ToString() +
                                                                    line[i * 2 + 1].ToString(), 16);
                                                numData++;
                                            }
                                            for (int i = 1; i < 4 + len; i++)
                                                crc += Convert.ToByte(line[i * 2].ToString() +
                                                           line[i * 2 + 1].ToString(), 16);

                                            crc = (byte)~crc;
                                        }
                                        else if (line[0] == 'S' && line[1] == '3')
                                        {
                                            // S3 has a 4-byte address, so count - 5 bytes are
                                            // data.
                                            int len = Convert.ToByte(line[2].ToString() +
                                                        line[3].ToString(), 16) - 4 - 1;
                                            // The address is taken from characters 6 to 11, the
                                            // lower three of the four address bytes, combined as
                                            // in S2. Characters 4-5 are not read.
                                            int address = Convert.ToUInt16(line[6].ToString() +
                                                            line[7].ToString() + line[8].ToString() +
                                                            line[9].ToString(), 16) * 256 +
                                                            Convert.ToByte(line[10].ToString() +
                                                            line[11].ToString(), 16);
                                            for (int i = 6; i < 6 + len; i++)
                                            {
                                                ROM_data[address + i - 6] = Convert.ToByte(line[i * 2].ToString() +
                                                                    line[i * 2 + 1].ToString(), 16);
                                                numData++;
                                            }
                                            for (int i = 1; i < 6 + len; i++)
                                                crc += Convert.ToByte(line[i * 2].ToString() +
                                                           line[i * 2 + 1].ToString(), 16);

                                            crc = (byte)~crc;
                                        }
                                        else
                                            continue;

                                        // The computed checksum must equal the record's last two
                                        // hex characters. A mismatch, or any parse or index error
                                        // caught below, ends the upgrade before the device is
                                        // erased, with the buttons re-enabled.
                                        if (crc != Convert.ToByte(line[line.Length - 2].ToString() +
                                                        line[line.Length - 1].ToString(), 16))
                                        {
                                            MessageBox.Show("Firmware file is not valid!", "Firmware upgrade error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                            SetButtonsEnabled(true);
                                            return;
                                        }
                                    }
                                    catch
                                    {

                                        MessageBox.Show("Firmware file is not valid!", "Firmware upgrade error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                        SetButtonsEnabled(true);
                                        return;

                                    }
                                }
                               // Erasing starts only after the whole file parsed cleanly. On a
                               // nonzero status the method returns with the buttons still disabled
                               // until the caller's SetButtonsDownloading(false).
                               if (spectrometer.EraseMemory(device) != 0)
                                {
                                    
                                    MessageBox.Show("Device is not connected or is not in bootloader mode!\r\nTo enter bootloader mode turn device off.Then press and hold button \"Down\" on the device\r\nand turn device on. Then reconnect to the device");
                                    MessageBox.Show("Firmware upgrade was not completed", "Firmware upgrade failed", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                    
                                    return;
                                }

                                // Pause of 200 ms after erasing, before the first write.
                                System.Threading.Thread.Sleep(200);

                                int pages;
                                // Firmware space is 512 pages of 256 bytes (0x80000 to 0x9FFFF) on
                                // non-2K devices and 1024 pages (0x80000 to 0xBFFFF) on 2K
                                // devices. This first pass only counts pages with data, to size
                                // the progress bar.
                                if (deviceGS2K == false) pages = 512; else pages = 1024;
                                int blocks = 0;
                                int position = 0x80000;
                                for (int n = 0; n < pages; n++)
                                {
                                    if (spectrometer.ContainsData(ROM_data, position))
                                        blocks++;
                                    position += 256;
                                }

                                position = 0x80000;
                                progressBar1.Maximum = blocks;
                                progressBar1.Value = 0;
                                lblUpgradeStatus.Text = "Writing a new firmware...";
                                // The second pass writes each page that ContainsData accepts.
                                // Other pages are skipped with status 0, and any nonzero write
                                // status ends the upgrade.
                                for (int n = 0; n < pages; n++)
                                {
                                    int status=0;
                                    if (spectrometer.ContainsData(ROM_data, position))
                                    {
                                        
                                        status=spectrometer.WriteData(device, ROM_data, position);
                                        progressBar1.PerformStep();
                                    }
                                    if (status != 0)
                                    {
                                        

                                        MessageBox.Show("Firmware upgrade was not completed", "Firmware upgrade failed", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                        lblUpgradeStatus.Text = "";
                                       
                                        return;
                                    }
                                    position += 256;
                                    Application.DoEvents();
                                }

                                lblUpgradeStatus.Text = "Verifing new firmware...";

                                progressBar1.Maximum = blocks;
                                progressBar1.Value = 0;
                                position = 0x80000;
                                // The read buffer holds 256 data bytes plus 4 more. The page's
                                // bytes start at offset 3 of the reply, hence data[i + 3] in the
                                // comparison.
                                data = new byte[256 + 4];
                                for (int n = 0; n < pages; n++)
                                {
                                    if (spectrometer.ContainsData(ROM_data, position))
                                    {
                                        if (spectrometer.ReadData(device, ref data, position) != 0)
                                        {
                                            MessageBox.Show("Firmware upgrade was not completed", "Firmware upgrade failed", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                            lblUpgradeStatus.Text = "";
                                            return;
                                        }

                                        for (int i = 0; i < 256; i++)
                                            if (data[i + 3] != ROM_data[position + i])
                                            {
                                                // The reported address is absolute and decimal; for
                                                // example, a mismatch at byte 5 of page 0x80000
                                                // reports 524293.
                                                MessageBox.Show("Verification failed at address " + (position + i), "Verification failed", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                                lblUpgradeStatus.Text = "";
                                                return;
                                            }

                                        progressBar1.PerformStep();
                                    }
                                    position += 256;
                                    Application.DoEvents();
                                }

                                MessageBox.Show("Firmware upgrade completed successfully", "Firmware upgrade complete", MessageBoxButtons.OK,MessageBoxIcon.Information);

                                SetButtonsEnabled(true);
                                lblUpgradeStatus.Text = "";
                                // After success the device is powered off and the handle closed.
                                // deviceConnected is cleared so FormClosing does not power it off
                                // again, then the form closes.
                                spectrometer.PowerOff(device);
                                device.Close();
                                deviceConnected = false;
                                Close();
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // Exceptions reaching here, including from the erase, write or read calls,
                        // are all reported as a file-read error.
                        MessageBox.Show("Error: Could not read file from disk.\nOriginal error: " + exception.Message);
                    }
                }
            }
        }

        /* Spectrum transformation BR -> voltage calibration */

        public bool SpectrumTransformation(float[] spectrum)
        {
            // Recalibrates a spectrum in place so that the strongest peak found between channels
            // 435 and 534 moves to channel 485. It returns false and leaves the input unchanged
            // when no positive peak is found, when a side region is too strong, or when the
            // resampling stage throws. The input must hold at least 1024 values for the final
            // copy.
            float[] spectrum_B = new float[1024];
            float nm05, nm1, nm2, dPhMIN, dPh1MIN, dPh1MAX, dPh2MIN, dPh2MAX;
            int Ph1INX = 0;
            int nFltLen = 0;
            int n, Ph1I, i;
            int PhINX = 0;
            float nMAX = 0.0F;
            int nMAXINX = 0;
            float[] nFlt = new float[70];
            float nSum;
            float[] nCor = new float[128];
            nFltLen = nFlt.Length;
            // Builds a 70-tap symmetric weighting that rises from 0.02 at both ends to about 0.117
            // (0.002857*34 + 0.02) in the middle.
            for (n = 0; n < 35; n++)
            {
                nFlt[n] = 0.002857f * n + 0.02f; //0.02...0.12
                nFlt[70 - n - 1] = nFlt[n];
            }

            // For each i from 435 to 534, the weights are applied to channels i-35 to i+34, and
            // the i with the largest sum is kept. nCor stores the sums at i - 435, indices 0 to
            // 99. Channels up to 568 are read.
            for (i = 435; i < 535; i++)
            {
                nSum = 0;
                for (n = 0; n < nFltLen; n++)
                {
                    nSum += spectrum[i - nFltLen / 2 + n] * nFlt[n];
                }
                if (nSum > nMAX)
                {
                    nMAX = nSum;
                    nMAXINX = i;
                }
                nCor[i - 485 + 50] = nSum;
            }


            Ph1INX = nMAXINX;
            // nMAXINX stays 0 when no sum exceeds 0, while any found peak is at least 435. This
            // test therefore rejects spectra without a positive peak.
            if (Ph1INX < 5) return false;
            // Average of the 11 channels centred on the peak.
            dPh1MAX = 0;
            for (i = Ph1INX - 5; i < Ph1INX + 6; i++)
            {
                dPh1MAX += spectrum[i];
            }
            dPh1MAX = dPh1MAX / 11;

            //----------------------
            // checking low and high energy sides for large count peaks (indications of poor quality measurement)

            dPh2MAX = (spectrum[Ph1INX - 41] + spectrum[Ph1INX - 40] + spectrum[Ph1INX - 39] + spectrum[Ph1INX - 38] + spectrum[Ph1INX - 37] + spectrum[Ph1INX - 36] + spectrum[Ph1INX - 35]) / 7;

            dPh2MIN = (spectrum[Ph1INX + 41] + spectrum[Ph1INX + 40] + spectrum[Ph1INX + 39] + spectrum[Ph1INX + 38] + spectrum[Ph1INX + 37] + spectrum[Ph1INX + 36] + spectrum[Ph1INX + 35]) / 7;

            // A 7-channel side average, 35 to 41 channels below or above the peak, that exceeds 40
            // % of the peak average rejects the spectrum. For example, a peak average of 100
            // allows side averages up to 40.
            if (dPh2MAX > dPh1MAX / 2.5)
                return false;

            if (dPh2MIN > dPh1MAX / 2.5)
                return false;
            //------------------

            try
            {
                // Estimates a sub-channel peak offset from the four channels on each side.
                // Differences weighted 4, 3, 2, 1 form the numerator; sums weighted 28, 7, -8,
                // -17, plus -20 for the centre, form the denominator.
                nm05 = spectrum[Ph1INX + 4];
                nm1 = spectrum[Ph1INX - 4];

                dPh2MAX = 4 * (nm05 - nm1);
                dPh1MAX = 28 * (nm05 + nm1);

                nm05 = spectrum[Ph1INX + 3];
                nm1 = spectrum[Ph1INX - 3];

                dPh2MAX += 3 * (nm05 - nm1);
                dPh1MAX += 7 * (nm05 + nm1);


                nm05 = spectrum[Ph1INX + 2];
                nm1 = spectrum[Ph1INX - 2];

                dPh2MAX += 2 * (nm05 - nm1);
                dPh1MAX -= 8 * (nm05 + nm1);


                nm05 = spectrum[Ph1INX + 1];
                nm1 = spectrum[Ph1INX - 1];

                dPh2MAX += (nm05 - nm1);
                dPh1MAX -= 17 * (nm05 + nm1);

                dPh1MAX -= 20 * spectrum[Ph1INX];

                // A zero denominator ends the method here instead of dividing.
                if (dPh1MAX == 0) return false;

                // nm2 is the gain that maps the refined peak Ph1INX - offset to channel 485. For
                // example, a peak at 500 with offset 0 gives nm2 = 0.97, so output channel n reads
                // input position n/0.97.
                nm05 = (float)(7.7 * dPh2MAX / dPh1MAX);

                nm2 = 485 / (Ph1INX - nm05);

                spectrum_B[0] = 0;
                // Output channel n samples the input at nm1 = n/nm2, with Ph1I = round(nm1 + 0.5)
                // and the fraction nm1 - Ph1I between -1 and 0. For example, nm1 = 10.3 gives Ph1I
                // 11 and fraction -0.7.
                for (n = 1; n < 1024; n++)
                {
                    nm1 = n / nm2;
                    Ph1I = (int)Math.Round(nm1 + 0.5, 0);
                    // Once the needed channel reaches 1023, the rest of the output is zeroed,
                    // because Ph1I + 1 would pass the last channel.
                    if (Ph1I >= 1023)
                    {
                        for (PhINX = n; PhINX < 1024; PhINX++)
                            spectrum_B[PhINX] = 0;
                        break;
                    }
                    dPh1MIN = nm1 - Ph1I;

                    dPhMIN = 2 * (spectrum[Ph1I]);
                    dPh2MAX = (spectrum[Ph1I + 1] - spectrum[Ph1I - 1]);
                    dPh2MIN = (spectrum[Ph1I - 1] - 2 * spectrum[Ph1I] + spectrum[Ph1I + 1]);

                    // Quadratic interpolation through Ph1I-1, Ph1I and Ph1I+1 at the fraction,
                    // divided by nm2 so counts scale with the channel width. Negative results are
                    // clipped to 0.
                    spectrum_B[n] = (dPhMIN + (dPh2MAX + dPh2MIN * dPh1MIN) * dPh1MIN) / (2 * nm2);
                    if (spectrum_B[n] < 0) spectrum_B[n] = 0;
                }
            }

            catch
            {
                return false;
            }

            // The input is overwritten only on success.
            spectrum_B.CopyTo(spectrum, 0);

            return true;
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            // Reloads the list and device info when the handle is already open. Unlike
            // SpectrometerConnect it does not open a closed handle, and it syncs time only by the
            // firmware and option test.
            if (device.IsOpen)
                try
                {
                    ShowFilesInList();
                    lblConnectionInfo.Text = "Spectrometer connected     SN: " + spectrometer.GetSN(device);
                    fwVersion = spectrometer.GetFwVersion(device);
                    if (fwVersion != "")
                    {
                        lblConnectionInfo.Text = lblConnectionInfo.Text + "   Fw: " + fwVersion;
                        if ((fwVersion[0] >= '2') && Properties.Settings.Default.timeSynchronization)
                        {
                            spectrometer.SynchronizeTime(device);
                        }
                    }
                    SetButtonsEnabled(true);
                }
                catch
                {
                    CommunicationError();
                    device.Close();
                }
            else
                MessageBox.Show("Spectrometer is not connected.\r\nCheck connection cable.", "Connection error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        private void MainForm_Shown(object sender, EventArgs e)
        {
            // The first connection happens once the form is visible. If it fails the application
            // exits; otherwise the reconnect timer starts.
            if (SpectrometerConnect() == false)
                Application.Exit();
            else
                connectionTimer.Start();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Powers the device off on exit if it was ever connected. Errors are ignored so that
            // closing proceeds.
            if (deviceConnected)
                try
                {
                    spectrometer.PowerOff(device);
                }
                catch
                {
                }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void upgradeDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Locks controls around the upgrade and clears the status label afterwards, including
            // after early returns inside FwUpgrade.
            SetButtonsDownloading(true);
            FwUpgrade();
            SetButtonsDownloading(false);
            lblUpgradeStatus.Text = "";
        }

        private void changeDirectoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The menu entry shares the button's handler.
            btnDirectoryChange_Click_1(sender, e);
        }

        private void programOptionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The reused dialog is loaded from settings each time, so a cancelled edit does not
            // persist. OK saves all four settings at once, and later downloads read them.
            options.rbUtm.Checked = Properties.Settings.Default.useUtm;
            options.cbElipsoide.SelectedIndex = Properties.Settings.Default.Elipsoide;
            options.rbnGy.Checked = Properties.Settings.Default.usenGy;
            options.rbnSv.Checked = !options.rbnGy.Checked;
            options.cbTimeSynchro.Checked = Properties.Settings.Default.timeSynchronization;
            if (options.ShowDialog() == DialogResult.OK)
            {
                Properties.Settings.Default.useUtm = options.rbUtm.Checked;
                Properties.Settings.Default.Elipsoide = options.cbElipsoide.SelectedIndex;
                Properties.Settings.Default.timeSynchronization = options.cbTimeSynchro.Checked;
                Properties.Settings.Default.usenGy = options.rbnGy.Checked;
                Properties.Settings.Default.Save(); 
            }
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            aboutBox ab = new aboutBox();
            ab.ShowDialog();
        }

        private void ganmmaSurveyorIIToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void btnRunSV_Click(object sender, EventArgs e)
        {
            try
            {
                // Starts SpectrumViewer.exe from the program's own folder with the download
                // directory as one quoted argument, so paths with spaces stay whole. Any start
                // failure is reported as the program being missing.
                System.Diagnostics.Process.Start(Application.StartupPath+"/SpectrumViewer.exe","\""+tbDirectory.Text+"\"");
            }
            catch
            {
                MessageBox.Show("Spectrum Viewer was not found in program directory.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
    void tbDirectory_TextChanged(object sender, EventArgs e){
       // Keeps the end of a long path visible in the narrow read-only box by moving the caret to
       // the end and scrolling to it.
       tbDirectory.SelectionStart = tbDirectory.Text.Length;
        tbDirectory.ScrollToCaret();
    }

    }
}
