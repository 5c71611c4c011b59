/*
 * Projects latitude and longitude in degrees onto a chosen ellipsoid, giving UTM northing and
 * easting, or UPS coordinates when the point lies outside the UTM band, and parses coordinate text
 * into signed decimal degrees. The two-argument LatLon_To_UTM picks a zone with LatLon_To_zoneNo,
 * which returns -1 outside 80°S to 84°N, and passes it to the three-argument overload. That
 * overload treats -1 as the polar case and otherwise uses Longitude_of_Origin to measure longitude
 * from the zone's central meridian. Ellipsoid_Name_index is the shared state the projection reads,
 * selecting one entry from each ellipsoid table, and results come back as a two-element array
 * ordered northing then easting.
 */
using System;
using System.Linq;
using System.Globalization;

namespace GS2Downloader {
    public class UTM {
        /// <summary>
        /// Semi-major axis lengths in metres, read as a in LatLon_To_UTM; entry i must describe the
        /// same ellipsoid as entry i of ellipsoid_inv_f.
        /// </summary>
        private double[] ellipsoid_a = new double[] {6377563.396,6378160,6378160,6378135,6377397.155,6377483.865,  
	                    6377492.0176,6378293.645208759 ,6378206.4,6378450.047548896,	
	                    6378249.145,6378306.3696,6378249.145,6378249.145,	        
	                    6378249.2,6378300.789,6377019.27,6377276.345,	            
                        6377298.556,6377299.151,6377295.664,6377276.345,	        
                        6377298.556,6377304.063,6377301.243,6377304.063,	        
                        6377295.664,6377309.613,6377298.556,6378150,	        
                        6378155,6378160,6378160,6378137,6378388,6378388,	        
                        6378200,6378270,6378160,6378388,6378245,6377340.189,	    
                        6377304.063,6378155,6378145,6376523,	            
                        6378160,6378298.3,6378300,6378165,6378145,6378135,	        
                        6378137,6378140};

        /// <summary>
        /// Inverse flattenings for the same ellipsoids in the same order as ellipsoid_a; the
        /// projection uses the reciprocal as the flattening f.
        /// </summary>
        private double[] ellipsoid_inv_f = new double[] {299.3249646,298.249997276158 ,298.25 ,298.257 ,299.1528128,  
	                    299.1528128,299.1528 , 	           
                        294.260676369265, 294.978698213898  ,	
                        294.978697164675 ,293.465  ,	
                        293.466307655636 ,293.465 ,	
                        293.4663077 ,293.4660212936270 , 	
                        293.466 ,300  ,300.8017  , 	
                        300.8017 ,300.8017255 , 	
                        300.8017,300.801698010257 , 	
                        300.8016957308530 ,300.8017  ,	
                        300.8016947773540 , 	
                        300.801700097124  ,300.8017012030900 , 	
                        300.8158952232340 ,300.8017  ,298.3 ,	
                        298.2999932652670 , 	
                        298.247167427 ,298.25  ,298.2572221010000 ,	
                        296.959263  ,297  ,298.3 , 	
                        296.9999939932040 ,298.2469988070380 , 	
                        297 ,298.3  ,299.3249654635290 ,	
                        300.8017  ,298.3  ,298.25  ,	
                        308.64099710,	298.2499972761580 ,	
                        294.73  ,296 ,298.3  ,298.25, 	
                        298.2599997755320  ,	298.2572235630000,	
                        298.257};



        private const double k0 = 0.9996;                              /* scale factor along the central meridian      */

        /// <summary>
        /// Used only in the polar (UPS) branch, in place of k0.
        /// </summary>
        private const double k0_ups = 0.994;                           /* scale factor for UPS                      */

        public int Ellipsoid_Name_index = 52;        /* ellipsoid name index - default WGS84 (52) */
        public int UTM_zone_No = int.MaxValue;                   /* UTM zone number */

        /// <summary>
        /// Gives a zone's central meridian in degrees at 6° per zone counting from -180: zone 32
        /// gives 31*6+3-180 = 9 and zone 1 gives -177. An input of -1 returns -1 unchanged.
        /// </summary>
        public double Longitude_of_Origin(int zoneNo)
        {
            if (zoneNo == -1)
            {
                return -1;
            }
            else
            {
                return (zoneNo - 1) * 6 + 3 - 180;                   /* longitude of origin of zone */
            }
        }

