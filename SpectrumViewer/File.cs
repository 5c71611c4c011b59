/*
 * Loads a tab- or space-separated spectrum text file into memory and exposes its header and
 * per-record data to the viewer. ReadFile picks one of two layouts from the first line: a
 * "Device:" line is reported as FTGS2, and a "Measure:" line as FTGS1. As records are parsed it
 * fills the point, profile, date, pnote, sp_resolutions and spectrums lists, and counts finished
 * spectra in points. The indexed accessors read straight from those lists, so callers should call
 * ReadFile and check its result first. ActualDisplayedIndex and the two zoom properties only hold
 * display state for the caller.
 */
using System;
using System.IO;	
using System.Collections.Generic;
using System.Globalization;

namespace SpectrumViewer
{
	class File
	{
		/// <summary>
		/// Static, so it is shared by every File instance, and each constructor call replaces it.
		/// </summary>
		static NumberFormatInfo ni;
		private string filename;
		private string locality;
		private string note;
		private int measTime;				   // min
		private int type;					   // 0 - Point, 1 - Profile, 2 - Borehole, 3 - Continous
		/// <summary>
		/// Counts only records whose spectrum block was read, so it matches spectrums.Count.
		/// </summary>
		private int points;
		private int hZoom, vZoom;
		/// <summary>
		/// A new array is made for each record, so the arrays stored in spectrums never share
		/// storage.
		/// </summary>
		private float[] spectrum;
		private List<float[]> spectrums;
		private List<float> point;
        private List<int> profile;
        private List<DateTime> date;
		private List<string> pnote;
        private List<int> sp_resolutions;
		private int actIndex;

		public File()
		{
			// A copy of the installed culture with '.' forced as the decimal separator, so values
			// such as 12.5 parse the same under any system locale.
			ni = (NumberFormatInfo)CultureInfo.InstalledUICulture.NumberFormat.Clone();
			ni.NumberDecimalSeparator = ".";

			spectrums = new List<float[]>();
			point = new List<float>();
            profile = new List<int>();
            date = new List<DateTime>();
			pnote = new List<string>();
			hZoom = 1;
			vZoom = 1;
            sp_resolutions = new List<int>();
		}

