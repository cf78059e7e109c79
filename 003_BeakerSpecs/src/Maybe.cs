using System;

namespace Beaker
{
	/// <summary>
	/// A value that may be absent; the default instance holds none.
	/// </summary>
	internal struct Maybe<T>
	{
		private readonly bool _hasValue;
		private readonly T _value;

		private Maybe(T value)
		{
			_hasValue = true;
			_value = value;
		}

		public static implicit operator Maybe<T>(T value)
		{
			return new Maybe<T>(value);
		}

		/// <summary>
		/// Returns the value, or the result of <paramref name="getDefault"/> when there is none.
		/// </summary>
		public T GetValueOrDefault(Func<T> getDefault)
		{
			return _hasValue ? _value : getDefault();
		}
	}
}