        /// <summary>
        /// Latitudes above 84 or below -80 yield -1, which LatLon_To_UTM reads as a request for the
        /// polar projection.
        /// </summary>
        public int LatLon_To_zoneNo(double Lat, double Lon)
        {
            if (Lat > 84 || Lat < -80)
            {
                return -1;
            }
            else
            {
                int standard_zone;

                // Zones are 6° wide counting east from -180: Lon = 10 gives ceil(190/6) =
                // ceil(31.67) = 32.
                standard_zone = (int)Math.Ceiling((180 + Lon) / 6);

                // On an exact boundary the ceiling lands on the western zone, so the point is
                // moved east: Lon = 12 gives ceil(192/6) = 32 and 32*6-180 = 12, so zone 33; Lon =
                // -180 gives 0 and becomes zone 1.
                if (standard_zone * 6 - 180 == Lon)  /*Conditions on the zone boundaries also have to be checked*/
                    standard_zone += 1;
                // With origin 9, the test 9 - Lon <= 6 means Lon >= 3, so between 56° and 64°
                // latitude the eastern part of zone 31 (3° up to 6°) is moved into zone 32.
                if (Lat >= 56.0 && Lat <= 64.0 && Longitude_of_Origin(32) - Lon <= 6 && standard_zone == 31)	/* special zone for S. Norway */
                    standard_zone = 32;

                /* Special zones for Svalbard */
                if (Lat >= 72.0 && Lat <= 84.0)
                {
                    // Between 72° and 84° zones 32, 34 and 36 are not used: each is split at its
                    // central meridian, so a zone-32 point west of 9° goes to 31 and one at or
                    // east of 9° goes to 33. The checks run in order, but no new value matches a
                    // later test, so each point is reassigned at most once.
                    if (standard_zone == 32)
                    {
                        if (Lon - Longitude_of_Origin(32) < 0)
                            standard_zone = 31;
                        else
                            standard_zone = 33;
                    }
                    if (standard_zone == 34)
                    {
                        if (Lon - Longitude_of_Origin(34) < 0)
                            standard_zone = 33;
                        else
                            standard_zone = 35;
                    }
                    if (standard_zone == 36)
                    {
                        if (Lon - Longitude_of_Origin(36) < 0)
                            standard_zone = 35;
                        else
                            standard_zone = 37;
                    }
                }

                return standard_zone;
            }
        }

