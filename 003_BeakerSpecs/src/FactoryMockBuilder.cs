/*
 * Produces Moq mocks of IFactory whose Create returns either a caller-supplied instance, a
 * caller-supplied function's result, or a new TService made by its parameterless constructor.
 * AsMockFactory wraps an existing object this way in one call.
 */
using System;

using Beaker.Injection;

using JetBrains.Annotations;

namespace Beaker.Specs
{
	public static class FactoryExtensions
	{
		[NotNull, Pure]
		public static IFactory<TService> AsMockFactory<TService>([NotNull] this TService instance)
			where TService : class
		{
			return new FactoryMockBuilder<TService>().ReturningInstance(instance).Build();
		}
	}

	[UsedImplicitly(ImplicitUseTargetFlags.WithInheritors)]
	public sealed class FactoryMockBuilder<TService> : MockBuilder<IFactory<TService>>
		where TService : class
	{
		private Maybe<Func<TService>> _createInstance;

		[NotNull]
		public FactoryMockBuilder<TService> ReturningInstance([NotNull] TService instance)
		{
			// The lambda captures this one instance, so every Create call on the mock returns the
			// same object.
			return WithCreateInstance(() => instance);
		}

		[NotNull]
		public FactoryMockBuilder<TService> WithCreateInstance([NotNull] Func<TService> createInstance)
		{
			// Later calls replace any creation function set earlier; only the last one reaches the
			// mock.
			_createInstance = createInstance;
			return this;
		}

		protected override void BuildMock([NotNull] Moq.Mock<IFactory<TService>> mock)
		{
			// When no function was set, the fallback calls CreateInstance, so TService needs a
			// public parameterless constructor by the time Create is invoked, not when the mock is
			// built.
			var createInstance = _createInstance.GetValueOrDefault(() => () => CreateInstance());

			// Returns takes the function itself, so Moq runs it on each Create call rather than
			// once here.
			mock.Setup(f => f.Create())
				.Returns(createInstance);
		}

		private TService CreateInstance()
		{
			return Activator.CreateInstance<TService>();
		}
	}
}
