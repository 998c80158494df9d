// Stand-in for the cash drawer of the device maker's library Ixnenor.RIK.BizOposLib; each action
// writes one line to standard output.
using System;

namespace Ixnenor.RIK.BizOposLib
{
	public class BizCashDrawer
	{
		private static readonly BizCashDrawer instance = new BizCashDrawer();

		public static BizCashDrawer GetInstance()
		{
			return instance;
		}

		public bool DeviceEnabled { get; private set; }

		public int ResultCode { get; private set; }

		public void Initialize()
		{
			DeviceEnabled = true;
			Report("initialized");
		}

		public void Close()
		{
			DeviceEnabled = false;
			Report("closed");
		}

		public void OpenDrawer()
		{
			Report("opened");
		}

		private void Report(string what)
		{
			ResultCode = 0;
			Console.WriteLine("CashDrawer " + what);
		}
	}
}
