// Stand-in for the runtime resources of a commercial report renderer (FastReport) and of the
// chart control it uses, which cannot be had here. The real class holds each assembly
// gzip-compressed; this one holds none: every entry is null, so MainForm.InitFastReportRunTime
// writes no file (its decompression fails and is swallowed) and the report views stay without
// a renderer.
namespace LORREVEX.RunTime
{
	public static class RunTimeResource
	{
		public static byte[] FastReport_Bars { get { return null; } }

		public static byte[] FastReport_Editor { get { return null; } }

		public static byte[] FastReport { get { return null; } }

		public static byte[] System_Windows_Forms_DataVisualization { get { return null; } }
	}
}
