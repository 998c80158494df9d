// Stand-in for the weighing scale of the device maker's library Ixnenor.RIK.BizOposLib. The gross
// weight on the platter, in kg, is read from BIZSCALE_WEIGHT each time it is needed (0 when unset);
// each action writes one line to standard output.
using System;
using System.Globalization;

namespace Ixnenor.RIK.BizOposLib
{
	public class BizScale
	{
		private const decimal Capacity = 15m;
		private static readonly BizScale instance = new BizScale();
		private decimal zero;
		private int tare;
		private int priceCalculationMode;

		public static BizScale GetInstance()
		{
			return instance;
		}

		public bool IsInit { get; private set; }

		public int ResultCode { get; private set; }

		/// <summary>The tare in thousandths of a kg.</summary>
		public int Tare
		{
			set
			{
				tare = value;
				Report("tare set to " + tare);
			}
		}

		public void Initilize()
		{
			IsInit = true;
			Report("initialized");
		}

		public void Close()
		{
			IsInit = false;
			Report("closed");
		}

		public void ZeroScale()
		{
			zero = GrossWeight();
			Report("zeroed at " + zero + " kg");
		}

		public decimal GetCurrentTare()
		{
			return tare / 1000m;
		}

		public decimal GetCurrentWeight()
		{
			return GrossWeight() - zero - GetCurrentTare();
		}

		/// <summary>7 over capacity, 6 below zero, else 0.</summary>
		public int GetCurrentScaleState()
		{
			if (GrossWeight() > Capacity)
			{
				return 7;
			}
			return GetCurrentWeight() < 0 ? 6 : 0;
		}

		public unsafe void GetCurrentWeightAndState(double* weight, int* state)
		{
			*weight = (double)GetCurrentWeight();
			*state = GetCurrentScaleState();
		}

		public void SetPriceCalculationMode(int mode)
		{
			priceCalculationMode = mode;
			Report("price calculation mode " + priceCalculationMode);
		}

		private static decimal GrossWeight()
		{
			string weight = Environment.GetEnvironmentVariable("BIZSCALE_WEIGHT");
			return string.IsNullOrEmpty(weight) ? 0m : decimal.Parse(weight, CultureInfo.InvariantCulture);
		}

		private void Report(string what)
		{
			ResultCode = 0;
			Console.WriteLine("Scale " + what);
		}
	}
}
