// Stand-in for the dual printer of the device maker's library Ixnenor.RIK.BizOposLib: two printers
// of its own, Printer1 and Printer2.
namespace Ixnenor.RIK.BizOposLib
{
	public class BizDualPrinter
	{
		private static readonly BizDualPrinter instance = new BizDualPrinter();

		public static BizDualPrinter GetInstance()
		{
			return instance;
		}

		public BizPrinter Printer1 { get; } = new BizPrinter("Printer1");

		public BizPrinter Printer2 { get; } = new BizPrinter("Printer2");
	}
}