        /// <summary>
        /// Returns {northing, easting} in metres. A zoneNo of -1 selects UPS, and any other value
        /// is taken as the UTM zone without checking that it contains the point.
        /// </summary>
        public double[] LatLon_To_UTM(double Lat, double Lon, int zoneNo)
        {
            double lat_rad, lon_rad;
            double[] utm_coords;
            utm_coords = new double[] { -1, -1 };

            // Ellipsoid_Name_index selects matching entries in ellipsoid_a and ellipsoid_inv_f, so
            // both arrays must stay in the same order and the index must lie within them.
            double a = ellipsoid_a[Ellipsoid_Name_index];

            /* convert flattening to eccentricity squared */
            double f = 1 / ellipsoid_inv_f[Ellipsoid_Name_index];      /* flattening factor */
            double ff = f * (2 - f);

            lon_rad = Lon * Math.PI / 180.0;
            // lat_rad is assigned inside this call, and coslat and sinlat are taken before the
            // south-pole branch negates lat_rad.
            double coslat = Math.Cos(lat_rad = Lat * Math.PI / 180.0);
            double sinlat = Math.Sin(lat_rad);

            // Any point exactly on the equator or the prime meridian stops here, after the trig
            // values but before any projection, with the {-1, -1} placeholder.
            if (Lat == 0 || Lon == 0)
            {
                return utm_coords;
            }

            if (zoneNo == -1)
            {
                /* Use Universal Polar Stereographic (UPS) projection */
                if (lat_rad < 0.0)
                {
                    /* south pole */
                    lat_rad = -lat_rad;   /* must use the same formulas, but for -latitude */
                    sinlat = -sinlat;       /* so reverse this sign as well ... coslat unchanged */
                }
                // s1 is the first eccentricity e, the square root of ff.
                double s1 = Math.Sqrt(ff);
                double mc = 2 * a / Math.Pow((1 - ff), 0.5) * Math.Pow((1 - s1) / (1 + s1), (s1 / 2));
                // tan here is the radial distance from the pole in the projection plane, scaled by
                // k0_ups, not a tangent value.
                double tan = k0_ups * mc * Math.Pow((1 + s1 * sinlat) / (1 - s1 * sinlat), (s1 / 2))
                    * Math.Tan(Math.PI / 4 - lat_rad / 2);

                // Both poles use a 2,000,000 m false origin; only the sign of the northing term
                // differs between hemispheres, and the longitude is used unshifted.
                if (Lat > 0)
                {
                    utm_coords[0] = (2000000.0 - tan * Math.Cos(lon_rad));
                }
                else
                {
                    utm_coords[0] = (2000000.0 + tan * Math.Cos(lon_rad));
                }
                utm_coords[1] = (2000000.0 + tan * Math.Sin(lon_rad));

                return utm_coords;
            }
            else
            {
                // From here lon_rad is the offset from the zone's central meridian: Lon = 10 in
                // zone 32 gives 10 - 9 = 1°, about 0.01745 rad, which keeps the power series below
                // small.
                lon_rad -= (Longitude_of_Origin(zoneNo)) * Math.PI / 180.0;
            }
            double ESq1, ESq2, ESq3, ESq4;
            double n1, n2, n3, n4, n5;
            double coslat2, coslat4, coslat6, coslat8;
            double sinlat2, sinlat4, sinlat6;
            double tanlat2, tanlat4, tanlat6;
            double N, NN1, NN2, NN3, NN4, NN5;	// metric formulation
            double M, MM0, MM1, MM2, MM3, MM4, MM5, MM6, MM7;
            /* second eccentricity squared and its powers */
            ESq1 = ff / (1 - ff);
            ESq2 = ESq1 * ESq1; ESq3 = ESq2 * ESq1; ESq4 = ESq3 * ESq1;
            /* third flattening and its powers */
            n1 = f / (2 - f);
            n2 = n1 * n1; n3 = n2 * n1; n4 = n3 * n1; n5 = n4 * n1;
            /* positions */
            coslat2 = coslat * coslat; coslat4 = coslat2 * coslat2; coslat6 = coslat4 * coslat2; coslat8 = coslat6 * coslat2;
            sinlat2 = sinlat * sinlat; sinlat4 = sinlat2 * sinlat2; sinlat6 = sinlat4 * sinlat2;
            tanlat2 = sinlat2 / coslat2;
            tanlat4 = sinlat4 / coslat4;
            tanlat6 = sinlat6 / coslat6;
            /* radius of curvature in the prime vertical */ N = a * (1 - ff) / Math.Pow(1 - ff * sinlat2, 1.5) * (1 + ESq1 * coslat2);
            // NN1 to NN5 are the coefficients of the meridian-arc series in powers of the third
            // flattening n1, each scaled by a; M combines them with sines of 2, 4, 6 and 8 times
            // the latitude.
            NN1 = a * (1 - n1 + (5.0 / 4.0) * (n2 - n3) + (81.0 / 64.0) * (n4 - n5));
            NN2 = (3.0 / 2.0) * a * (n1 - n2 + (7.0 / 8.0) * (n3 - n4) + (55.0 / 64.0) * n5);
            NN3 = (15.0 / 16.0) * a * (n2 - n3 + (3.0 / 4.0) * (n4 - n5));
            NN4 = (35.0 / 48.0) * a * (n3 - n4 + (11.0 / 16.0) * n5);
            NN5 = (315.0 / 512.0) * a * (n4 - n5);
            /* arc length along the meridian */ M = (NN1 * lat_rad - NN2 * Math.Sin(2.0 * lat_rad) + NN3 * Math.Sin(4.0 * lat_rad) - NN4 * Math.Sin(6.0 * lat_rad) + NN5 * Math.Sin(8.0 * lat_rad)) * k0;
            // MM0 to MM3 multiply the even powers 2, 4, 6 and 8 of the longitude offset and build
            // the northing; MM4 to MM7 multiply the odd powers 1, 3, 5 and 7 and build the
            // easting. All of them carry N and k0.
            MM0 = N * sinlat * coslat * k0 / 2.0;
            MM1 = N * sinlat * coslat2 * coslat * k0 / 24.0 * (5.0 - tanlat2 + 9.0 * ESq1 * coslat2 + 4.0 * ESq2 * coslat4);
            MM2 = N * sinlat * coslat4 * coslat * k0 / 720.0 * (61.0 - 58.0 * tanlat2 + tanlat4 + 270.0 * ESq1 * coslat2 - 330.0 * tanlat2 * ESq1 * coslat2 + 445.0 * ESq2 * coslat4 + 324.0 * ESq3 * coslat6 - 680.0 * tanlat2 * ESq2 * coslat4 + 88.0 * ESq4 * coslat8 - 600.0 * tanlat2 * ESq3 * coslat6 - 192.0 * tanlat2 * ESq4 * coslat8);
            MM3 = N * sinlat * coslat6 * coslat * k0 / 40320.0 * (1385.0 - 3111.0 * tanlat2 + 543.0 * tanlat4 - tanlat6);
            MM4 = N * coslat * k0;
            MM5 = N * coslat2 * coslat * k0 / 6.0 * (1.0 - tanlat2 + ESq1 * coslat2);
            MM6 = N * coslat4 * coslat * k0 / 120.0 * (5.0 - 18.0 * tanlat2 + tanlat4 + 14.0 * ESq1 * coslat2 - 58.0 * tanlat2 * ESq1 * coslat2 + 13.0 * ESq2 * coslat4 + 4.0 * ESq3 * coslat6 - 64.0 * tanlat2 * ESq2 * coslat4 - 24.0 * tanlat2 * ESq3 * coslat6);
            MM7 = N * coslat6 * coslat * k0 / 5040.0 * (61.0 - 479.0 * tanlat2 + 179.0 * tanlat4 - tanlat6);
            /* Northing   */ utm_coords[0] = M + Math.Pow(lon_rad, 2) * MM0 + Math.Pow(lon_rad, 4) * MM1 + Math.Pow(lon_rad, 6) * MM2 + Math.Pow(lon_rad, 8) * MM3;
            /* Easting    */ utm_coords[1] = 500000.0 + lon_rad * MM4 + Math.Pow(lon_rad, 3) * MM5 + Math.Pow(lon_rad, 5) * MM6 + Math.Pow(lon_rad, 7) * MM7;

            // South of the equator M is negative, so a 10,000,000 m false northing is added to
            // keep northings positive.
            if (utm_coords[0] < 0)
            {
                utm_coords[0] += 10000000;
            }

            return utm_coords;
        }

