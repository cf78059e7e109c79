// Stand-in for the Code Analysis Phoenix engine (Phx.Types): the types of the hand-built IR.
using System.Collections.Generic;
using Phx.Symbols;

namespace Phx.Types
{
    /// <summary>
    /// A type of the IR; the base class stands for the types that are neither named, pointers nor
    /// functions.
    /// </summary>
    public class Type
    {
        /// <summary>The type of the null constant.</summary>
        public static readonly Type NullPointer = new Type("null");

        /// <summary>The type of a condition code, as set by a compare and read by a branch.</summary>
        public static readonly Type ConditionCode = new Type("cc");

        private readonly string m_name;

        public Type(string name)
        {
            m_name = name;
        }

        public bool IsNullPointer
        {
            get { return this == NullPointer; }
        }

        public bool IsConditionCode
        {
            get { return this == ConditionCode; }
        }

        public PointerType AsPointerType
        {
            get { return this as PointerType; }
        }

        public override string ToString()
        {
            return m_name;
        }
    }

    /// <summary>
    /// A class or value type, known by its full name.
    /// </summary>
    public sealed class AggregateType : Type
    {
        public AggregateType(string fullName, AggregateType baseType, bool isVisibleOutsideAssembly)
            : base(fullName)
        {
            TypeSymbol = new TypeSymbol(fullName);
            BaseType = baseType;
            IsVisibleOutsideAssembly = isVisibleOutsideAssembly;
        }

        public TypeSymbol TypeSymbol { get; private set; }

        public AggregateType BaseType { get; private set; }

        public bool IsVisibleOutsideAssembly { get; private set; }
    }

    /// <summary>
    /// A pointer to a type: a reference to an object, or a by-reference parameter.
    /// </summary>
    public sealed class PointerType : Type
    {
        public PointerType(Type referentType)
            : base(referentType + "*")
        {
            ReferentType = referentType;
        }

        public Type ReferentType { get; private set; }
    }

    /// <summary>
    /// The signature of a function: its return type and its parameters, the this pointer first
    /// where there is one.
    /// </summary>
    public sealed class FunctionType : Type
    {
        public FunctionType(Type returnType, IEnumerable<ParameterSymbol> parameterSymbols)
            : base("function")
        {
            ReturnType = returnType;
            Parameters = new Parameters();
            foreach (ParameterSymbol parameterSymbol in parameterSymbols)
            {
                Parameters.Add(new Parameter(parameterSymbol));
            }
        }

        public Type ReturnType { get; private set; }

        public Parameters Parameters { get; private set; }
    }

    public sealed class Parameters : List<Parameter>
    {
    }

    /// <summary>
    /// A parameter of a function type, with the symbol that declares it.
    /// </summary>
    public sealed class Parameter
    {
        public Parameter(ParameterSymbol symbol)
        {
            Symbol = symbol;
        }

        public ParameterSymbol Symbol { get; private set; }

        public Type Type
        {
            get { return Symbol.Type; }
        }
    }

    /// <summary>
    /// The type arguments of an instantiated generic function, as a list read from its head; the
    /// stand-in holds the first one, the only one the rule reads.
    /// </summary>
    public sealed class TypeList
    {
        public TypeList(Type data)
        {
            Data = data;
        }

        public TypeList Head
        {
            get { return this; }
        }

        public Type Data { get; private set; }
    }
}
