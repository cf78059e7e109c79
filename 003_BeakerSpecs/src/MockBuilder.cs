/*
 * Creates a fresh Moq mock per build, passes it to the overridable BuildMock hook for setup, and
 * hands out either the configured mock or its Object.
 */
using JetBrains.Annotations;
using Moq;
using System;
using System.Diagnostics.Contracts;

namespace Beaker.Specs
{
	public abstract class MockBuilder<TMocked> : Builder<TMocked>
		where TMocked : class
	{
		public MockBuilder()
		{
			// Rejects non-interface types when the builder is constructed, before any setup runs.
			Contract.Requires<ArgumentException>(typeof(TMocked).IsInterface, "The mocked type should be an interface.");
		}

		public override TMocked Build()
		{
			return BuildMock().Object;
		}

		[NotNull]
		public Mock<TMocked> BuildMock()
		{
			var mock = new Mock<TMocked>();
			BuildMock(mock);
			return mock;
		}

		protected virtual void BuildMock([NotNull] Mock<TMocked> mock)
		{
		}
	}
}
