/*
 * Specifies the in-memory folder through a builder whose Parent and Name the tests set before
 * reading Subject. It covers the folder's name, parent and path, and metadata that is one object
 * for sync and async reads. It also covers the async read on a cancelled token and the refusal of
 * empty or null names.
 */
using System;
using System.Threading;

using Beaker.FileSystem;
using Beaker.FileSystem.InMemory;
using Beaker.Specs;

using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Beaker.Tests
{
	[TestClass]
	public class InMemoryFolderSpecs : SpecsFor<IFolder, InMemoryFolderSpecs.FolderBuilder>
	{
		public sealed class FolderBuilder : Builder<IFolder>
		{
			internal InMemoryFolder Parent;
			/// <summary>
			/// The default name "b" is what the first test expects from Subject.Name.
			/// </summary>
			public string Name = "b";

			public override IFolder Build()
			{
				return new InMemoryFolder(Parent, Name);
			}
		}

		[TestMethod]
		public void FolderKnowsItsNameParentAndPath()
		{
			var root = new InMemoryFolder(null, "r");
			BuildSubject.Parent = new InMemoryFolder(root, "a");

			Subject.Name.Should().Be("b");
			Subject.ParentFolder.Name.Should().Be("a");
			// The path joins the names from the root down with backslashes, and a root alone gives
			// just its own name.
			Subject.ToString().Should().Be(@"r\a\b");
			root.ToString().Should().Be("r");
		}

		[TestMethod]
		public void MetadataIsFixedAtCreation()
		{
			var before = DateTime.Now;

			var metadata = Subject.GetMetadata();

			metadata.Should().BeSameAs(Subject.GetMetadata()).And.BeSameAs(Subject.GetMetadataAsync(CancellationToken.None).Result);
			metadata.CreationTime.Should().BeOnOrAfter(before).And.BeOnOrBefore(metadata.LastWriteTime);
			metadata.IsReadOnly.Should().BeFalse();
			metadata.IsHidden.Should().BeFalse();
		}

		[TestMethod]
		public void GetMetadataAsyncWithACancelledTokenIsCancelled()
		{
			Subject.GetMetadataAsync(new CancellationToken(true)).IsCanceled.Should().BeTrue();
		}

		[TestMethod]
		public void EmptyAndNullNamesAreRefused()
		{
			// An empty name must throw ArgumentNullException, the same exception as a null name.
			BuildSubject.Name = "";
			Building.Should().Throw<ArgumentNullException>();

			Action nullName = () => new InMemoryFolder(null, null);
			nullName.Should().Throw<ArgumentNullException>();
		}
	}
}
