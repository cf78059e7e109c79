/*
 * Specifies the Beaker.Specs test helpers: the lazy subject building of SpecsFor with its hooks
 * and cleanup check, Builder and MockBuilder, FactoryMockBuilder and AsMockFactory, the property
 * lookups of Reflect, and the random values of Some. Sample, Color, GreeterBuilder and
 * SampleBuilder are fixtures for these tests. SampleBuilder records every Build call, so a test
 * can count how often SpecsFor built the subject.
 */
using System;
using System.Collections.Generic;

using Beaker.Injection;
using Beaker.Specs;

using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;

namespace Beaker.Tests
{
	public interface IGreeter
	{
		string Greet(string name);
	}

	public sealed class Sample
	{
		public int Field;

		public int Id { get; set; }
	}

	public enum Color
	{
		Red,
		Green,
		Blue
	}

	public sealed class GreeterBuilder : MockBuilder<IGreeter>
	{
		protected override void BuildMock(Mock<IGreeter> mock)
		{
			// Returns<string> passes the call's argument to the lambda, so Greet("Ann") yields
			// "Hello Ann".
			mock.Setup(g => g.Greet(It.IsAny<string>())).Returns<string>(name => "Hello " + name);
		}
	}

	public sealed class SampleBuilder : Builder<Sample>
	{
		/// <summary>
		/// Each Build appends to Calls, so a test can check the subject was built exactly once.
		/// </summary>
		public readonly List<string> Calls = new List<string>();
		public int Id;

		public override Sample Build()
		{
			Calls.Add("Build");
			return new Sample { Id = Id };
		}
	}

	[TestClass]
	public class SpecsForSpecs : SpecsFor<Sample, SampleBuilder>
	{
		/// <summary>
		/// The overridden hooks log into this list in call order, so a test can assert that
		/// OnPreBuild came first and that OnPostBuild saw the built subject.
		/// </summary>
		private readonly List<string> _hooks = new List<string>();

		protected override void OnPreBuild()
		{
			_hooks.Add("OnPreBuild");
		}

		protected override void OnPostBuild(Sample subject)
		{
			_hooks.Add("OnPostBuild " + subject.Id);
		}

		[TestMethod]
		public void SubjectIsBuiltOnceOnFirstAccessBetweenTheHooks()
		{
			var builder = BuildSubject;
			// Id is set before Build; the expected "OnPostBuild 7" shows the builder's Id reached
			// the subject.
			builder.Id = 7;

			var subject = Build();

			Subject.Should().BeSameAs(subject);
			builder.Calls.Should().HaveCount(1);
			_hooks.Should().Equal("OnPreBuild", "OnPostBuild 7");
			// BuildAnother must not return the builder already used for the subject.
			BuildAnother().Should().NotBeSameAs(builder);
		}

		[TestMethod]
		public void BuildSubjectIsRefusedOnceBuilt()
		{
			// Once Building has built the subject, BuildSubject is expected to throw
			// InvalidOperationException, so a builder must be set up before the first build.
			Building.Should().NotThrow();

			Action accessingBuilder = () => BuildSubject.Id = 1;

			accessingBuilder.Should().Throw<InvalidOperationException>();
		}

		[TestMethod]
		public void CleanupFailsAPassedTestThatNeverBuilt()
		{
			var testContext = new Mock<TestContext>();
			testContext.Setup(c => c.CurrentTestOutcome).Returns(UnitTestOutcome.Passed);
			// A separate instance with a mocked TestContext that reports Passed; the Build() below
			// builds this test's own subject, not spec's, so spec ends a passed test without
			// having built and its cleanup is expected to fail.
			var spec = new SpecsForSpecs { TestContext = testContext.Object };
			spec.BaseTestInitialize();
			Build();

			Action cleaningUp = spec.BaseTestCleanup;

			cleaningUp.Should().Throw<AssertFailedException>();
		}
	}

	[TestClass]
	public class BuilderSpecs
	{
		[TestMethod]
		public void BothInterfaceBuildMethodsGiveTheSubject()
		{
			IBuilder<Sample> builder = new SampleBuilder { Id = 3 };

			// The generic and the non-generic IBuilder.Build are both expected to return the
			// configured subject.
			builder.Build().Id.Should().Be(3);
			((IBuilder)builder).Build().Should().BeOfType<Sample>().Which.Id.Should().Be(3);
		}

