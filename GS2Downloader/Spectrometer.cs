/*
 * Drives a spectrometer over an FTDI serial link through framed request and reply commands. Each
 * device command builds a request in a byte array: a command byte, a two-byte big-endian payload
 * length, the payload, then a checksum byte from the shared Crc. It writes the request, usually
 * waits, reads the reply and checks the reply's first byte before decoding fields at fixed
 * offsets. Most file and measurement reads have two layouts, picked by a GS2K flag the caller
 * passes. GetFileHeaders chains the file count, the index list and the per-file or bulk header
 * reads. The ROM methods move 256-byte blocks addressed by three-byte big-endian addresses, and
 * each method reports failure in its own way: "", false, null, int.MaxValue or a nonzero code.
 */
using System;
using System.Text;
using System.Threading;
using System.IO;
using FTD2XX_NET;

namespace GS2Downloader
{
    /// <summary>
    /// Stateless apart from the checksum helper, so one instance can serve any FTDI handle passed
    /// to its methods. The methods do not lock, so two calls on the same device at once would
    /// interleave their bytes on the link.
    /// </summary>
    class Spectrometer
    {
        /// <summary>
        /// One Crc instance serves every command. EasyCRC always receives the whole request array,
        /// and its result is stored in the byte right after the payload.
        /// </summary>
        private Crc crcCheck = new Crc();

        /// <summary>
        /// Sends command 0x20 with an empty payload and reads an 8-byte reply. On reply code 0xA0
        /// it returns bytes 3 to 6 as one big-endian number in hex. It returns "" when the port is
        /// closed or the reply code differs.
        /// </summary>
        public String GetSN(FTDI device)
        {
            UInt32 bytecount = 0;
            // Ten bytes hold both the 4-byte request and the 8-byte reply, because the reply
            // overwrites the request.
            Byte[] buffer = new Byte[10];

            if (device.IsOpen)
            {
                buffer[0] = 0x20; buffer[1] = 0x00; buffer[2] = 0x00;
                buffer[3] = crcCheck.EasyCRC(buffer);

                device.Write(buffer, 4, ref bytecount);
                // Read is asked for a fixed 8 bytes, so the pause gives the device time to answer
                // before the read starts.
                System.Threading.Thread.Sleep(200);
                device.Read(buffer, 8, ref bytecount);

                if (buffer[0] != 0xA0) return "";
                // Worked example: bytes 00 01 02 03 give ((0*256+1)*256+2)*256+3 = 66051,
                // formatted as "10203". The "X" format drops leading zeros, so the string length
                // varies.
                return (((buffer[3] * 256 + buffer[4]) * 256 + buffer[5])*256+buffer[6]).ToString("X");

            }

            return "";
        }

        /// <summary>
        /// Sends command 0x22 and returns the reply bytes between the 3-byte header and the last
        /// byte as characters. It returns "" on a closed port, a reply of 4 bytes or fewer, or a
        /// reply code other than 0xA2.
        /// </summary>
        public String GetFwVersion(FTDI device)
        {
            UInt32 bytecount = 0;
            Byte[] buffer = new Byte[16];

            if (device.IsOpen)
            {
                buffer[0] = 0x22; buffer[1] = 0x00; buffer[2] = 0x00;
                buffer[3] = crcCheck.EasyCRC(buffer);

                device.Write(buffer, 4, ref bytecount);
                System.Threading.Thread.Sleep(200);

                String str;
                UInt32 rxlen = 0;

                // Only the bytes already queued are read, so the 200 ms sleep above is what lets
                // the full reply arrive. Without it, rxlen could be 4 or less and the method would
                // return "".
                device.GetRxBytesAvailable(ref rxlen);
                // Capping rxlen at 16 keeps Read inside the buffer. A longer reply is cut, and its
                // extra bytes stay queued for the next read.
                if (rxlen > (UInt32)buffer.Length) rxlen = (UInt32)buffer.Length;
                if (rxlen > 4) device.Read(buffer, rxlen, ref bytecount);
                else return "";

                if (buffer[0] != 0xA2) return "";

                str = "";
                // Worked example: rxlen 10 copies buffer[3] to buffer[8], so 6 characters, leaving
                // out the 3 header bytes and the final byte. Each byte becomes one char directly,
                // with no text decoding.
                for (int i = 0; i < (int)(rxlen - 4); i++)
                {
                    str += ((Char)buffer[3 + i]).ToString();
                }

                return str;

            }

            return "";
        }