		/// <summary>
		/// Returns true and sets ft only when a layout is recognized and its header checks pass. On
		/// false, ft is FTNONE and the lists may already be cleared.
		/// </summary>
		public bool ReadFile(string file, out FileType ft)
		{
			// Keeps the text after the last backslash: a path ending in \data\a.txt gives a.txt,
			// and a name with no backslash is kept whole because LastIndexOf returns -1.
			filename = file.Substring(file.LastIndexOf('\\') + 1);
			string readLine;
			// The file is read whole and closed at once, so a refused or broken file is not left
			// open.
			StreamReader reader = new StreamReader(new MemoryStream(System.IO.File.ReadAllBytes(file)));

			// Cleared on every call so that loading a second file does not append to the first
			// one's data.
			points = 0;
			spectrums.Clear();
			point.Clear();
            profile.Clear();
			date.Clear();
			pnote.Clear();
            sp_resolutions.Clear();

			readLine = reader.ReadLine();
			ft = FileType.FTNONE;

			//...........determing the file format
			if (readLine.Contains("Device:"))
			{                   
				//............file: Region gsFormat
				readLine = reader.ReadLine();
				// The measure line sets type from the first keyword found, checked in the order
				// Point, Profile, Borehole, Continous.
				if (!readLine.Contains("Measure:"))
				{
					return false;
				}

				if (readLine.Contains("Point"))
					type = 0;
				else if (readLine.Contains("Profile"))
					type = 1;
				else if (readLine.Contains("Borehole"))
					type = 2;
				else if (readLine.Contains("Continous"))
					type = 3;
				else
				{
					return false;
				}

				readLine = reader.ReadLine();
				// The value is taken after the last tab; a line with no tab is kept whole.
				locality = readLine.Substring(readLine.LastIndexOf('\t') + 1);
				readLine = reader.ReadLine();
				note = readLine.Substring(readLine.LastIndexOf('\t') + 1);
				readLine = reader.ReadLine();						   
				// The number is read from after the last tab, with a length of lastSpace minus
				// lastTab. With the tab at 5 and the last space at 8, it takes three characters:
				// the digits plus a trailing space, which int.Parse accepts.
				measTime = int.Parse(readLine.Substring(readLine.LastIndexOf('\t') + 1, readLine.LastIndexOf(' ') - readLine.LastIndexOf('\t')), ni);
				reader.ReadLine();						   

				while (!reader.EndOfStream)
				{
					readLine = reader.ReadLine();

					// Blank lines between records are skipped before a record header is looked
					// for.
					if (readLine.Length == 0)
					{
						continue;
					}
					// The record header gives the position value after its last tab, or after its
					// last space on lines without tabs. For profile and borehole records, the next
					// line adds an integer to profile.
					switch (type)
					{
						case 0:
							if (readLine.Contains("Point:"))
							{
								if (readLine.Contains("\t"))
								{
									point.Add(float.Parse(readLine.Substring(readLine.LastIndexOf('\t') + 1), ni));
								}
								else point.Add(float.Parse(readLine.Substring(readLine.LastIndexOf(' ') + 1), ni));
							}
							break;

						case 1:
							if (readLine.Contains("Station:"))
							{
								if (readLine.Contains("\t"))
								{
									point.Add(float.Parse(readLine.Substring(readLine.LastIndexOf('\t') + 1), ni));
									readLine = reader.ReadLine();
									profile.Add(int.Parse(readLine.Substring(readLine.LastIndexOf('\t') + 1), ni));
								}
								else
								{
									point.Add(float.Parse(readLine.Substring(readLine.LastIndexOf(' ') + 1), ni));
									readLine = reader.ReadLine();
									profile.Add(int.Parse(readLine.Substring(readLine.LastIndexOf(' ') + 1), ni));
								}
							}
							break;

						case 2:
							if (readLine.Contains("Depth:"))
							{
								if (readLine.Contains("\t"))
								{
									point.Add(float.Parse(readLine.Substring(readLine.LastIndexOf('\t') + 1), ni));
									readLine = reader.ReadLine();
									profile.Add(int.Parse(readLine.Substring(readLine.LastIndexOf('\t') + 1), ni));
								}
								else
								{
									point.Add(float.Parse(readLine.Substring(readLine.LastIndexOf(' ') + 1), ni));
									readLine = reader.ReadLine();
									profile.Add(int.Parse(readLine.Substring(readLine.LastIndexOf(' ') + 1), ni));
								}
							}
							break;

						case 3:
							if (readLine.Contains("Point:"))
							{
								if (readLine.Contains("\t"))
								{
									point.Add(float.Parse(readLine.Substring(readLine.LastIndexOf('\t') + 1), ni));
								}
								else
									point.Add(float.Parse(readLine.Substring(readLine.LastIndexOf(' ') + 1), ni));
							}
							break;

					}

					// Date is cut after the first tab or space, not the last one, so a date and
					// time separated by a space stay together.
					readLine = reader.ReadLine(); 

					if (readLine.Contains("Date:") || readLine.Contains("Note:"))
					{
						if (readLine.Contains("Date:"))
						{
							if (readLine.Contains("\t"))
							{
								date.Add(DateTime.Parse(readLine.Substring(readLine.IndexOf('\t')+1), ni));
							}
							else date.Add(DateTime.Parse(readLine.Substring(readLine.IndexOf(' ')+1), ni));
							readLine = reader.ReadLine();
						}
						if (readLine.Contains("Note:"))
						{
							if (readLine.Contains("\t"))
							{
								pnote.Add(readLine.Substring(readLine.LastIndexOf('\t') + 1));
							}
							else pnote.Add(readLine.Substring(readLine.LastIndexOf(' ') + 1));
							readLine = reader.ReadLine();

							//...............................................reading spectrum..........
							if (readLine.Contains("Spectrum["))
							{
								ushort data;
								// The channel count is read between the last '[' and ']'. In
								// "Spectrum[1024]:" they are at 8 and 13, giving a length of 4 and
								// the text "1024". Counts above 65535 fail to parse as ushort.
								int len = readLine.LastIndexOf(']') - readLine.LastIndexOf('[') - 1;
								data = ushort.Parse(readLine.Substring(readLine.LastIndexOf('[')+1, len), ni);

                                sp_resolutions.Add(data);

                                spectrum = new float[data];

								// Each following line is one channel, taken after its last tab. If
								// the file ends early, the remaining channels stay 0.
								for (int i = 0; i < data; i++)
								{
									if (!reader.EndOfStream)
									{
										readLine = reader.ReadLine();
										spectrum[i] = float.Parse(readLine.Substring(readLine.LastIndexOf('\t') + 1), ni);
									}
								}
								spectrums.Add(spectrum);
								points++;
								reader.ReadLine();				// for empty line	
							}									   
						}
					}
				}
				reader.Close();
				ft = FileType.FTGS2;
				return true;
			}

			//............file: GammaSurfer gsFormat
			if (readLine.Contains("Measure:"))
			{
				// This layout puts the measure line first, then requires Locality, then a note and
				// a time line, then the Calibration and Stabilization lines.
				if (readLine.Contains("Point"))
					type = 0;
				else if (readLine.Contains("Profile"))
					type = 1;
				else if (readLine.Contains("Borehole"))
					type = 2;
				else if (readLine.Contains("Continous"))
					type = 3;
				else
				{
					return false;
				}


				readLine = reader.ReadLine();
				if (!readLine.Contains("Locality:"))
				{
					return false;
				}
				locality = readLine.Substring(readLine.LastIndexOf('\t') + 1);					 
				readLine = reader.ReadLine();
				note = readLine.Substring(readLine.LastIndexOf('\t') + 1);

				readLine = reader.ReadLine();
				measTime = int.Parse(readLine.Substring(readLine.LastIndexOf('\t') + 1, readLine.LastIndexOf(' ') - readLine.LastIndexOf('\t')), ni);

				readLine = reader.ReadLine();
				if (!readLine.Contains("Calibration:"))
				{
					return false;
				}
				readLine = reader.ReadLine();
				if (!readLine.Contains("Stabilization:"))
				{
					return false;
				}

				reader.ReadLine();							// for empty row

				//...............................................reading measure
				while (!reader.EndOfStream)
				{
					readLine = reader.ReadLine();

					if (readLine.Length == 0)
					{
						continue;
					}

					// DateTime.MinValue is added for each non-blank line read here, because this
					// layout's date line is skipped unread below.
					date.Add(DateTime.MinValue);

					switch (type)
					{
						case 0:
							if (readLine.Contains("Point:"))
							{
								//older formula did not used tabulator
								if (readLine.Contains("\t"))
								{
									point.Add(float.Parse(readLine.Substring(readLine.IndexOf('\t') + 1), ni));
								}
								else
								{
									point.Add(float.Parse(readLine.Substring(readLine.LastIndexOf(' ') + 1), ni));
								}
							}
							break;

						case 1:
							if (readLine.Contains("Station:"))
							{
								if (readLine.Contains("\t"))
								{
									point.Add(float.Parse(readLine.Substring(readLine.LastIndexOf('\t') + 1), ni));
									readLine = reader.ReadLine();
									profile.Add(int.Parse(readLine.Substring(readLine.LastIndexOf('\t') + 1), ni));
								}
								else
								{
									point.Add(float.Parse(readLine.Substring(readLine.LastIndexOf(' ') + 1), ni));
									readLine = reader.ReadLine();
									profile.Add(int.Parse(readLine.Substring(readLine.LastIndexOf(' ') + 1), ni));
								}
							}
							break;

						case 2:
							if (readLine.Contains("Depth:"))
							{
								if (readLine.Contains("\t"))
								{
									point.Add(float.Parse(readLine.Substring(readLine.LastIndexOf('\t') + 1), ni));
									readLine = reader.ReadLine();
									profile.Add(int.Parse(readLine.Substring(readLine.LastIndexOf('\t') + 1), ni));
								}
								else
								{
									point.Add(float.Parse(readLine.Substring(readLine.LastIndexOf(' ') + 1), ni));
									readLine = reader.ReadLine();
									profile.Add(int.Parse(readLine.Substring(readLine.LastIndexOf(' ') + 1), ni));
								}
							}
							break;

						case 3:
							if (readLine.Contains("Point:"))
							{
								if (readLine.Contains("\t"))
								{
									point.Add(float.Parse(readLine.Substring(readLine.LastIndexOf('\t') + 1), ni));
								}
								else
									point.Add(float.Parse(readLine.Substring(readLine.LastIndexOf(' ') + 1), ni));
							}
							break;

					}

					// The two lines after the position lines are skipped unread, and the third is
					// expected to be the Note line.
					reader.ReadLine();						
                    reader.ReadLine();						
					readLine = reader.ReadLine();				

					if (readLine.Contains("Note:"))
					{
						if (readLine.Contains("\t"))
						{
							pnote.Add(readLine.Substring(readLine.LastIndexOf('\t') + 1));
						}
						else pnote.Add(readLine.Substring(readLine.LastIndexOf(' ') + 1));
						readLine = reader.ReadLine();

						//...............................................reading spectrum..........
						if (readLine.Contains("Spectrum[512]:"))
						{
							short data = 512;
                            sp_resolutions.Add(512);

							spectrum = new float[data];

							// The file supplies 256 values, and each one is written into two
							// adjacent channels. For example, i = 2 fills channels 4 and 5, so the
							// array has 512 entries like an FTGS2 spectrum.
							for (int i = 0; i < (data/2); i++)
							{
								if (!reader.EndOfStream)
								{
									readLine = reader.ReadLine();
									spectrum[i*2] = float.Parse(readLine.Substring(readLine.LastIndexOf('\t') + 1), ni);
									spectrum[(i*2)+1] = spectrum[i*2];
								}
							}
							
							spectrums.Add(spectrum);
							points++;
							reader.ReadLine();				   // for empty line	
						}
					}

				}
				reader.Close();
				ft = FileType.FTGS1;
				return true;
			}											 
			// Reached when the first line contains neither "Device:" nor "Measure:".
			return false;			
		}

