/*
 * Runs each test as arrange then act: a fresh builder is open for configuration until Subject is
 * first read, which builds the subject once and closes the builder. Cleanup asserts that a passing
 * test actually reached the act phase.
 */
using JetBrains.Annotations;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;

using FluentAssertions;

namespace Beaker.Specs
{
	/// <summary>
	/// Uses a builder that just calls the parameterless constructor.
	/// </summary>
	public abstract class SpecsFor<TSubject> : SpecsFor<TSubject, SubjectBuilder<TSubject>>
		where TSubject : new()
	{}

	[TestClass]
	public abstract class SpecsFor<TSubject, TSubjectBuilder>
		where TSubjectBuilder : IBuilder<TSubject>, new()
	{
		private readonly Some _some = new Some();
		private TSubjectBuilder _builder;
		private bool _isBuilding;
		private TSubject _subject;

		[TestInitialize]
		public void BaseTestInitialize()
		{
			// A new builder per test keeps configuration from leaking between tests.
			_builder = new TSubjectBuilder();
			_isBuilding = true;
		}

		public TestContext TestContext { get; set; }

		[TestCleanup]
		public void BaseTestCleanup()
		{
			if (TestContext.CurrentTestOutcome == UnitTestOutcome.Passed)
			{
				// Checked only on passed tests, so a failure already recorded is not replaced by
				// this one.
				_isBuilding.Should().BeFalse("Test should not exit while still in building/arrange phase");
			}
		}

		[NotNull]
		protected TSubjectBuilder BuildSubject
		{
			get
			{
				// Once Subject has been read, further configuration could not affect the already
				// built subject.
				if (!_isBuilding) throw new InvalidOperationException("Cannot access builder anymore when in act/assert state");
				return _builder;
			}
		}

		[NotNull]
		protected TSubjectBuilder BuildAnother()
		{
			// Extra builders are not tied to the build phase and can be used at any time.
			return new TSubjectBuilder();
		}

		[NotNull]
		protected TSubject Build()
		{
			return Subject;
		}

		[NotNull]
		protected Action Building { get { return () => Build(); } }

		[NotNull]
		protected TSubject Subject
		{
			get
			{
				if (_isBuilding)
				{
					// Cleared before the build, so if OnPreBuild or Build throws, later reads
					// return the default value rather than retrying.
					_isBuilding = false;
					OnPreBuild();
					_subject = _builder.Build();
					// Runs once, with the freshly built subject, before any caller sees it.
					OnPostBuild(_subject);
				}
				return _subject;
			}
		}

		protected virtual void OnPreBuild() {}
		protected virtual void OnPostBuild(TSubject subject) {}

		[NotNull]
		public Some Some
		{
			get { return _some; }
		}
	}

	public sealed class SubjectBuilder<TSubject> : Builder<TSubject>
		where TSubject : new()
	{
		public override TSubject Build()
		{
			return new TSubject();
		}
	}
}
