// Stand-in for the Code Analysis Phoenix engine (Phx.Symbols): the symbols of the hand-built IR.
using System.Collections.Generic;
using Phx.Graphs;
using Phx.Types;

namespace Phx.Symbols
{
    public abstract class Symbol
    {
        protected Symbol(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public sealed class TypeSymbol : Symbol
    {
        public TypeSymbol(string fullName)
            : base(fullName)
        {
        }

        public string NameString
        {
            get { return Name; }
        }
    }

    /// <summary>
    /// A local variable or a compiler temporary.
    /// </summary>
    public sealed class LocalVariableSymbol : Symbol
    {
        public LocalVariableSymbol(string name)
            : base(name)
        {
        }
    }

    public enum Access
    {
        Public,
        Protected,
        Internal
    }

    /// <summary>
    /// A function: its declaring type, name, access and signature, and the call graph node that
    /// its calls lead to.
    /// </summary>
    public sealed class FunctionSymbol : Symbol
    {
        private readonly Access m_access;

        /// <param name="isInstance">Whether the function has a this pointer, which is then the first of the parameters.</param>
        public FunctionSymbol(AggregateType declaringType, string name, Access access, bool isInstance, Type returnType,
            params ParameterSymbol[] parameters)
            : base(name)
        {
            DeclaringType = declaringType;
            m_access = access;
            IsInstance = isInstance;
            FunctionType = new FunctionType(returnType, parameters);
            CallNode = new CallNode();
            foreach (ParameterSymbol parameter in parameters)
            {
                parameter.FunctionSymbol = this;
            }
        }

        public AggregateType DeclaringType { get; private set; }

        public bool IsInstance { get; private set; }

        public FunctionType FunctionType { get; private set; }

        public CallNode CallNode { get; private set; }

        public bool IsGeneric { get; private set; }

        /// <summary>
        /// The type arguments of an instantiation made by <see cref="Instantiate"/>; null otherwise.
        /// </summary>
        public TypeList ArgumentTypeList { get; private set; }

        public string QualifiedName
        {
            get { return DeclaringType.TypeSymbol.NameString + "::" + Name; }
        }

        /// <summary>
        /// Makes this function a generic definition and gives its instantiation with the type
        /// argument, which shares its call graph node.
        /// </summary>
        public FunctionSymbol Instantiate(Type typeArgument)
        {
            IsGeneric = true;
            var instance = (FunctionSymbol)MemberwiseClone();
            instance.ArgumentTypeList = new TypeList(typeArgument);
            return instance;
        }

        public bool IsCallableFromOutsideAssembly()
        {
            return (m_access == Access.Public || m_access == Access.Protected) && DeclaringType.IsVisibleOutsideAssembly;
        }

        public override string ToString()
        {
            return QualifiedName;
        }
    }

    public enum ParameterKind
    {
        NonVariadic
    }

    public sealed class ParameterSymbol : Symbol
    {
        private readonly bool m_isByReference;

        public ParameterSymbol(string name, Type type, bool isByReference = false, params AttributeSymbol[] attributes)
            : base(name)
        {
            Type = type;
            m_isByReference = isByReference;
            AttributeSymbolList = attributes;
        }

        public Type Type { get; private set; }

        public FunctionSymbol FunctionSymbol { get; internal set; }

        public ParameterKind ParameterKind
        {
            get { return ParameterKind.NonVariadic; }
        }

        public IEnumerable<AttributeSymbol> AttributeSymbolList { get; private set; }

        /// <summary>
        /// The place among the function type's parameters, the this pointer counting.
        /// </summary>
        internal int Index
        {
            get { return FunctionSymbol.FunctionType.Parameters.FindIndex(parameter => parameter.Symbol == this); }
        }

        /// <summary>
        /// The place a user sees: the this pointer is not counted, and is itself -1.
        /// </summary>
        public int GetUserDefinedParameterIndex()
        {
            return Index - (FunctionSymbol.IsInstance ? 1 : 0);
        }

        public bool IsRefOrOutParameter()
        {
            return m_isByReference;
        }
    }

    public enum AttributeSymbolKind
    {
        CustomAttribute
    }

    /// <summary>
    /// A custom attribute applied to a symbol.
    /// </summary>
    public sealed class AttributeSymbol : Symbol
    {
        public AttributeSymbol(AggregateType type)
            : base(type.TypeSymbol.NameString)
        {
            Type = type;
        }

        public AttributeSymbolKind Kind
        {
            get { return AttributeSymbolKind.CustomAttribute; }
        }

        public Type Type { get; private set; }
    }
}
