/*
 * Holds one decoded measurement point: two sets of GPS text fields, a note, a timestamp,
 * concentrations, spectrum, audio samples, probe status and ROI data, plus the address of the next
 * point. Every value is set once in the constructor and exposed only through read-only properties,
 * so a point does not change after it is built. File collects these points in the order they are
 * added and reads NextPointer of the last one to know where the following point starts.
 */
using System;

namespace GS2Downloader {
    class DataPoint {
        bool DdataValid; // True if data point were initialized

        float Dpoint;
        int Dprofile;
        string Dgps_external_latitude;
        string Dgps_external_longitude;
        string Dgps_external_altitude;
        string Dgps_external_time;
        string Dgps_external_sattelites;
        string Dgps_external_fix_quality;

        string Dgps_internal_latitude;
        string Dgps_internal_longitude;
        string Dgps_internal_altitude;
        string Dgps_internal_time;
        string Dgps_internal_sattelites;
        string Dgps_internal_fix_quality;

        string Dnote;
        DateTime Dtime;
        Concentration Dconc;
        /// <summary>
        /// Address kept with the point; File.GetNextDataAddr returns it from the most recently
        /// added point, which is how a reader walks from one point to the next.
        /// </summary>
        UInt32 DnextPtr;
        bool DcontainsAudioNote;
        int Dspectrum_channels;
        float[] Dspectrum;
        UInt32[] Daudio_data;
        probe_status Dstatus;
        float[] Droi_cps;
        roi_table_t[] Droi_table;
        bool Dservice_enable;

        /// <summary>
        /// The parameters list internal GPS fields before external ones, the reverse of the field
        /// declarations, and each is matched to its field by name below. Every string argument must
        /// be non-null, because TrimEnd is called on each and would throw NullReferenceException on
        /// null.
        /// </summary>
        public DataPoint(float point, int profile, string latitude_int, string longitude_int, string altitude_int, string gps_time_int, string gps_sattelites_int,
            string gps_fix_quality_int, string latitude_ext, string longitude_ext, string altitude_ext, string gps_time_ext, string gps_sattelites_ext, string gps_fix_quality_ext, 
            string note, DateTime time, Concentration conc, UInt32 nextPtr, bool containsAudioNote, int spectrum_channels, float[] spectrum, UInt32[] audio, probe_status status,
            float[] roi_cps, roi_table_t[] roi_table, bool service_enable) {
            Dpoint = point;
            Dprofile = profile;
            // TrimEnd('\0') removes only trailing NUL padding, so a fixed-width buffer such as
            // "12.5\0\0\0" becomes "12.5", while NULs in the middle are kept.
            Dgps_external_latitude = latitude_ext.TrimEnd('\0');
            Dgps_external_longitude = longitude_ext.TrimEnd('\0');
            Dgps_external_altitude = altitude_ext.TrimEnd('\0');
            Dgps_external_time = gps_time_ext.TrimEnd('\0');
            Dgps_external_sattelites = gps_sattelites_ext.TrimEnd('\0');
            Dgps_external_fix_quality = gps_fix_quality_ext.TrimEnd('\0');
            Dgps_internal_latitude = latitude_int.TrimEnd('\0');
            Dgps_internal_longitude = longitude_int.TrimEnd('\0');
            Dgps_internal_altitude = altitude_int.TrimEnd('\0');
            Dgps_internal_time = gps_time_int.TrimEnd('\0');
            Dgps_internal_sattelites = gps_sattelites_int.TrimEnd('\0');
            Dgps_internal_fix_quality = gps_fix_quality_int.TrimEnd('\0');
            Dnote = note.TrimEnd('\0');
            Dtime = time;
            Dconc = conc;
            DnextPtr = nextPtr;
            DcontainsAudioNote = containsAudioNote;
            Dspectrum_channels = spectrum_channels;
            // Arrays are stored by reference, not copied, so later changes the caller makes to
            // spectrum, audio, roi_cps or roi_table are visible through the properties.
            Dspectrum = spectrum;
            Daudio_data = audio;
            DdataValid = true;
            Dstatus = status;
            Droi_cps = roi_cps;
            Droi_table = roi_table;
            Dservice_enable = service_enable;
        }

        public UInt32 NextPointer {
            get {
                return DnextPtr;
            }
        }

        public float Point {
            get {
                return Dpoint;
            }
        }

        public int Profile {
            get {
                return Dprofile;
            }
        }

        public DateTime Date_Time {
            get {
                return Dtime;
            }
        }

        public string GPS_Latitude_external {
            get {
                return Dgps_external_latitude;
            }
        }

        public string GPS_Longitude_external {
            get {
                return Dgps_external_longitude;
            }
        }

        public string GPS_Altitude_external {
            get {
                return Dgps_external_altitude;
            }
        }

        public string GPS_Time_external {
            get {
                return Dgps_external_time;
            }
        }

        public string GPS_Sattelites_external {
            get {
                return Dgps_external_sattelites;
            }
        }

        public string GPS_FixQuality_external {
            get {
                return Dgps_external_fix_quality;
            }
        }


        public string GPS_Latitude_internal {
            get {
                return Dgps_internal_latitude;
            }
        }

        public string GPS_Longitude_internal {
            get {
                return Dgps_internal_longitude;
            }
        }

        public string GPS_Altitude_internal {
            get {
                return Dgps_internal_altitude;
            }
        }

        public string GPS_Time_internal {
            get {
                return Dgps_internal_time;
            }
        }

        public string GPS_Sattelites_internal {
            get {
                return Dgps_internal_sattelites;
            }
        }

        public string GPS_FixQuality_internal {
            get {
                return Dgps_internal_fix_quality;
            }
        }

        public string Note {
            get {
                return Dnote;
            }
        }

        /// <summary>
        /// Each concentration value is read from Dconc at every access instead of being copied into
        /// its own field.
        /// </summary>
        public float K {
            get {
                return Dconc.K;
            }
        }

        public float U {
            get {
                return Dconc.U;
            }
        }

        public float Th {
            get {
                return Dconc.Th;
            }
        }

        public float DR {
            get {
                return Dconc.DR;
            }
        }

        public bool containsAudioNote {
            get {
                return DcontainsAudioNote;
            }
        }

        /// <summary>
        /// The channel count is stored as an int and converted to float on return.
        /// </summary>
        public float spectrum_channels {
            get {
                return Dspectrum_channels;
            }
        }

        /// <summary>
        /// Returns the stored array itself, so writing to its elements changes this point's data.
        /// </summary>
        public float[] Spectrum {
            get {
                return Dspectrum;
            }
        }

        public float[] Roi_cps {
            get {
                return Droi_cps;
            }
        }

        public roi_table_t[] Roi_table {
            get {
                return Droi_table;
            }
        }

        public bool Service_enable {
            get {
                return Dservice_enable;
            }
        }

        public UInt32[] Audio_data {
            get {
                return Daudio_data;
            }
        }

        public probe_status Status {
            get {
                return Dstatus;
            }
        }
    }
}
