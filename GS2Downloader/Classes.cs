/*
 * Plain value-type records with public fields and no behaviour: a group of four floats, a large
 * snapshot of probe readings and settings, and a named region given by two energy bounds.
 */
using System;

namespace GS2Downloader {
    public struct Concentration {
        public float K, U, Th, DR;
    }

    /// <summary>
    /// Flat container of probe readings and settings with no validation, so each field holds
    /// whatever the filling code assigns.
    /// </summary>
    public struct probe_status {
        public UInt32 sn;
        public string fw;
        public string probe_type;
        public float temperature_scinti;
        public float temperature_tmp112;
        public float temp_coef_gain_a;
        public float temp_coef_gain_b;
        public float temp_coef_gain_c;
        public float temp_coef_gain_d;
        public float temp_coef_offset_a;
        public float temp_coef_offset_b;
        public float temp_coef_offset_c;
        public float temp_coef_offset_d;
        public string temp_coef_gain_type;
        public string temp_coef_offset_type;
        public int vn_value;
        public int vnap_value;
        public int vbatt_value_charging;
        public int vbatt_value_discharging;
        public int phantom_alpha;
        public int phantom_alpha_set;
        public string phantom_error_code;
        public int pot_zeropole_value;
        public int pot_offset_value;
        public int pot_threshold_value;
        public int ad5446_value;
        public int pot_vn_value;
        public int used_cal;
        /// <summary>
        /// These arrays are references inside a value type, so a copied probe_status shares them
        /// with the original, and they are null until assigned.
        /// </summary>
        public int[] cal_temp1_measured;
        public int[] cal_temp2_measured;
        public int[] cal_valid;
        public float k_peak_ch;
        public float th_peak_ch;
        public float cs_peak_ch;
        public int k_peak_count;
        public int cs_peak_count;
        public int th_peak_count;
        public int k_peak_wear_level;
        public int th_peak_wear_level;
        public string stabilization;
        public int linearization;
        public string stabilization_quality;
        public string stabilization_quality_after_gdiff;
        public float gain_diff;
        public float gain_temp;
        public float gain_stab;
        public int gain_diff_timeout;
        public string filter;
    }

    /// <summary>
    /// Pairs a name with energy_from and energy_to exactly as given, so any ordering between the
    /// two bounds is left to the code that fills it.
    /// </summary>
    public struct roi_table_t {
        public int energy_from;
        public int energy_to;
        public string name;
    }
}
