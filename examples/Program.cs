using System;
using System.Collections.Generic;
using System.Threading;

using Beaker.FileSystem;
using Beaker.FileSystem.InMemory;
using Beaker.Injection;
using Beaker.Specs;

namespace Beaker.Examples
{
    /// <summary>
    /// One short example per part, each printing what it computed.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            FileSystemExample();
            InjectionExample();
            SpecsExample();
        }

        #region 001 Beaker.FileSystem.InMemory

        private static void FileSystemExample()
        {
            var root = new InMemoryFolder(null, "r");
            var a = new InMemoryFolder(root, "a");
            var b = new InMemoryFolder(a, "b");
            PrintEntry(root, root.GetMetadata());
            PrintEntry(a, a.GetMetadata());
            PrintEntry(b, b.GetMetadataAsync(CancellationToken.None).Result);
        }

        private static void PrintEntry(IFileSystemEntry entry, IFileSystemEntryMetadata metadata)
        {
            Console.WriteLine("F1/F2 {0}: parent {1}, created {2:O}, written {3:O}, read-only {4}, hidden {5}",
                entry, entry.ParentFolder == null ? "(root)" : entry.ParentFolder.Name,
                metadata.CreationTime, metadata.LastWriteTime, metadata.IsReadOnly, metadata.IsHidden);
        }

        #endregion

        #region 002 Beaker.Injection

        /// <summary>
        /// The query container a DI back-end adapter would hand in: it creates a new instance of
        /// each requested type.
        /// </summary>
        private sealed class NewInstanceContainer : IQueryContainer
        {
            public TService GetInstance<TService>() where TService : class
            {
                return (TService)GetInstance(typeof(TService));
            }

            public object GetInstance(Type serviceType)
            {
                return Activator.CreateInstance(serviceType);
            }

            public IEnumerable<TService> GetAllInstances<TService>()
            {
                yield return (TService)GetInstance(typeof(TService));
            }

            public IEnumerable<object> GetAllInstances(Type serviceType)
            {
                yield return GetInstance(serviceType);
            }
        }

        private static void InjectionExample()
        {
            var factory = new Factory<List<string>>(new NewInstanceContainer());
            var first = factory.Create();
            var second = factory.Create();
            Console.WriteLine("I1 Factory.Create twice: {0}, same instance: {1}", first.GetType().Name, ReferenceEquals(first, second));
        }

        #endregion

        #region 003 Beaker.Specs

        public interface IGreeter
        {
            string Greet(string name);

            string Title { get; }
        }

        private sealed class GreeterBuilder : MockBuilder<IGreeter>
        {
            protected override void BuildMock(Moq.Mock<IGreeter> mock)
            {
                mock.Setup(g => g.Greet(Moq.It.IsAny<string>())).Returns<string>(name => "Hello " + name);
            }
        }

        private static void SpecsExample()
        {
            IBuilder builder = new GreeterBuilder();
            var greeter = (IGreeter)builder.Build();
            Console.WriteLine("S2/S3 built mock greets: {0}", greeter.Greet("Ann"));

            var count = 0;
            var factory = new FactoryMockBuilder<List<int>>().WithCreateInstance(() => new List<int> { ++count }).Build();
            Console.WriteLine("S4 mocked factory: {0}, {1}; fixed: {2}", factory.Create()[0], factory.Create()[0], greeter.AsMockFactory().Create() == greeter);

            Console.WriteLine("S5 property name: {0}", Reflect.GetPropertyName((IGreeter g) => g.Title));

            var some = new Some();
            Console.WriteLine("S6 some: {0:d}, {1}, {2}, {3}, {4}, {5} chars", some.Date(), some.Time(), some.Byte(),
                some.Int32(1, 10), some.Enum(DayOfWeek.Sunday), some.String(4, 8).Length);
        }

        #endregion
    }
}