        /// <summary>
        /// Sends the local clock as a 6-byte payload and returns true once any reply of at least 4
        /// bytes starts with 0xA3. The rest of the reply is not checked.
        /// </summary>
        public bool SynchronizeTime(FTDI device)
        {
            UInt32 bytecount = 0;
            Byte[] buffer = new Byte[16];
            // The time is taken once, before the port check, so every field below comes from the
            // same moment.
            System.DateTime now = System.DateTime.Now;
        
            if (device.IsOpen)
            {
                // The payload order is hour, minute, second, day, month, year minus 2000. The
                // file-header parsers read the same order back from offsets 96 to 101 of a record.
                buffer[0] = 0x23; buffer[1] = 0x00; buffer[2] = 0x06;
                buffer[3] = (Byte)now.Hour;
                buffer[4] = (Byte)now.Minute;
                buffer[5] = (Byte)now.Second;
                buffer[6] = (Byte)now.Day;
                buffer[7] = (Byte)now.Month;
                // Year minus 2000 fits in the byte only for years 2000 to 2255. The byte cast
                // keeps only the low 8 bits of anything outside that range.
                buffer[8] = (Byte)(now.Year - 2000);
                buffer[9] = crcCheck.EasyCRC(buffer);

                device.Write(buffer, 10, ref bytecount);
                System.Threading.Thread.Sleep(200);

                UInt32 rxlen = 0;
                device.GetRxBytesAvailable(ref rxlen);
                if (rxlen > (UInt32)buffer.Length) rxlen = (UInt32)buffer.Length;
                if (rxlen >= 4) device.Read(buffer, rxlen, ref bytecount);
                else return false;

                if (buffer[0] != 0xA3) return false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends command 0x60 and returns a count built by adding 16-bit big-endian fields from the
        /// reply. Non-GS2K replies carry two such fields and GS2K replies carry three. It returns
        /// int.MaxValue when the port is closed or the reply code is not 0xE0, so callers must test
        /// for that sentinel as well as for zero.
        /// </summary>
        public int GetNumOfFiles(FTDI device, bool is_deviceGS2K)
        {
            UInt32 bytecount = 0;
            Byte[] buffer = new Byte[10];

            if (device.IsOpen)
            {
                buffer[0] = 0x60; buffer[1] = 0x00; buffer[2] = 0x00;
                buffer[3] = crcCheck.EasyCRC(buffer);

                device.Write(buffer, 4, ref bytecount);
                // This command waits 300 ms instead of the 200 ms most others use, before a
                // fixed-length read.
                System.Threading.Thread.Sleep(300);

                if (!is_deviceGS2K)
                {
                    device.Read(buffer, 8, ref bytecount);
                    if (buffer[0] != 0xE0) return int.MaxValue;
                    // Worked example: bytes 3 to 6 = 00 05 00 02 give 5 + 2 = 7. The &0xff masks
                    // do not change a byte value.
                    return (((buffer[3]&0xff) * 256) + (buffer[4]&0xff) + (buffer[5]&0xff) * 256 + (buffer[6]&0xff));
                }
                else
                {
                    device.Read(buffer, 10, ref bytecount);
                    if (buffer[0] != 0xE0) return int.MaxValue;
                    // Same as above, with a third 16-bit field at bytes 7 and 8, which is why this
                    // branch reads 10 bytes instead of 8.
                    return (buffer[3]&0xff) * 256 + (buffer[4]&0xff) + (buffer[5]&0xff) * 256 + (buffer[6]&0xff) + (buffer[7]&0xff) * 256 + (buffer[8]&0xff);
                }

            }
            return int.MaxValue;
        
        }

        /// <summary>
        /// Sends command 0x61 and fills the caller's array with 16-bit big-endian file indexes from
        /// the reply. It returns the number of indexes the reply held, which can be more than the
        /// number copied. It returns int.MaxValue on a closed port, a wrong reply code or an
        /// oversize length.
        /// </summary>
        public int GetFilesIndexes(FTDI device, ref int[] indexes)
        {
            UInt32 bytecount = 0;
            // The buffer holds at most 2599 payload bytes plus one, so about 1299 indexes.
            Byte[] buffer = new Byte[2600];
            UInt32 len;

            if (device.IsOpen)
            {
                buffer[0] = 0x61; buffer[1] = 0x00; buffer[2] = 0x00;
                buffer[3] = crcCheck.EasyCRC(buffer);

                device.Write(buffer,4, ref bytecount);
                System.Threading.Thread.Sleep(500);

                // The reply comes in two reads: first a 3-byte header with code and big-endian
                // length, then len+1 bytes read into the buffer from index 0.
                device.Read(buffer, 3, ref bytecount);
                if (buffer[0] != 0xE1) return int.MaxValue;

                len = ((UInt32)buffer[1]) * 256 + ((UInt32)buffer[2]);
                if (len + 1 > (UInt32)buffer.Length) return int.MaxValue;
                device.Read(buffer, len+1, ref bytecount);

                // The indexes array must already exist, since its Length bounds the copy. Only
                // min(len/2, indexes.Length) entries are written, and any later entries keep their
                // old values. Example: len 6 yields 3 indexes from buffer[0..5].
                for (int i = 0; i < len / 2 && i < indexes.Length; i++)
                {
                    indexes[i] = buffer[i * 2]*256+buffer[i*2+1];
                }
                return ((int)len) / 2;

            }
            return int.MaxValue;
        }

        /// <summary>
        /// Returns one File per stored file, or null when the port is closed, the count is zero or
        /// failed, or the GS2K bulk read fails. fileCount is always overwritten with the value from
        /// GetNumOfFiles before any other check. fileIndexes is refilled in place.
        /// </summary>
        public File[] GetFileHeaders(FTDI device, ref int fileCount, ref int[] fileIndexes, bool deviceGS2K)
        {
            UInt32 bytecount = 0;
            Byte[] buffer = new Byte[70000];
            UInt32 len;

            if (device.IsOpen == false) return null;
            
            fileCount = GetNumOfFiles(device, deviceGS2K);
            // A failed count returns int.MaxValue, which is refused here like zero.
            if (fileCount == 0 || fileCount == int.MaxValue)
                return null;
            
            // The return value is ignored. The index array is filled only so the non-GS2K loop can
            // request headers by index.
            GetFilesIndexes(device, ref fileIndexes);
            // The array is sized from the count, not from the index list. Slots past
            // fileIndexes.Length stay null, and a slot also stays null when GetFileHeader fails
            // for that index.
            File[] result = new File[fileCount];
            
            if (!deviceGS2K)
            {
                for (int i = 0; i < fileCount && i < fileIndexes.Length; i++)
                    result[i] = GetFileHeader(device, fileIndexes[i], deviceGS2K);
                return result;
            }

            // GS2K devices return every header in one reply to command 0x66, as consecutive
            // 104-byte records, instead of one request per file.
            buffer[0] = 0x66; buffer[1] = 0x00; buffer[2] = 0x00;
            buffer[3] = crcCheck.EasyCRC(buffer);

            device.Write(buffer, 4, ref bytecount);
            System.Threading.Thread.Sleep(200);

            device.Read(buffer, 3, ref bytecount);
            if (buffer[0] != 0xE6) return null;

            len = ((UInt32)buffer[1])*256 + ((UInt32)buffer[2]);
            if (len + 1 > (UInt32)buffer.Length) return null;
            // The product is taken in long so that a huge count cannot overflow before the check.
            // With the 70000-byte buffer, at most 673 records fit (673*104 = 69992).
            if ((long)fileCount * 104 > buffer.Length) return null;
            device.Read(buffer, len + 1, ref bytecount);

            for (int i = 0; i < fileCount; i++)
            {
                // The ASCIIEncoding decoder turns any byte above 0x7F into '?'. The 22-byte name
                // fields keep any trailing NULs, because nothing trims them here.
                ASCIIEncoding encoding = new ASCIIEncoding();

                byte type = buffer[i * 104 + 1];
                String filename = encoding.GetString(buffer, i * 104 + 2, 22);
                String locality = encoding.GetString(buffer, i * 104 + 24, 22);
                String note = encoding.GetString(buffer, i * 104 + 46, 22);
                float step = System.BitConverter.ToSingle(buffer, i * 104 + 68);
                Int16 measTime = System.BitConverter.ToInt16(buffer, i * 104 + 72);
                UInt32 dataPtr = System.BitConverter.ToUInt32(buffer, i * 104 + 74);
                UInt32 sn = System.BitConverter.ToUInt32(buffer, i * 104 + 84);
                String fw = encoding.GetString(buffer, i * 104 + 88, 8);
                DateTime time;
                // BitConverter.ToChar reads two bytes, and &0xff keeps only the byte at the given
                // offset on a little-endian machine, so each term is one byte. The arguments are
                // year (101), month (100), day (99), hour (96), minute (97) and second (98). An
                // impossible date, such as month 0, makes the DateTime constructor throw, and the
                // catch stores tick 0.
                try { time = new DateTime((System.BitConverter.ToChar(buffer, i * 104 + 101) & 0xff) + 2000, (System.BitConverter.ToChar(buffer, i * 104 + 100) & 0xff), (System.BitConverter.ToChar(buffer, i * 104 + 99) & 0xff), (System.BitConverter.ToChar(buffer, i * 104 + 96) & 0xff), (System.BitConverter.ToChar(buffer, i * 104 + 97) & 0xff), (System.BitConverter.ToChar(buffer, i * 104 + 98) & 0xff)); }
                catch { time = new DateTime(0); }
                // A 0xFFFF marker at offset 102 means no audio note was stored with the file.
                bool containsAudioNote = (System.BitConverter.ToUInt16(buffer, i * 104 + 102) != 0xffff) ? true : false;
                // Here the first File argument is the record's byte offset in the bulk reply
                // (i*104). GetFileHeader passes the device index in that position instead.
                result[i] = new File(i * 104, filename, locality, note, type, step, measTime, sn, fw, dataPtr, time, containsAudioNote);
            }
            return result;
        }

        /// <summary>
        /// Requests one header with command 0x62 and a 2-byte big-endian index. It returns null
        /// when the port is closed or the reply code is not 0xE2. GS2K replies use the same field
        /// offsets as one 104-byte bulk record. Non-GS2K replies use a shorter layout with no
        /// firmware text, time or audio marker.
        /// </summary>
        public File GetFileHeader(FTDI device, int index, bool deviceGS2K)
        {
            UInt32 bytecount = 0;
            Byte[] buffer = new Byte[128];
            
            if (device.IsOpen)
            {
                buffer[0] = 0x62; buffer[1] = 0x00; buffer[2] = 0x02;
                // Only the low 16 bits of index are sent, so an index above 65535 wraps around.
                buffer[3] = (byte)(index >> 8); buffer[4] = (byte)(index);
                buffer[5] = crcCheck.EasyCRC(buffer);

                device.Write(buffer, 6, ref bytecount);
                System.Threading.Thread.Sleep(200);

                device.Read(buffer, 3, ref bytecount);
                if (buffer[0] != 0xE2) return null;

                // Only the low byte of the 2-byte length is used. The following read is capped at
                // the 128-byte buffer, so a longer record is cut.
                byte length = buffer[2];

                // After this read, field offsets count from the start of the second read, and
                // buffer[0] goes unused by the parsers.
                device.Read(buffer, Math.Min((uint)length + 1, (uint)buffer.Length), ref bytecount);
                ASCIIEncoding encoding = new ASCIIEncoding();

                byte type;
                String filename;
                String locality;
                String note;
                float step;
                Int16 measTime;
                UInt32 dataPtr;
                UInt32 sn = 0;
                String fw;
                DateTime time;
                bool containsAudioNote;
                
                if (deviceGS2K)
                {
                    type = buffer[1];
                    filename = encoding.GetString(buffer, 2, 22);
                    locality = encoding.GetString(buffer, 24, 22);
                    note = encoding.GetString(buffer, 46, 22);
                    step = System.BitConverter.ToSingle(buffer, 68);
                    measTime = System.BitConverter.ToInt16(buffer, 72);
                    dataPtr = System.BitConverter.ToUInt32(buffer, 74);
                    sn = System.BitConverter.ToUInt32(buffer, 84);
                    fw = encoding.GetString(buffer, 88, 8);
                    // Same one-byte-per-field date decoding as the bulk path, with the same
                    // fallback to tick 0 on an impossible date.
                    try { time = new DateTime((System.BitConverter.ToChar(buffer, 101) & 0xff) + 2000, (System.BitConverter.ToChar(buffer, 100) & 0xff), (System.BitConverter.ToChar(buffer, 99) & 0xff), (System.BitConverter.ToChar(buffer, 96) & 0xff), (System.BitConverter.ToChar(buffer, 97) & 0xff), (System.BitConverter.ToChar(buffer, 98) & 0xff)); }
                    catch { time = new DateTime(0); }    
                    // A 0xFFFF marker at offset 102 means no audio note, matching the bulk header
                    // records.
                    containsAudioNote = (System.BitConverter.ToUInt16(buffer, 102) != 0xffff) ? true : false;
                }
                else
                {
                    type = buffer[1];
                    // The non-GS2K name fields are 12, 16 and 16 bytes long. They are followed by
                    // step at 46, measurement time at 50 and data pointer at 52.
                    filename = encoding.GetString(buffer, 2, 12);
                    locality = encoding.GetString(buffer, 14, 16);
                    note = encoding.GetString(buffer, 30, 16);
                    step = System.BitConverter.ToSingle(buffer, 46);
                    measTime = System.BitConverter.ToInt16(buffer, 50);
                    dataPtr = System.BitConverter.ToUInt32(buffer, 52);
                    
                    // Older records of 64 bytes or less carry no serial number, which then stays 0.
                    if (length > 64)
                        sn = System.BitConverter.ToUInt32(buffer, 62);
                        
                    fw = "";
                    time = new DateTime(0);
                    containsAudioNote = false;
           
                }
                
                // The device index, not a record offset, goes into the File, so the caller can
                // pass it back to DeleteFile.
                return new File(index, filename, locality, note, type, step, measTime, sn, fw, dataPtr, time, containsAudioNote);
            }

            return null;
        }
        
        /// <summary>
        /// Decodes a fixed-width GPS text field. It returns "" when the field's first byte is 0,
        /// and otherwise the text up to the first NUL, with byte 0x7F shown as a degree sign. A
        /// non-empty field must hold a NUL within its count bytes, because its position sets the
        /// Substring length. Without one, IndexOf returns -1 and Substring throws.
        /// </summary>
        private String GetGPS_String(byte[] data, int index, int count)
        {
            ASCIIEncoding encoding = new ASCIIEncoding();
            if (data[index] == 0)
                return "";

            string result = encoding.GetString(data, index, count);
            result = result.Replace('\x7f', '°');
            // Worked example: the bytes "48" 7F "12" 00 give "48°12".
            result = result.Substring(0, result.IndexOf('\0'));
            return result;
        }

        /// <summary>
        /// Parses a probe-status block starting at data[index], 104 bytes long, plus 17 more bytes
        /// of offset coefficients when the firmware text does not contain "1.0.0". Multi-byte
        /// values use BitConverter's machine byte order. Enum-like bytes become text labels, and
        /// the firmware text must hold a NUL within its 8 bytes because of the Substring cut.
        /// </summary>
        private probe_status GetProbeStatus(byte[] data, int index)
        {
            ASCIIEncoding encoding = new ASCIIEncoding();
            probe_status result = new probe_status();
            result.sn = BitConverter.ToUInt32(data, index);
            result.fw = encoding.GetString(data, index + 4, 8);
            result.fw = result.fw.Substring(0, result.fw.IndexOf('\0'));

            // This switch has no default, so a type byte above 0x05 leaves probe_type at whatever
            // a new probe_status holds.
            switch (data[index + 12])
            {
                case 0x00: result.probe_type = "VB1"; break;
                case 0x01: result.probe_type = "VN6"; break;
                case 0x02: result.probe_type = "VB6"; break;
                case 0x03: result.probe_type = "VN21"; break;
                case 0x04: result.probe_type = "VB21"; break;
                case 0x05: result.probe_type = "GS CAR"; break;
            }

            result.temperature_scinti = BitConverter.ToSingle(data, index + 13);
            result.temperature_tmp112 = BitConverter.ToSingle(data, index + 17);
            result.temp_coef_gain_a = BitConverter.ToSingle(data, index + 21);
            result.temp_coef_gain_b = BitConverter.ToSingle(data, index + 25);
            result.temp_coef_gain_c = BitConverter.ToSingle(data, index + 29);
            result.temp_coef_gain_d = BitConverter.ToSingle(data, index + 33);

            switch (data[index + 37])
            {
                case 0x00: result.temp_coef_gain_type = "lin. A*T+B,C*T+D"; break;
                case 0x01: result.temp_coef_gain_type = "par. A*T^2+B*T+C"; break;
                // Codes other than 0 and 1 are kept as their decimal value, so code 7 becomes "7".
                default: result.temp_coef_gain_type = data[index + 37].ToString(); break;
            }

            result.vn_value = BitConverter.ToInt16(data, index + 38);
            result.vnap_value = BitConverter.ToInt16(data, index + 40);
            result.vbatt_value_charging = BitConverter.ToInt16(data, index + 42);
            result.vbatt_value_discharging = BitConverter.ToInt16(data, index + 44);
            result.phantom_alpha = data[index + 46];

            switch (data[index + 47])
            {
                case 0x00: result.phantom_error_code = "OK"; break;
                case 0x01: result.phantom_error_code = "ACQ_missing"; break;
                case 0x02: result.phantom_error_code = "Alpha_not_received"; break;
                case 0x03: result.phantom_error_code = "No_phantom_signal"; break;
                default: result.phantom_error_code = "unknown"; break;
            }

            result.pot_zeropole_value = data[index + 48];
            result.pot_offset_value = BitConverter.ToInt16(data, index + 49);
            result.pot_threshold_value = data[index + 51];
            result.ad5446_value = BitConverter.ToInt16(data, index + 52);
            result.pot_vn_value = BitConverter.ToInt16(data, index + 54);
            result.used_cal = data[index + 56];
            // The calibration flags are copied one byte per entry into int arrays: 4, 4 and 3
            // entries from offsets 57 to 67.
            result.cal_temp1_measured = new int[] { data[index + 57], data[index + 58], data[index + 59], data[index + 60] };
            result.cal_temp2_measured = new int[] { data[index + 61], data[index + 62], data[index + 63], data[index + 64] };
            result.cal_valid = new int[] { data[index + 65], data[index + 66], data[index + 67] };
            result.k_peak_ch = BitConverter.ToSingle(data, index + 68);
            result.th_peak_ch = BitConverter.ToSingle(data, index + 72);
            result.cs_peak_ch = BitConverter.ToSingle(data, index + 76);
            result.k_peak_count = data[index + 80];
            result.cs_peak_count = data[index + 81];
            result.th_peak_count = data[index + 82];
            result.k_peak_wear_level = data[index + 83];
            result.th_peak_wear_level = data[index + 84];

            switch (data[index + 85])
            {
                case 0x00: result.stabilization = "none"; break;
                case 0x01: result.stabilization = "Cs137"; break;
                case 0x02: result.stabilization = "K+Th"; break;
                default: result.stabilization = "unknown"; break;
            }

            result.linearization = BitConverter.ToInt16(data, index + 86);

            switch (data[index + 88])
            {
                case 0x00: result.stabilization_quality = "none"; break;
                case 0x01: result.stabilization_quality = "coarse"; break;
                case 0x02: result.stabilization_quality = "fine"; break;
                default: result.stabilization_quality = "unknown"; break;
            }

            switch (data[index + 89])
            {
                case 0x00: result.stabilization_quality_after_gdiff = "none"; break;
                case 0x01: result.stabilization_quality_after_gdiff = "coarse"; break;
                case 0x02: result.stabilization_quality_after_gdiff = "fine"; break;
                default: result.stabilization_quality_after_gdiff = "unknown"; break;
            }

            result.gain_diff = BitConverter.ToSingle(data, index + 90);
            result.gain_temp = BitConverter.ToInt16(data, index + 94);
            result.gain_stab = BitConverter.ToSingle(data, index + 96);
            result.gain_diff_timeout = BitConverter.ToInt16(data, index + 100);

            // Any nonzero byte counts as "yes".
            if (data[index + 102] != 0)
                result.filter = "yes";
            else
                result.filter = "no";
            result.phantom_alpha_set = data[index + 103];

            // Contains matches anywhere in the string, so text such as "1.0.03" also takes the
            // older branch. That branch marks the absent offset coefficients with NaN and "-".
            if (result.fw.Contains("1.0.0") == false)
            {
                result.temp_coef_offset_a = BitConverter.ToSingle(data, index + 104);
                result.temp_coef_offset_b = BitConverter.ToSingle(data, index + 108);
                result.temp_coef_offset_c = BitConverter.ToSingle(data, index + 112);
                result.temp_coef_offset_d = BitConverter.ToSingle(data, index + 116);

                switch (data[index + 120])
                {
                    case 0x00: result.temp_coef_offset_type = "lin. A*T+B,C*T+D"; break;
                    case 0x01: result.temp_coef_offset_type = "par. A*T^2+B*T+C"; break;
                    default: result.temp_coef_offset_type = data[index + 120].ToString(); break;
                }
            }
            else
            {
                result.temp_coef_offset_a = float.NaN;
                result.temp_coef_offset_b = float.NaN;
                result.temp_coef_offset_c = float.NaN;
                result.temp_coef_offset_d = float.NaN;
                result.temp_coef_offset_type = "-";

            }

            return result;
        }

        /// <summary>
        /// Requests one measurement record with command 0x63: a 4-byte big-endian address and a
        /// type byte. It returns null on a closed port, a wrong reply code, an oversize length or a
        /// bad GS2K channel count. GS2K records carry internal and external GPS, a probe-status
        /// block, a variable spectrum, ROI rates and an ROI table. Non-GS2K records carry one
        /// position and 1024 spectrum floats.
        /// </summary>
        public DataPoint GetDataPoint(FTDI device, UInt32 address, Byte type, int meastime, bool deviceGS2K)
        {

            UInt32 bytecount = 0;
            // The 10000-byte buffer caps the reply at 9999 bytes plus one, and it also bounds the
            // GS2K fixed offsets up to 8781.
            Byte[] buffer = new Byte[10000];

            if (device.IsOpen)
            {

                buffer[0] = 0x63; buffer[1] = 0x00; buffer[2] = 0x05;
                buffer[3] = (Byte)(address >> 24); buffer[4] = (Byte)(address >> 16); buffer[5] = (Byte)(address >> 8); buffer[6] = (Byte)(address);
                buffer[7] = type;
                buffer[8] = crcCheck.EasyCRC(buffer);

                device.Write(buffer, 9, ref bytecount);
                System.Threading.Thread.Sleep(200);

                device.Read(buffer, 3, ref bytecount);
                if (buffer[0] != 0xE3) return null;


                UInt32 len = (((UInt32)buffer[1]) * 256 + (UInt32)buffer[2]);
                if (len + 1 > (UInt32)buffer.Length) return null;
                device.Read(buffer, len + 1, ref bytecount);

                ASCIIEncoding encoding = new ASCIIEncoding();

                if (deviceGS2K)
                {
                    float point = System.BitConverter.ToSingle(buffer, 1);
                    Int16 profile = System.BitConverter.ToInt16(buffer, 5);
                    // The internal fields fill offsets 7 to 57 and the external ones 58 to 108.
                    // Each group is 14+15+8+9+3+2 = 51 bytes.
                    String latitude_int = GetGPS_String(buffer, 7, 14);
                    String longitude_int = GetGPS_String(buffer, 21, 15);
                    String altitude_int = GetGPS_String(buffer, 36, 8);
                    String gps_time_int = GetGPS_String(buffer, 44, 9);
                    String gps_sattelites_int = GetGPS_String(buffer, 53, 3);
                    String gps_fix_quality_int = GetGPS_String(buffer, 56, 2);
                    String latitude_ext = GetGPS_String(buffer, 58, 14);
                    String longitude_ext = GetGPS_String(buffer, 72, 15);
                    String altitude_ext = GetGPS_String(buffer, 87, 8);
                    String gps_time_ext = GetGPS_String(buffer, 95, 9);
                    String gps_sattelites_ext = GetGPS_String(buffer, 104, 3);
                    String gps_fix_quality_ext = GetGPS_String(buffer, 107, 2);
                    String note = encoding.GetString(buffer, 109, 22);
                    // The note text must contain a NUL within its 22 bytes, or the Substring cut
                    // throws.
                    note = note.Substring(0, note.IndexOf('\0'));
                    // Unlike the header parsers, this has no try/catch, so an impossible date lets
                    // the DateTime exception reach the caller.
                    DateTime time = new DateTime((System.BitConverter.ToChar(buffer, 136) & 0xff) + 2000, (System.BitConverter.ToChar(buffer, 135) & 0xff), (System.BitConverter.ToChar(buffer, 134) & 0xff), (System.BitConverter.ToChar(buffer, 131) & 0xff), (System.BitConverter.ToChar(buffer, 132) & 0xff), (System.BitConverter.ToChar(buffer, 133) & 0xff));

                    Concentration conc;
                    conc.K = System.BitConverter.ToSingle(buffer, 137);
                    conc.U = System.BitConverter.ToSingle(buffer, 141);
                    conc.Th = System.BitConverter.ToSingle(buffer, 145);
                    conc.DR = System.BitConverter.ToSingle(buffer, 149);
                    UInt32 nextPtr = System.BitConverter.ToUInt32(buffer, 153);
                    // The same 0xFFFF means-absent marker as in the file headers, here at offset
                    // 161. Offsets 157 to 160 are skipped.
                    bool containsAudioNote = (System.BitConverter.ToUInt16(buffer, 161) != 0xffff) ? true : false;
                    probe_status probe_report;
                    // The probe block spans 163 up to 284 at most, which ends before the channel
                    // count at 327.
                    probe_report = GetProbeStatus(buffer, 163);

                    Int16 spectrum_channels = System.BitConverter.ToInt16(buffer, 327);
                    // Worked example: 1024 channels need 1024*4 + 329 = 4425 bytes. 2048 channels
                    // end exactly at 8520, just before the ROI rates at 8521.
                    if (spectrum_channels < 0 || spectrum_channels * 4 + 329 > buffer.Length) return null;
                    float[] spectrum = new float[spectrum_channels];
                    UInt32[] audio = new UInt32[spectrum_channels];
                
                    for (int i = 0; i < spectrum_channels; i++)
                    {
                        // The same four bytes are kept as a spectrum float and as a raw audio word.
                        spectrum[i] = System.BitConverter.ToSingle(buffer, i * 4 + 329);
                        audio[i] = System.BitConverter.ToUInt32(buffer, i * 4 + 329);
                    }

                    float[] roi_cps = new float[10];
                    for (int i = 0; i < 10; i++)
                    {
                        // ROI count rates and the ROI table sit at fixed offsets from 8521
                        // regardless of spectrum_channels.
                        roi_cps[i] = System.BitConverter.ToSingle(buffer, i * 4 + 8520 + 1);
                    }

                    roi_table_t[] roi_table = new roi_table_t[10];
                    // 8521 + 40 = 8561; ten ROI entries of 22 bytes follow, and the service flag is at
                    // 8561 + 220 = 8781.
                    const int roi_table_first_item = 8521 + 10 * 4;
                    for (int i = 0; i < 10; i++)
                    {
                        // Each 22-byte ROI entry holds two 16-bit energies at 0 and 2, then a
                        // 16-byte name at 6. Bytes 4 and 5 are skipped.
                        roi_table[i].energy_from = System.BitConverter.ToUInt16(buffer, i * 22 + roi_table_first_item);
                        roi_table[i].energy_to = System.BitConverter.ToUInt16(buffer, i * 22 + roi_table_first_item + 2);
                        roi_table[i].name = encoding.GetString(buffer, i * 22 + roi_table_first_item + 6, 16);
                        // Each ROI name must contain a NUL within its 16 bytes, or the Substring
                        // cut throws.
                        roi_table[i].name = roi_table[i].name.Substring(0, roi_table[i].name.IndexOf('\0'));
                    }

                    bool service_enable = (buffer[roi_table_first_item + 22*10] != 0 ? true : false);

                    return new DataPoint(point, profile, latitude_int, longitude_int, altitude_int, gps_time_int, gps_sattelites_int, gps_fix_quality_int,
                                            latitude_ext, longitude_ext, altitude_ext, gps_time_ext, gps_sattelites_ext, gps_fix_quality_ext, note, time, conc, nextPtr, containsAudioNote, spectrum_channels, spectrum,  audio, probe_report, roi_cps, roi_table, service_enable);
                }
                else
                {
                    float point = System.BitConverter.ToSingle(buffer, 1);
                    Int16 profile = System.BitConverter.ToInt16(buffer, 5);
                    String latitude = GetGPS_String(buffer, 7, 16);
                    String longitude = GetGPS_String(buffer, 23, 16);
                    String note = encoding.GetString(buffer, 39, 16);
                    note = note.Substring(0, note.IndexOf('\0'));
                    DateTime time = new DateTime((System.BitConverter.ToChar(buffer, 60) & 0xff) + 2000, (System.BitConverter.ToChar(buffer, 59) & 0xff), (System.BitConverter.ToChar(buffer, 58) & 0xff), (System.BitConverter.ToChar(buffer, 55) & 0xff), (System.BitConverter.ToChar(buffer, 56) & 0xff), (System.BitConverter.ToChar(buffer, 57) & 0xff));

                    Concentration conc;
                    conc.K = System.BitConverter.ToSingle(buffer, 61);
                    conc.U = System.BitConverter.ToSingle(buffer, 65);
                    conc.Th = System.BitConverter.ToSingle(buffer, 69);
                    conc.DR = System.BitConverter.ToSingle(buffer, 73);
                    UInt32 nextPtr = System.BitConverter.ToUInt32(buffer, 77);

                    // The older layout always holds exactly 1024 channels, and this branch does
                    // not check the channel count.
                    float[] spectrum = new float[1024];

                    // When the reply length is 89 or 4185 (89 + 1024*4), the samples start 4 bytes
                    // later, at 85, than for any other length. For other lengths they start at 81,
                    // right after the next-record pointer.
                    if ((len == 89) || (len == 4185))
                    {
                        for (int i = 0; i < 1024; i++)
                            spectrum[i] = System.BitConverter.ToSingle(buffer, i * 4 + 85);
                    }
                    else
                    {
                        for (int i = 0; i < 1024; i++)
                            spectrum[i] = System.BitConverter.ToSingle(buffer, i * 4 + 81);
                    }

                    probe_status probe_report = new probe_status();

                    // The single position goes into the external-GPS slots, positions 9 and 10,
                    // and the internal ones stay "". The audio, ROI rates and ROI table are null,
                    // so consumers must handle nulls for non-GS2K points.
                    return new DataPoint(point, profile, "", "", "", "", "", "", latitude, longitude, "", "", "", "", note, time, conc, nextPtr, false, 1024, spectrum, null, probe_report, null, null, false);
                }
            }

            return null;
        }

        /// <summary>
        /// Sends command 0x64 with a 2-byte big-endian index. It succeeds only when the 5-byte
        /// reply has code 0xE4 and status byte 3 is zero.
        /// </summary>
        public bool DeleteFile(FTDI device, int index)
        {
            UInt32 bytecount = 0;
            Byte[] buffer = new Byte[10];

            if (device.IsOpen)
            {
                buffer[0] = 0x64; buffer[1] = 0x00; buffer[2] = 0x02;
                buffer[3] = (byte)(index >> 8); buffer[4] = (byte)(index);
                buffer[5] = crcCheck.EasyCRC(buffer);

                device.Write(buffer, 6, ref bytecount);
                System.Threading.Thread.Sleep(200);

                device.Read(buffer, 5, ref bytecount);
                if (buffer[0] != 0xE4) return false;
                if (buffer[3] != 0x00) return false;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends command 0x45 and returns 0 when status byte 3 is zero. It returns 1 for a closed
        /// port, an exception while reading or a nonzero status, and the reply code is not checked.
        /// There is no sleep, so the outcome depends on Read waiting for the 5 bytes.
        /// </summary>
        public int EraseMemory(FTDI device)
        {
            UInt32 bytecount = 0;
            Byte[] buffer = new Byte[8];

            if (!device.IsOpen) return 1;

            buffer[0] = 0x45; buffer[1] = 0x00; buffer[2] = 0x00;
            buffer[3] = crcCheck.EasyCRC(buffer);

            device.Write(buffer, 4, ref bytecount);

            try
            {
                device.Read(buffer, 5, ref bytecount);
            }
            catch
            {
                return 1;
            }

            if (buffer[3] != 0x00) return 1;

            return 0;
        }

        /// <summary>
        /// Returns true when any of the 256 bytes from addr differs from 0xFF, and scans all 256
        /// even after a hit. The caller must make sure addr+256 does not pass the end of romData.
        /// </summary>
        public bool ContainsData(byte[] romData, int addr)
        {
            bool bResult = false;
            for (int i = 0; i < 256; i++)
            {
                if (romData[addr++] != 0xff) bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// Sends 256 bytes of romData from addr to the same 3-byte device address. The length field
        /// 0x0103 = 259 covers the 3 address bytes plus 256 data bytes, and the frame is 3 + 259 +
        /// 1 = 263 bytes. It returns 0 on success, 1 for a closed port, 2 for a nonzero status and
        /// 3 for an exception while reading. addr is passed by value, so the caller must advance
        /// its own address by 256 for each block.
        /// </summary>
        public int WriteData(FTDI device, byte[] romData, int addr)
        {
            UInt32 bytecount = 0;

            if (!device.IsOpen) return 1;

            byte[] buffer = new byte[270];
            buffer[0] = 0x57; buffer[1] = 0x01; buffer[2] = 0x03;
            // Only the low 24 bits of addr are sent, so addresses at or above 16 MiB wrap around.
            buffer[3] = (byte)(addr >> 16); buffer[4] = (byte)(addr >> 8); buffer[5] = (byte)(addr);

            for (int i = 0; i < 256; i++)
            {
                buffer[i + 6] = romData[addr++];
            }
            buffer[262] = crcCheck.EasyCRC(buffer);

            device.Write(buffer, 263, ref bytecount);

            try
            {
                UInt32 rxlen = 0;
                device.GetRxBytesAvailable(ref rxlen);
                device.Read(buffer, 5, ref bytecount);

                if (buffer[3] != 0x00) return 2;
            }
            catch
            {
                return 3;
            }
           
            return 0;
        }

        /// <summary>
        /// Requests the block at a 3-byte address and reads the 260 reply bytes straight into
        /// romData starting at index 0, not at addr. The caller must supply an array of at least
        /// 260 bytes and copy the data out itself. It returns 0, 1 for a closed port, or 3 for an
        /// exception while reading, and the reply is not checked.
        /// </summary>
        public int ReadData(FTDI device, ref byte[] romData, int addr)
        {
            UInt32 bytecount = 0;

            if (!device.IsOpen) return 1;

            byte[] buffer = new byte[8];
            buffer[0] = 0x52; buffer[1] = 0x00; buffer[2] = 0x03;
            buffer[3] = (byte)(addr >> 16); buffer[4] = (byte)(addr >> 8); buffer[5] = (byte)(addr);
            buffer[6] = crcCheck.EasyCRC(buffer);

            device.Write(buffer, 7, ref bytecount);

            try
            {
                device.Read(romData, 260, ref bytecount);
            }
            catch
            {
                return 3;
            }

            return 0;
        }

        /// <summary>
        /// Sends command 0x65 and returns true only for reply code 0xE5 with status byte 3 equal to
        /// zero. There is no sleep, so this relies on Read waiting for the 5 bytes.
        /// </summary>
        public bool PowerOff(FTDI device)
        {
            UInt32 bytecount = 0;
            Byte[] buffer = new Byte[10];

            if (device.IsOpen)
            {
                buffer[0] = 0x65; buffer[1] = 0x00; buffer[2] = 0x00;
                buffer[3] = crcCheck.EasyCRC(buffer);

                device.Write(buffer, 4, ref bytecount);
                device.Read(buffer, 5, ref bytecount);

                if (buffer[0] != 0xE5) return false;
                if (buffer[3] != 0x00) return false;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike the other commands, this does not check IsOpen before writing. Only status byte 3
        /// of the 5-byte reply decides the result.
        /// </summary>
        public bool ExecuteMainProgram(FTDI device)
        {
            UInt32 bytecount = 0;
            Byte[] buffer = new Byte[10];
            buffer[0] = 0x58; buffer[1] = 0x00; buffer[2] = 0x00;
            buffer[3] = crcCheck.EasyCRC(buffer);

            device.Write(buffer, 4, ref bytecount);
            device.Read(buffer, 5, ref bytecount);

            if (buffer[3] != 0x00) return false;
            return true;
        }

        /// <summary>
        /// Sends command 0x72 and returns true when the reply code is 0xF2 and byte 3 is nonzero. A
        /// zero byte, a wrong code or a closed port all give false.
        /// </summary>
        public bool IsExtProbeConnected(FTDI device)
        {
            UInt32 bytecount = 0;
            Byte[] buffer = new Byte[10];

            if (device.IsOpen)
            {
                buffer[0] = 0x72; buffer[1] = 0x00; buffer[2] = 0x00;
                buffer[3] = crcCheck.EasyCRC(buffer);

                device.Write(buffer, 4, ref bytecount);
                device.Read(buffer, 5, ref bytecount);

                if (buffer[0] != 0xF2) return false;
                if (buffer[3] == 0x00) return false;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends command 0x71 and returns true only when the first of 4 reply bytes is 0xF0. An
        /// exception from Read is turned into false.
        /// </summary>
        public bool ExternalProbeBootloaderStart(FTDI device)
        {
            UInt32 bytecount = 0;
            Byte[] buffer = new Byte[10];

            if (device.IsOpen)
            {
                buffer[0] = 0x71; buffer[1] = 0x00; buffer[2] = 0x00;
                buffer[3] = crcCheck.EasyCRC(buffer);

                device.Write(buffer, 4, ref bytecount);
                try { device.Read(buffer, 4, ref bytecount); }
                catch(System.Exception) { return false; }
                if (buffer[0] == 0xF0) return true;

            }

            return false;
        }
    }
}