		public string Filename
		{
			get { return filename; }
		}

		public string Locality
		{
			get { return locality; }
		}

		public string Note
		{
			get { return note; }
		}

		public int MeasTime
		{
			get { return measTime; }
		}

		public int Type
		{
			get { return type; }
		}

		public int Points
		{
			get { return points; }
		}

		public DateTime Date(int index)
		{
			return date[index];
		}
		
		public float Point(int index)
		{
			return point[index];
		}

		/// <summary>
		/// Returns the stored array itself, so any change the caller makes alters this File's data.
		/// </summary>
		public float[] Spectrum(int index)
		{
			return spectrums[index];
		}

        /// <summary>
        /// Gives the channel count of the spectrum at the same index, which is always 512 for FTGS1
        /// files.
        /// </summary>
        public int SP_resolution(int index)
        {
            return sp_resolutions[index];
        }

        /// <summary>
        /// Filled only for profile and borehole files.
        /// </summary>
        public int Profile(int index)
        {
            return profile[index];
        }

		public string PNote(int index)
		{
			return pnote[index];
		}

		/// <summary>
		/// Not checked against Points; callers must keep it in range before indexing with it.
		/// </summary>
		public int ActualDisplayedIndex
		{
			get { return actIndex; }
			set { actIndex = value; }
		}

		/// <summary>
		/// Starts at 1 and is stored without any range check.
		/// </summary>
		public int HorizontalZoom
		{
			get { return hZoom; }
			set { hZoom = value; }
		}

		public int VerticalZoom
		{
			get { return vZoom; }
			set { vZoom = value; }
		}
	}
}