        /// <summary>
        /// Convenience overload: the zone comes from LatLon_To_zoneNo, so latitudes outside -80 to
        /// 84 take the UPS branch.
        /// </summary>
        public double[] LatLon_To_UTM(double Lat, double Lon)
        {
            return LatLon_To_UTM(Lat, Lon, LatLon_To_zoneNo(Lat, Lon));
        }

        /// <summary>
        /// Returns signed decimal degrees, negative when the text contains a west or south letter;
        /// an empty string gives 0. gs2k_format selects between a degree-sign text form and a
        /// packed degrees-and-minutes form.
        /// </summary>
        public double LatLon_To_Deg(string coords, bool gs2k_format)
        {
            if (coords == "")
            {
                return 0;
            }

            if (!gs2k_format)
            {
                // A new NumberFormatInfo with '.' as separator makes parsing independent of the
                // current culture.
                NumberFormatInfo nfi = new NumberFormatInfo();
                nfi.NumberDecimalSeparator = ".";

                int deg;
                // Degrees are the text before '°', and deg stays 0 if TryParse fails. This branch
                // has no try/catch, so text lacking '°' or the apostrophe makes Substring or
                // Double.Parse throw to the caller.
                int.TryParse(coords.Substring(0, coords.IndexOf('°')), out deg);

                // Minutes are the text between '°' and the apostrophe: "48°30.5'N" gives deg 48
                // and min 30.5, so 48 + 30.5/60 = 48.50833.
                double min = Double.Parse(coords.Substring(coords.IndexOf('°') + 1, coords.IndexOf("'") - coords.IndexOf('°') - 1), nfi);

                // Only uppercase W and S are tested in this branch.
                if (coords.Contains("W") || coords.Contains("S"))
                {
                    return -1 * (deg + (min / 60));
                }
                else
                {
                    return deg + (min / 60);
                }
            }
            else
            {
                // Strings of five characters or fewer, a dot before position 4 (including no dot
                // at all), or any parse exception all give 0.
                if (coords.Length > 5)
                {
                    try
                    {
                        int index = coords.IndexOf('.');

                        if (index < 4)
                        {
                            return 0;
                        }

                        NumberFormatInfo nfi = new NumberFormatInfo();
                        nfi.NumberDecimalSeparator = ".";

                        // The two digits before the dot are minutes and everything before them is
                        // degrees: "4830.5000N" has the dot at 4, so degrees come from "48";
                        // "01230.5000E" has it at 5, so degrees come from "012" = 12.
                        double dec = Double.Parse(coords.Substring(0, index - 2), nfi);

                        // The minute substring starts two before the dot with length Length -
                        // index + 1, which drops one trailing character: for "4830.5000N" (length
                        // 10) it is "30.5000", giving 48 + 30.5/60 = 48.50833.
                        dec = dec + Double.Parse(coords.Substring(index - 2, coords.Length - index + 1), nfi) / 60;


                        // Unlike the other branch, lowercase w and s also negate the result.
                        if (coords.Contains("W") || coords.Contains("S") || coords.Contains("w") || coords.Contains("s"))
                        {
                            dec = -dec;
                        }

                        return dec;
                    }
                    catch
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
        }
    }
}
