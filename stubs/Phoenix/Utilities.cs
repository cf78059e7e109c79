// Stand-in for the Code Analysis Phoenix engine (Microsoft.VisualStudio.CodeAnalysis.Phoenix.Utilities):
// matching types and methods of the hand-built IR against references to them.
using System.Linq;
using Phx.IR;
using Phx.Symbols;
using Phx.Types;

namespace Microsoft.VisualStudio.CodeAnalysis.Phoenix.Utilities
{
    /// <summary>
    /// Matches IR types and function symbols against patterns. Each TypeReference tests a Type by
    /// full name, by pointer referent, up an AggregateType's BaseType chain, or accepts anything.
    /// NamedMethodReference combines them to compare a function's name, instance flag, declaring
    /// type, return type and parameter types, leaving the this pointer out.
    /// </summary>
    public abstract class TypeReference
    {
        public static readonly TypeReference Boolean = new NamedTypeReference("System.Boolean");
        public static readonly TypeReference String = new NamedTypeReference("System.String");
        public static readonly TypeReference StringPointer = new PointerTypeReference(String);
        public static readonly TypeReference ObjectPointer = new PointerTypeReference(new NamedTypeReference("System.Object"));

        public abstract bool MatchesType(Type type);
    }

    /// <summary>
    /// A named type, by its full name.
    /// </summary>
    public sealed class NamedTypeReference : TypeReference
    {
        private readonly string m_fullName;

        public NamedTypeReference(string fullName)
        {
            m_fullName = fullName;
        }

        public override bool MatchesType(Type type)
        {
            var aggregateType = type as AggregateType;
            return aggregateType != null && aggregateType.TypeSymbol.NameString == m_fullName;
        }
    }

    public sealed class PointerTypeReference : TypeReference
    {
        private readonly TypeReference m_referentType;

        public PointerTypeReference(TypeReference referentType)
        {
            m_referentType = referentType;
        }

        public override bool MatchesType(Type type)
        {
            var pointerType = type as PointerType;
            return pointerType != null && m_referentType.MatchesType(pointerType.ReferentType);
        }
    }

    /// <summary>
    /// The referenced type or any type derived from it.
    /// </summary>
    public sealed class DerivedTypeReference : TypeReference
    {
        private readonly TypeReference m_baseType;

        public DerivedTypeReference(TypeReference baseType)
        {
            m_baseType = baseType;
        }

        public override bool MatchesType(Type type)
        {
            for (var aggregateType = type as AggregateType; aggregateType != null; aggregateType = aggregateType.BaseType)
            {
                if (m_baseType.MatchesType(aggregateType))
                {
                    return true;
                }
            }
            return false;
        }
    }

    public sealed class AnyTypeReference : TypeReference
    {
        public static readonly AnyTypeReference Instance = new AnyTypeReference();

        private AnyTypeReference()
        {
        }

        public override bool MatchesType(Type type)
        {
            return true;
        }
    }

    public abstract class MethodReference
    {
        public abstract bool MatchesFunctionSymbol(FunctionSymbol functionSymbol);
    }

    /// <summary>
    /// A method by its declaring type, name, instance or static, return type and parameter types
    /// (the this pointer left out).
    /// </summary>
    public sealed class NamedMethodReference : MethodReference
    {
        private readonly TypeReference m_declaringType;
        private readonly string m_name;
        private readonly bool m_isInstance;
        private readonly TypeReference m_returnType;
        private readonly TypeReference[] m_parameterTypes;

        public NamedMethodReference(TypeReference declaringType, string name, bool isInstance, TypeReference returnType,
            params TypeReference[] parameterTypes)
        {
            m_declaringType = declaringType;
            m_name = name;
            m_isInstance = isInstance;
            m_returnType = returnType;
            m_parameterTypes = parameterTypes;
        }

        public override bool MatchesFunctionSymbol(FunctionSymbol functionSymbol)
        {
            FunctionType functionType = functionSymbol.FunctionType;
            var parameterTypes = functionType.Parameters.Skip(functionSymbol.IsInstance ? 1 : 0).Select(parameter => parameter.Type).ToList();

            return functionSymbol.Name == m_name
                && functionSymbol.IsInstance == m_isInstance
                && m_declaringType.MatchesType(functionSymbol.DeclaringType)
                && m_returnType.MatchesType(functionType.ReturnType)
                && parameterTypes.Count == m_parameterTypes.Length
                && parameterTypes.Zip(m_parameterTypes, (type, reference) => reference.MatchesType(type)).All(matches => matches);
        }
    }

    /// <summary>
    /// An argument of a call with the parameter it is passed to.
    /// </summary>
    public sealed class ArgumentWithParameter
    {
        public ArgumentWithParameter(Operand argumentOperand, Parameter parameter, ParameterSymbol parameterSymbol)
        {
            ArgumentOperand = argumentOperand;
            Parameter = parameter;
            ParameterSymbol = parameterSymbol;
        }

        public Operand ArgumentOperand { get; private set; }

        public Parameter Parameter { get; private set; }

        public ParameterSymbol ParameterSymbol { get; private set; }
    }
}
