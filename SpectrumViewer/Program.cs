using System;
using System.Windows.Forms;

namespace SpectrumViewer
{
	static class Program
	{
		/// <summary>
		/// The one argument is the folder whose spectrum files are listed.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.Run(new MainForm(args.Length > 0 ? args[0] : Environment.CurrentDirectory));
		}
	}
}
