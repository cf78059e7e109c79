/*
 * Checks that a Factory over a mocked IQueryContainer asks the container on each Create call
 * instead of keeping the first instance.
 */
using Beaker.Injection;
using Beaker.Specs;

using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;

namespace Beaker.Tests
{
	[TestClass]
	public class FactorySpecs : SpecsFor<Factory<object>, FactorySpecs.FactoryBuilder>
	{
		public sealed class FactoryBuilder : Builder<Factory<object>>
		{
			public readonly Mock<IQueryContainer> QueryContainer = new Mock<IQueryContainer>();

			public override Factory<object> Build()
			{
				return new Factory<object>(QueryContainer.Object);
			}
		}

		[TestMethod]
		public void CreateResolvesThroughTheQueryContainerOnEveryCall()
		{
			var queryContainer = BuildSubject.QueryContainer;
			// Returns takes a lambda, so each GetInstance call yields a new object; a fixed return
			// value would make NotBeSameAs fail even when Create resolves twice.
			queryContainer.Setup(c => c.GetInstance<object>()).Returns(() => new object());

			var first = Subject.Create();

			first.Should().NotBeNull();
			Subject.Create().Should().NotBeSameAs(first);
			queryContainer.Verify(c => c.GetInstance<object>(), Times.Exactly(2));
		}
	}
}
