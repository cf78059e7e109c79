/*
 * Defines the builder contract: the typed and untyped Build routes on Builder both forward to one
 * abstract Build, and each builder owns a Some instance for random test values.
 */
using JetBrains.Annotations;

namespace Beaker.Specs
{
	[PublicAPI]
	public interface IBuilder
	{
		object Build();
	}

	[PublicAPI]
	public interface IBuilder<out TSubject> : IBuilder
	{
		new TSubject Build();
	}

	[PublicAPI]
	public abstract class Builder<TSubject> : IBuilder<TSubject>
	{
		private readonly Some _some = new Some();

		protected Some Some
		{
			get { return _some; }
		}

		TSubject IBuilder<TSubject>.Build()
		{
			return Build();
		}

		object IBuilder.Build()
		{
			return Build();
		}

		public abstract TSubject Build();
	}
}
