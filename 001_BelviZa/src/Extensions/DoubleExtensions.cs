/*
 * Bounds a double to a range with an extension method; for example, 5.0.Clamp(0, 3) gives 3.
 */
using System;

namespace BelviZa.Extensions
{
    public static class DoubleExtensions
    {
		public static double Clamp(this double self, double min, double max)
		{
            return Math.Min(max, Math.Max(self, min));
		}
    }
}
