/*
 * Supplies random test values from one Random that every Some instance shares. Numeric values come
 * either from raw random bytes over the full range or from Random.Next over a bounded range.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;

using JetBrains.Annotations;

namespace Beaker.Specs
{
	[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
	public sealed class Some
	{
		private static readonly Random Random = new Random();

		[Pure]
		public DateTime Date()
		{
			// 5 * 365 * 10 is 18250 days, so dates span about fifty years from the base date, with
			// time of day always midnight.
			var days = Random.Next(5 * 365 * 10);
			return new DateTime(1980, 1, 1).AddDays(days);
		}

		[Pure]
		public DateTime DateTime()
		{
			// 1,576,800,000 seconds still fits in an int, giving roughly fifty years with a time
			// of day.
			var seconds = Random.Next(50 * 365 * 24 * 60 * 60);
			return new DateTime(1980, 1, 1).AddSeconds(seconds);
		}

		[Pure]
		public TimeSpan Time()
		{
			var seconds = Random.Next(24 * 60 * 60);
			return TimeSpan.FromMilliseconds(seconds * 1000);
		}

		[Pure]
		public byte Byte()
		{
			var b = new byte[1];
			Random.NextBytes(b);
			return b[0];
		}

		[Pure]
		public short Int16()
		{
			var b = new byte[2];
			Random.NextBytes(b);
			return BitConverter.ToInt16(b, 0);
		}

		[Pure]
		public int Int32()
		{
			var b = new byte[4];
			Random.NextBytes(b);
			return BitConverter.ToInt32(b, 0);
		}

		[Pure]
		public int Int32(int minValue, int maxValue)
		{
			// maxValue is exclusive: Int32(0, 3) yields 0, 1 or 2.
			return Random.Next(minValue, maxValue);
		}

		[Pure]
		public long Int64()
		{
			var b = new byte[8];
			Random.NextBytes(b);
			return BitConverter.ToInt64(b, 0);
		}

		[Pure]
		public long Int64(long minValue, long maxValue = long.MaxValue)
		{
			var b = new byte[8];
			Random.NextBytes(b);

			var value = BitConverter.ToInt64(b, 0);

			// The result lies in [minValue, maxValue). Example: min 10, max 20, value -37 gives
			// -37 % 10 = -7, Abs gives 7, plus 10 gives 17.
			return Math.Abs(value % (maxValue - minValue)) + minValue;
		}

		public T Enum<T>(params T[] skip)
		{
			if (!typeof (T).IsEnum)
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "{0} is not a Enum.", typeof (T).FullName));

			// Except also collapses duplicate values, so enum members sharing one value count
			// once.
			var values = System.Enum.GetValues(typeof (T))
				.OfType<T>().Except(skip).ToArray();

			if (!values.Any())
				throw new Exception("No enum values to return.");

			// Picks an index from 0 to the count minus one.
			var value = Int32(0, values.Count());
			return values.ElementAt(value);
		}

		/// <summary>Creates random string. Note that returned string most likely will not be readable.</summary>
		public string String(int minChars = 8, int maxChars = 32)
		{
			// maxChars is exclusive, so the defaults give 8 to 31 characters.
			var count = Random.Next(minChars, maxChars);
			var buffer = new byte[count * 2];
			for (var i = 0; i < count; i++)
			{
				// Values below 0xD7FF lie under the UTF-16 surrogate range, so each one is a
				// single complete code unit.
				var value = Random.Next(0xD7FF);
				// Encoding.Unicode is little-endian UTF-16, so the high byte goes second in each
				// pair.
				buffer[i * 2 + 1] = (byte) ((value & 0xFF00) >> 8);
				buffer[i * 2 + 0] = (byte) ((value & 0x00FF) >> 0);
			}

			return Encoding.Unicode.GetString(buffer);
		}
	}
}