		[TestMethod]
		public void MockBuilderAppliesItsSetups()
		{
			new GreeterBuilder().Build().Greet("Ann").Should().Be("Hello Ann");
		}

		[TestMethod]
		public void MockBuilderRefusesAClassType()
		{
			// The type argument is checked when the MockBuilder is constructed, so a class such as
			// Sample throws right away.
			Action creating = () => new ClassMockBuilder();

			creating.Should().Throw<ArgumentException>().WithMessage("The mocked type should be an interface.");
		}

		private sealed class ClassMockBuilder : MockBuilder<Sample>
		{
		}

		[TestMethod]
		public void FactoryMockBuildersCreateAsConfigured()
		{
			var instance = new Sample();
			var created = 0;

			instance.AsMockFactory().Create().Should().BeSameAs(instance);
			// Each Create runs the delegate again, so the ids count up from 1.
			var counting = new FactoryMockBuilder<Sample>().WithCreateInstance(() => new Sample { Id = ++created }).Build();
			counting.Create().Id.Should().Be(1);
			counting.Create().Id.Should().Be(2);
			IFactory<Sample> fresh = new FactoryMockBuilder<Sample>().Build();
			// Without WithCreateInstance, each Create is still expected to return a new non-null
			// instance.
			fresh.Create().Should().NotBeNull().And.NotBeSameAs(fresh.Create());
		}
	}

	[TestClass]
	public class ReflectSpecs
	{
		[TestMethod]
		public void PropertyLambdaGivesNameAndInfo()
		{
			Reflect.GetPropertyName((Sample s) => s.Id).Should().Be("Id");
			Reflect.GetPropertyInfo((Sample s) => s.Id).DeclaringType.Should().Be(typeof(Sample));
		}

		[TestMethod]
		public void FieldAndNullAreRefused()
		{
			Action field = () => Reflect.GetPropertyName((Sample s) => s.Field);
			// A field access and a null expression are both refused, with different exception
			// types.
			Action none = () => Reflect.GetPropertyInfo<Sample, int>(null);

			field.Should().Throw<ArgumentException>().WithMessage("Expression must be property");
			none.Should().Throw<ArgumentNullException>();
		}
	}

	[TestClass]
	public class SomeSpecs : SpecsFor<Some>
	{
		[TestMethod]
		public void ValuesStayInTheirRanges()
		{
			// Some yields random values, so only ranges are checked: dates in [1980, 2030) with no
			// time of day, times under one day, and exclusive upper bounds, since Int32(5, 6) and
			// Int64(5, 6) must both give 5 and String(3, 4) must give length 3.
			var date = Subject.Date();

			date.Should().BeOnOrAfter(new DateTime(1980, 1, 1)).And.BeBefore(new DateTime(2030, 1, 1));
			date.TimeOfDay.Should().Be(TimeSpan.Zero);
			Subject.DateTime().Should().BeOnOrAfter(new DateTime(1980, 1, 1)).And.BeBefore(new DateTime(2030, 1, 1));
			Subject.Time().Should().BeLessThan(TimeSpan.FromDays(1));
			Subject.Int32(5, 6).Should().Be(5);
			Subject.Int64(5, 6).Should().Be(5);
			Subject.String(3, 4).Should().HaveLength(3);
		}

		[TestMethod]
		public void EnumSkipsTheGivenValues()
		{
			// With Red and Blue skipped, Green is the only value left, so the result is fixed.
			Subject.Enum(Color.Red, Color.Blue).Should().Be(Color.Green);
		}

		[TestMethod]
		public void EnumRefusesANonEnumAndAnAllSkippedEnum()
		{
			Action nonEnum = () => Subject.Enum<int>();
			// Skipping every value leaves nothing to pick and throws with the message below;
			// Enum<int> is refused because int is not an enum.
			Action allSkipped = () => Subject.Enum(Color.Red, Color.Green, Color.Blue);

			nonEnum.Should().Throw<ArgumentException>();
			allSkipped.Should().Throw<Exception>().WithMessage("No enum values to return.");
		}
	}
}
