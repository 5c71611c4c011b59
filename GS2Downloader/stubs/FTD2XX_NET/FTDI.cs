// Stand-in for the FTDI D2XX driver library (FTD2XX_NET), not the driver: the spectrometer is a
// device these machines lack. It plays the spectrometer at the far end of the cable. Its content
// comes from the plain-text device file named by the environment variable SPECTROMETER_DEVICE
// (see stubs/device-2K.txt for the format); a device whose file has gone is taken as unplugged.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace FTD2XX_NET
{
    public class FTDI
    {
        public enum FT_STATUS { FT_OK, FT_INVALID_HANDLE, FT_DEVICE_NOT_FOUND, FT_DEVICE_NOT_OPENED, FT_IO_ERROR }

        class Entry
        {
            public Dictionary<string, string> Fields = new Dictionary<string, string>();
            public List<Entry> Points = new List<Entry>();
            public uint Address;
            public int Index;
        }

        string path;
        bool open;
        Dictionary<string, string> device;
        List<Entry> files;
        // Indexes of deleted files; the device's memory outlives an unplugged cable.
        HashSet<int> deleted = new HashSet<int>();
        byte[] flash = new byte[1024 * 1024];
        Queue<byte> rx = new Queue<byte>();

        public bool IsOpen
        {
            get { return open; }
        }

        public FT_STATUS Close()
        {
            open = false;
            rx.Clear();
            return FT_STATUS.FT_OK;
        }

        /// <summary>
        /// Opens the device when the description names the model of the device file.
        /// </summary>
        public FT_STATUS OpenByDescription(string description)
        {
            path = Environment.GetEnvironmentVariable("SPECTROMETER_DEVICE");
            if (String.IsNullOrEmpty(path) || !File.Exists(path)) return FT_STATUS.FT_DEVICE_NOT_FOUND;
            Load();
            if (!description.EndsWith(" " + Field(device, "model"))) return FT_STATUS.FT_DEVICE_NOT_FOUND;
            open = true;
            rx.Clear();
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS SetBaudRate(UInt32 baudRate) { return FT_STATUS.FT_OK; }
        public FT_STATUS SetDataCharacteristics(byte dataBits, byte stopBits, byte parity) { return FT_STATUS.FT_OK; }
        public FT_STATUS SetFlowControl(UInt16 flowControl, byte xon, byte xoff) { return FT_STATUS.FT_OK; }
        public FT_STATUS SetTimeouts(UInt32 readTimeout, UInt32 writeTimeout) { return FT_STATUS.FT_OK; }

        public FT_STATUS GetRxBytesAvailable(ref UInt32 rxQueue)
        {
            rxQueue = (UInt32)rx.Count;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Read(byte[] dataBuffer, UInt32 numBytesToRead, ref UInt32 numBytesRead)
        {
            numBytesRead = 0;
            while (numBytesRead < numBytesToRead && rx.Count > 0)
                dataBuffer[numBytesRead++] = rx.Dequeue();
            return FT_STATUS.FT_OK;
        }

        /// <summary>
        /// Takes one command frame and queues the device's reply to it.
        /// </summary>
        public FT_STATUS Write(byte[] dataBuffer, Int32 numBytesToWrite, ref UInt32 numBytesWritten)
        {
            numBytesWritten = 0;
            if (!open) return FT_STATUS.FT_DEVICE_NOT_OPENED;
            if (!File.Exists(path)) return FT_STATUS.FT_IO_ERROR;
            numBytesWritten = (UInt32)numBytesToWrite;
            int len = dataBuffer[1] * 256 + dataBuffer[2];
            if (numBytesToWrite != len + 4 || Sum(dataBuffer, len + 3) != dataBuffer[len + 3]) return FT_STATUS.FT_OK;
            byte[] reply = Answer(dataBuffer[0], dataBuffer, len);
            if (reply == null) return FT_STATUS.FT_OK;
            // The bootloader's answer to a probe start keeps its own opcode.
            byte[] frame = new byte[reply.Length + 4];
            frame[0] = dataBuffer[0] == 0x71 ? (byte)0xF0 : (byte)(dataBuffer[0] | 0x80);
            frame[1] = (byte)(reply.Length >> 8); frame[2] = (byte)reply.Length;
            reply.CopyTo(frame, 3);
            frame[frame.Length - 1] = Sum(frame, frame.Length - 1);
            foreach (byte b in frame) rx.Enqueue(b);
            return FT_STATUS.FT_OK;
        }

        static byte Sum(byte[] bytes, int count)
        {
            byte sum = 0;
            for (int i = 0; i < count; i++) sum += bytes[i];
            return sum;
        }

        byte[] Answer(byte opcode, byte[] cmd, int len)
        {
            bool gs2k = Field(device, "model") == "2K";
            List<Entry> stored = files.FindAll(f => !deleted.Contains(f.Index));
            switch (opcode)
            {
                case 0x20:
                    return BigEndian(uint.Parse(Field(device, "serial", "0"), NumberStyles.HexNumber), 4);
                case 0x22:
                    return Encoding.ASCII.GetBytes(Field(device, "firmware"));
                case 0x23:
                case 0x65:
                    return new byte[] { 0 };
                case 0x60:
                    {
                        // Stored files counted by kind: assay, dose rate and, on the 2K, audio.
                        byte[] counts = new byte[gs2k ? 6 : 4];
                        foreach (Entry f in stored)
                            counts[Math.Min(Number(f, "type") >> 4, counts.Length / 2 - 1) * 2 + 1]++;
                        return counts;
                    }
                case 0x61:
                    {
                        byte[] indexes = new byte[stored.Count * 2];
                        for (int i = 0; i < stored.Count; i++)
                            BigEndian((uint)stored[i].Index, 2).CopyTo(indexes, i * 2);
                        return indexes;
                    }
                case 0x62:
                    {
                        Entry f = stored.Find(x => x.Index == cmd[3] * 256 + cmd[4]);
                        return f == null ? new byte[0] : Header(f, gs2k);
                    }
                case 0x66:
                    {
                        byte[] all = new byte[stored.Count * 104];
                        for (int i = 0; i < stored.Count; i++)
                            Header(stored[i], true).CopyTo(all, i * 104);
                        return all;
                    }
                case 0x63:
                    {
                        uint address = (uint)(cmd[3] << 24 | cmd[4] << 16 | cmd[5] << 8 | cmd[6]);
                        foreach (Entry f in files)
                            for (int i = 0; i < f.Points.Count; i++)
                                if (f.Points[i].Address == address)
                                    return Point(f.Points[i], i + 1 < f.Points.Count ? f.Points[i + 1].Address : 0, gs2k);
                        return new byte[0];
                    }
                case 0x64:
                    {
                        Entry f = stored.Find(x => x.Index == cmd[3] * 256 + cmd[4]);
                        if (f == null) return new byte[] { 1 };
                        deleted.Add(f.Index);
                        return new byte[] { 0 };
                    }
                case 0x72:
                    return new byte[] { (byte)Number(device, "probe") };
                case 0x71:
                    return Number(device, "probe") != 0 ? new byte[0] : null;
                case 0x45:
                    for (int i = 0; i < flash.Length; i++) flash[i] = 0xFF;
                    return new byte[] { 0 };
                case 0x57:
                    Array.Copy(cmd, 6, flash, cmd[3] << 16 | cmd[4] << 8 | cmd[5], 256);
                    return new byte[] { 0 };
                case 0x52:
                    {
                        byte[] page = new byte[256];
                        Array.Copy(flash, cmd[3] << 16 | cmd[4] << 8 | cmd[5], page, 0, 256);
                        return page;
                    }
            }
            return null;
        }

        /// <summary>
        /// A file's header record: 66 bytes as the II's GetFileHeader reads it, 104 on the 2K.
        /// </summary>
        byte[] Header(Entry f, bool gs2k)
        {
            byte[] r = new byte[gs2k ? 104 : 66];
            r[1] = (byte)Number(f, "type");
            uint first = f.Points.Count > 0 ? f.Points[0].Address : 0;
            float step = Single(f, "step");
            if (!gs2k)
            {
                Text(r, 2, 12, Field(f, "name")); Text(r, 14, 16, Field(f, "locality")); Text(r, 30, 16, Field(f, "note"));
                BitConverter.GetBytes(step).CopyTo(r, 46);
                BitConverter.GetBytes((Int16)Number(f, "time")).CopyTo(r, 50);
                BitConverter.GetBytes(first).CopyTo(r, 52);
                BitConverter.GetBytes(Hex(f, "sn")).CopyTo(r, 62);
                return r;
            }
            Text(r, 2, 22, Field(f, "name")); Text(r, 24, 22, Field(f, "locality")); Text(r, 46, 22, Field(f, "note"));
            BitConverter.GetBytes(step).CopyTo(r, 68);
            BitConverter.GetBytes((Int16)Number(f, "time")).CopyTo(r, 72);
            BitConverter.GetBytes(first).CopyTo(r, 74);
            BitConverter.GetBytes(Hex(f, "sn")).CopyTo(r, 84);
            Text(r, 88, 8, Field(f, "fw"));
            Date(r, 96, f);
            BitConverter.GetBytes((UInt16)(Number(f, "audionote") != 0 ? 0 : 0xFFFF)).CopyTo(r, 102);
            return r;
        }

        /// <summary>
        /// A point's record as GetDataPoint reads it: 4177 bytes on the II, 8782 on the 2K.
        /// </summary>
        byte[] Point(Entry p, uint next, bool gs2k)
        {
            byte[] r = new byte[gs2k ? 8782 : 4177];
            BitConverter.GetBytes(Single(p, "point")).CopyTo(r, 1);
            BitConverter.GetBytes((Int16)Number(p, "profile")).CopyTo(r, 5);
            int o = gs2k ? 137 : 61;
            foreach (string name in new string[] { "k", "u", "th", "dr" })
            {
                BitConverter.GetBytes(Single(p, name)).CopyTo(r, o);
                o += 4;
            }
            BitConverter.GetBytes(next).CopyTo(r, o);
            float[] spectrum = Floats(Field(p, "spectrum"));
            if (!gs2k)
            {
                Text(r, 7, 16, Field(p, "elat")); Text(r, 23, 16, Field(p, "elon")); Text(r, 39, 16, Field(p, "note"));
                Date(r, 55, p);
                for (int i = 0; i < spectrum.Length && i < 1024; i++)
                    BitConverter.GetBytes(spectrum[i]).CopyTo(r, 81 + i * 4);
                return r;
            }
            string[] gps = { "ilat", "ilon", "ialt", "itime", "isats", "ifix", "elat", "elon", "ealt", "etime", "esats", "efix" };
            int[] widths = { 14, 15, 8, 9, 3, 2 };
            o = 7;
            for (int i = 0; i < gps.Length; i++)
            {
                Text(r, o, widths[i % 6], Field(p, gps[i]));
                o += widths[i % 6];
            }
            Text(r, 109, 22, Field(p, "note"));
            Date(r, 131, p);
            BitConverter.GetBytes((UInt16)(Number(p, "audionote") != 0 ? 0 : 0xFFFF)).CopyTo(r, 161);
            // Probe status, from 163.
            BitConverter.GetBytes(Hex(p, "psn")).CopyTo(r, 163);
            Text(r, 167, 8, Field(p, "pfw"));
            r[175] = (byte)Number(p, "ptype");
            BitConverter.GetBytes(Single(p, "tscinti")).CopyTo(r, 176);
            BitConverter.GetBytes(Single(p, "ttmp112")).CopyTo(r, 180);
            BitConverter.GetBytes(Single(p, "kpeak")).CopyTo(r, 231);
            BitConverter.GetBytes(Single(p, "thpeak")).CopyTo(r, 235);
            BitConverter.GetBytes(Single(p, "cspeak")).CopyTo(r, 239);
            r[248] = (byte)Number(p, "stab");
            // Spectrum channels, or the words of an audio note, with their count.
            string[] audio = Field(p, "audio").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            int count = Math.Max(Math.Max(spectrum.Length, audio.Length), Number(p, "channels"));
            BitConverter.GetBytes((Int16)count).CopyTo(r, 327);
            for (int i = 0; i < spectrum.Length; i++)
                BitConverter.GetBytes(spectrum[i]).CopyTo(r, 329 + i * 4);
            for (int i = 0; i < audio.Length; i++)
                BitConverter.GetBytes(uint.Parse(audio[i].Trim(), CultureInfo.InvariantCulture)).CopyTo(r, 329 + i * 4);
            // Ten ROI slots: count rates from 8521, then the table from 8561.
            float[] cps = Floats(Field(p, "roicps"));
            string[] rois = Field(p, "rois").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < 10; i++)
            {
                BitConverter.GetBytes(i < cps.Length ? cps[i] : -1f).CopyTo(r, 8521 + i * 4);
                // A slot is given as "name from-to", e.g. "K 1370-1570".
                string[] roi = i < rois.Length ? rois[i].Trim().Split(' ', '-') : new string[] { "", "65535", "0" };
                BitConverter.GetBytes(UInt16.Parse(roi[1])).CopyTo(r, 8561 + i * 22);
                BitConverter.GetBytes(UInt16.Parse(roi[2])).CopyTo(r, 8561 + i * 22 + 2);
                Text(r, 8561 + i * 22 + 6, 16, roi[0]);
            }
            r[8781] = (byte)Number(p, "service");
            return r;
        }

        /// <summary>
        /// Reads the device file: "key=value" fields separated by ';', one line for the device,
        /// then one per stored file, each followed by one per point of that file.
        /// </summary>
        void Load()
        {
            device = new Dictionary<string, string>();
            files = new List<Entry>();
            uint address = 0;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split(';');
                Entry e = new Entry();
                for (int i = 1; i < parts.Length; i++)
                {
                    int eq = parts[i].IndexOf('=');
                    if (eq > 0) e.Fields[parts[i].Substring(0, eq).Trim()] = parts[i].Substring(eq + 1).Trim();
                }
                switch (parts[0].Trim())
                {
                    case "device": device = e.Fields; break;
                    case "file":
                        e.Index = files.Count + 1;
                        files.Add(e);
                        break;
                    case "point":
                        address += 0x4000;
                        e.Address = address;
                        files[files.Count - 1].Points.Add(e);
                        break;
                }
            }
        }

        static string Field(Dictionary<string, string> fields, string name, string empty = "")
        {
            string value;
            return fields.TryGetValue(name, out value) ? value : empty;
        }

        static string Field(Entry e, string name)
        {
            return Field(e.Fields, name);
        }

        static int Number(Dictionary<string, string> fields, string name)
        {
            string value = Field(fields, name, "0");
            return value.StartsWith("0x") ? Convert.ToInt32(value, 16) : int.Parse(value, CultureInfo.InvariantCulture);
        }

        static int Number(Entry e, string name)
        {
            return Number(e.Fields, name);
        }

        static uint Hex(Entry e, string name)
        {
            return uint.Parse(Field(e.Fields, name, "0"), NumberStyles.HexNumber);
        }

        static float Single(Entry e, string name)
        {
            return float.Parse(Field(e.Fields, name, "0"), CultureInfo.InvariantCulture);
        }

        static float[] Floats(string list)
        {
            string[] items = list.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            return Array.ConvertAll(items, s => float.Parse(s.Trim(), CultureInfo.InvariantCulture));
        }

        static byte[] BigEndian(uint value, int count)
        {
            byte[] bytes = new byte[count];
            for (int i = 0; i < count; i++) bytes[i] = (byte)(value >> (8 * (count - 1 - i)));
            return bytes;
        }

        /// <summary>
        /// A NUL-terminated text field; the degree sign goes as 0x7F, as the device stores it.
        /// </summary>
        static void Text(byte[] r, int offset, int width, string text)
        {
            for (int i = 0; i < text.Length && i < width - 1; i++)
                r[offset + i] = text[i] == '°' ? (byte)0x7F : (byte)text[i];
        }

        /// <summary>
        /// "date=yyyy-MM-dd HH:mm:ss" as hour, minute, second, day, month and year - 2000.
        /// </summary>
        static void Date(byte[] r, int offset, Entry e)
        {
            string text = Field(e, "date");
            if (text == "") return;
            DateTime d = DateTime.ParseExact(text, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            byte[] bytes = { (byte)d.Hour, (byte)d.Minute, (byte)d.Second, (byte)d.Day, (byte)d.Month, (byte)(d.Year - 2000) };
            bytes.CopyTo(r, offset);
        }
    }
}
