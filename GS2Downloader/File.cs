/*
 * Holds one measurement file's header (name, locality, note, type byte, step, measuring time,
 * serial number, firmware text, timestamp, audio flag), the address where its data starts, and the
 * DataPoints read for it. A reader starts at GetDataAddress, adds each decoded point with
 * AddDataPoint and uses GetNextDataAddr for the next address; ClearAllData empties the list so the
 * points can be read again.
 */
using System;
using System.Collections.Generic;

namespace GS2Downloader {
    class File {
        int index;
        byte type;
        string filename;
        string locality;
        string note;
        float step;
        Int16 measTime;
        UInt32 dataPtr;
        UInt32 SN;
        string fw;
        List<DataPoint> Data;
        DateTime datetime;
        bool containsAudioNote;

        public File(int index_, string filename_, string locality_, string note_, 
            byte type_, float step_, Int16 meas_time, UInt32 sn, string fw_, UInt32 ptr, DateTime date, bool audio) {
            index = index_;
            type = type_;
            filename = filename_.TrimEnd('\0');
            locality = locality_.TrimEnd('\0');
            note = note_.TrimEnd('\0');
            step = step_;
            measTime = meas_time;
            dataPtr = ptr;
            SN = sn;
            Data = new List<DataPoint>();
            datetime = date;
            containsAudioNote = audio;
            fw = fw_.TrimEnd('\0');
        }

        /// <summary>
        /// When the high nibble of the type byte is 0x20 and the step is not 1048575, the step is
        /// appended rounded to a whole number: type 0x23, step 4.6 and name "survey" give
        /// "survey_point5". Any other case returns the trimmed name unchanged.
        /// </summary>
        public string GetFilename() {
            if ((GetMeasType() & 0xF0) == 0x20) {  // Return filename with step
                if (GetStep() != 1048575) return filename + "_point" + GetStep().ToString("0");
            }

            return filename;
        }

        public byte GetMeasType() {
            return type;
        }

        public string GetLocality() {
            return locality;
        }

        public string GetNote() {
            return note;
        }

        public UInt32 GetDataAddress() {
            return dataPtr;
        }

        public void AddDataPoint(DataPoint data) {
            Data.Add(data);
        }

        public bool GetContainsAudioNote() {
            return containsAudioNote;
        }

        public void ClearAllData() {
            Data.Clear();
        }

        /// <summary>
        /// Returns 0 when no point has been added yet; otherwise the NextPointer of the last point
        /// added, so points must be added in read order.
        /// </summary>
        public UInt32 GetNextDataAddr() {
            if (Data.Count == 0) return 0;
            return Data[Data.Count-1].NextPointer;
        }

        public int GetMeasTime() {
            return measTime;
        }

        public List<DataPoint> GetData() {
            return Data;
        }

        public UInt32 GetSN() {
            return SN;
        }

        public string GetFW() {
            return fw;
        }

        public float GetStep() {
            return step;
        }
    }
}
