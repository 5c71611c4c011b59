namespace SpectrumViewer
{
	/// <summary>
	/// Format of a file read by File.ReadFile: none recognised, the older one, or the newer one.
	/// </summary>
	enum FileType
	{
		FTNONE,
		FTGS1,
		FTGS2
	}
}
