/*
 * Parses the first argument into WGS84 coordinate pairs, converts each pair to S-JTSK with
 * CoordinateConverter.WGSToJtskConvert, and prints every converted value on one line joined by
 * semicolons.
 */
using System;
using System.Globalization;
using GisCore.Utils;

namespace CoordinateExample
{
	/// <summary>
	/// Converts WGS84 pairs such as "47;16.45,19;12.33" to S-JTSK, as the CoordinateConverter doc comment shows.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length == 0)
			{
				Console.WriteLine("Usage: CoordinateExample \"x;y[,x;y...]\"   (WGS84 pairs, for example \"14.4213;50.0875\")");
				return 1;
			}

			// Commas and semicolons both split, so the values alternate x, y, x, y;
			// "14.4213;50.0875" gives two items, which is one pair.
			string[] values = args[0].Split(new char[] { ',', ';' });
			double[] convValues = new double[values.Length];

			for (int i = 0; i < values.Length; i += 2)
			{
				// Invariant culture makes '.' the decimal separator, which is needed because ','
				// already separates the pairs.
				double[] pos = { double.Parse(values[i], CultureInfo.InvariantCulture), double.Parse(values[i + 1], CultureInfo.InvariantCulture) };
				double[] posConv = CoordinateConverter.WGSToJtskConvert(pos);

				convValues[i] = posConv[0];
				convValues[i + 1] = posConv[1];
			}

			Console.WriteLine(string.Join(";", Array.ConvertAll(convValues, v => v.ToString(CultureInfo.InvariantCulture))));
			return 0;
		}
	}
}
