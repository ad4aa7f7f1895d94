/*
 * Produces a pseudo-random 15-digit ulong for use as an IMEI by scaling Random.NextDouble into a
 * ulong range, with each read of RandomImei seeding a fresh Random.
 */
using System;

namespace DeviceStorage
{
	public class ImeiGenerator
	{
		public static ulong RandomImei
		{
			get
			{
				var rnd = new Random64(new Random());
				return rnd.Next(111111111111111UL, 999999999999999UL);
			}
		}

		public class Random64
		{
			private Random _random;

			public Random64(Random random)
			{
				_random = random;
			}

			public ulong Next()
			{
				return Next(ulong.MaxValue);
			}

			public ulong Next(ulong maxValue)
			{
				return Next(0UL, maxValue);
			}

			public ulong Next(ulong minValue, ulong maxValue)
			{
				// The [0,1) fraction is scaled to the span and then shifted by minValue; for
				// example, 0.5 over 10..20 gives 15.
				return ((ulong)(_random.NextDouble() * (maxValue - minValue))) + minValue;
			}
		}
	}
}
