/*
 * Reports externally callable methods that dereference a non-variadic parameter without first
 * validating it for null. SummarizeFunction runs on each function and stores a FunctionSummary on
 * its call node; AnalyzeFunction later reads the callees' summaries for each call it meets. In a
 * single pass over the instructions, AnalyzeFunction groups the dereferences that might be null by
 * parameter, and groups by parameter the calls that count as validating it. Then, for each
 * parameter, it drops the dereferences dominated by a validating call's successor block and
 * reports the lexically first one left. Operands are traced back to parameters through copy
 * analysis, with RuntimeHelpers.GetObjectValue wrappers stripped off.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Microsoft.VisualStudio.CodeAnalysis.Phoenix.Dataflow;
using Microsoft.VisualStudio.CodeAnalysis.Phoenix.Extensibility;
using Microsoft.VisualStudio.CodeAnalysis.Phoenix.Utilities;
using Phx;
using Phx.BitVector;
using Phx.Common;
using Phx.Graphs;
using Phx.IR;
using Phx.Lattices;
using Phx.Symbols;
using Phx.Types;

namespace CodeAnalysis.ExtendedRuleSet
{   
    /// <summary>
    ///   A rule that provides Argument validation Rules
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [LocalizedFxCopRule("Extended.Rules.CA1062cc", typeof(ExtendedRulesCategory), HelpUrl = "@ms182182.aspx")]
    internal sealed class ValidateArgumentsOfPublicMethods : PhoenixRule
    {
        #region Data members

        /// <summary>
        /// Set to Excuses.None by the constructor; AnalyzeFunction uses it to decide which
        /// null-analysis excuses still count as violations.
        /// </summary>
        private Excuses m_ignoreExcuses;

        /// <summary>
        /// Pointer to SerializationInfo. It is used to match the GetObjectData and constructor
        /// signatures below, and to pick the argument that such a call validates.
        /// </summary>
        private static readonly TypeReference s_serializationInfoType =
            new PointerTypeReference(new NamedTypeReference("System.Runtime.Serialization.SerializationInfo"));

        private static readonly TypeReference s_streamingContextType = new NamedTypeReference("System.Runtime.Serialization.StreamingContext");

        /// <summary>
        /// Matches System.Exception or any type derived from it.
        /// </summary>
        private static readonly TypeReference s_exceptionDerivedType = new DerivedTypeReference(new NamedTypeReference("System.Exception"));

        /// <summary>
        /// Static initializers run in textual order, so s_exceptionDerivedType and
        /// s_serializationInfoType must stay declared above this field or they would still be null
        /// here. A call to this method counts as validating its SerializationInfo argument.
        /// </summary>
        private static readonly MethodReference s_exceptionGetObjectDataMethod = new NamedMethodReference(
            s_exceptionDerivedType,
            "GetObjectData",
            true,
            AnyTypeReference.Instance,
            s_serializationInfoType,
            s_streamingContextType
            );

        /// <summary>
        /// Serialization constructor of an Exception-derived type; it is treated the same way as
        /// GetObjectData in IsValidationMethod.
        /// </summary>
        private static readonly MethodReference s_exceptionSerializationConstructor = new NamedMethodReference(
            s_exceptionDerivedType,
            ".ctor",
            true,
            AnyTypeReference.Instance,
            s_serializationInfoType,
            s_streamingContextType
            );

        private static readonly TypeReference s_runtimeHelpers = new NamedTypeReference("System.Runtime.CompilerServices.RuntimeHelpers");
        /// <summary>
        /// RuntimeHelpers.GetObjectValue(object) returning object. GetRootOperandForValidation
        /// looks through calls that match it, so a wrapped parameter still resolves to the
        /// parameter itself.
        /// </summary>
        private static readonly MethodReference s_getObjectValue = new NamedMethodReference(
            s_runtimeHelpers,
            "GetObjectValue",
            false,
            TypeReference.ObjectPointer,
            TypeReference.ObjectPointer
            );

        #endregion Data members

        #region Constructors

        ///<summary>
        ///       Initializes a new instance of the <see cref="ValidateArgumentsOfPublicMethods"/> class.
        ///</summary>
        public ValidateArgumentsOfPublicMethods()
        {
            m_ignoreExcuses = Excuses.None;
        }

        #endregion Constructors

        #region Tasks

        /// <summary>
        /// Creates a function summary task.
        /// </summary>
        /// <param name="functionUnit">The function unit to summarize.</param>
        /// <param name="copyResult">The shared copy analysis result.</param>
        /// <param name="nullResult">The shared null analysis result.</param>
        /// <param name="result">The result call node output.</param>
        [FunctionUnitTask(FunctionUnitTargetState.Normalized)]
        private void SummarizeFunction(FunctionUnit functionUnit, SharedCopyAnalysisResult copyResult, SharedNullAnalysisResult nullResult,
            CallNodeOutput<FunctionSummary> result)
        {
            // The summary is keyed by this function's own call node, so that a caller's
            // AnalyzeFunction can fetch it through the callee call node of a call edge.
            result.SetValue(functionUnit.FunctionSymbol.CallNode,
                new FunctionSummary(functionUnit, nullResult.NullAnalysisResult, copyResult));
        }

        /// <summary>
        ///  Task to analyze each function
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        [FunctionUnitTask(FunctionUnitTargetState.Normalized)]
        private void AnalyzeFunction(FunctionUnit functionUnit, WarningEmitter warningEmitter,
            SharedCopyAnalysisResult copyResult, SharedNullAnalysisResult nullAnalysisResult,
            CalleeCallNodeInput<FunctionSummary> summaries, IExpressionFormatter expressionFormatter)
        {
            if (functionUnit == null)
            {
                throw new ArgumentNullException("functionUnit");
            }

            FunctionSymbol functionSymbol = functionUnit.FunctionSymbol;
            // Only functions reachable from outside the assembly are checked; all others return
            // without warnings.
            if (!functionSymbol.IsCallableFromOutsideAssembly())
            {
                return;
            }

            // Gather up two sets of instructions
            // 1. Deferences
            // 2. Validation
            IDictionary<ParameterSymbol, List<ViolationLocation>> violationPerParameter =
                new Dictionary<ParameterSymbol, List<ViolationLocation>>();
            // Maps each parameter to the calls that validated it. Several entries may hold the
            // same call when more than one argument resolves to one parameter.
            IDictionary<ParameterSymbol, List<CallInstruction>> validatedParameters = new Dictionary<ParameterSymbol, List<CallInstruction>>();

            foreach (Instruction instruction in functionUnit.Instructions)
            {
                // Check to see if it's null validation
                RecordValidationMethods(instruction, validatedParameters, copyResult, summaries);

                foreach (Operand operand in instruction.SourceOperands)
                {
                    if (operand.IsHazardousIfNull())
                    {
                        // Resolving through copy analysis makes a dereference of a local copy of a
                        // parameter count against that parameter.
                        ParameterSymbol definedParameter = GetRootOperand(operand, copyResult).GetDefinedParameter();

                        if (definedParameter != null && definedParameter.ParameterKind == ParameterKind.NonVariadic)
                        {
                            NullState nullState = nullAnalysisResult.NullAnalysisResult.GetOperandState(operand);
                            // Yes means null analysis has proven the operand non-null at this
                            // point, so the dereference cannot be a violation.
                            if (nullState.State != YesNoMaybe.Yes)
                            {
                                // Because m_ignoreExcuses is None, (excuses & None) is 0. So any
                                // non-zero excuse set differs from it, and every non-Yes state
                                // gets recorded: for example, excuses 0x2 gives 0 != 0x2, which is
                                // true.
                                if (nullState.Excuses == Excuses.None || (nullState.Excuses & m_ignoreExcuses) != nullState.Excuses)
                                {
                                    List<ViolationLocation> locations;
                                    if (!violationPerParameter.TryGetValue(definedParameter, out locations))
                                    {
                                        locations = new List<ViolationLocation>();
                                        violationPerParameter[definedParameter] = locations;
                                    }
                                    locations.Add(new ViolationLocation(operand.Instruction, operand));
                                }
                            }
                        }
                    }
                }
            }

            // Check the dereferences against the validations and emit a warning for each unvalidated dereference
            foreach (KeyValuePair<ParameterSymbol, List<ViolationLocation>> violationPair in violationPerParameter)
            {
                List<ViolationLocation> nonValidatedLocations = GetNonValidatedViolationLocations(violationPair, validatedParameters, summaries);

                if (nonValidatedLocations != null && nonValidatedLocations.Count > 0)
                {
                    // Only one warning is emitted per parameter, at its earliest remaining
                    // dereference by source line and column.
                    ViolationLocation firstLocation = GetLexicallyFirstViolationLocation(nonValidatedLocations);

                    Operand operand = firstLocation.Operand;

                    var memoryOperand = operand as MemoryOperand;
                    // A memory access with no definition operand and a base operand is reported
                    // through its base, the reference being dereferenced, rather than through the
                    // memory slot.
                    if (memoryOperand != null
                        && memoryOperand.DefinitionOperand == null
                        && memoryOperand.BaseOperand != null)
                    {
                        operand = memoryOperand.BaseOperand;
                    }

                    ViolationMessage warning;

                    string resultFormattedExpression = expressionFormatter.FormatExpression(operand, CultureInfo.CurrentCulture);
                    // When the formatted expression is not literally the parameter's name, for
                    // example a copy or a ref/out target, the "Reassigned" message names both the
                    // expression and the parameter; otherwise the "Default" message names only the
                    // parameter.
                    if (!resultFormattedExpression.Equals(violationPair.Key.Name, StringComparison.Ordinal))
                    {
                        warning = ReportLocalizedWarningWithResolution(firstLocation.Instruction, null, "Reassigned", functionSymbol, operand, violationPair.Key);
                    }
                    else
                    {
                        warning = ReportLocalizedWarningWithResolution(firstLocation.Instruction, null, "Default", functionSymbol, violationPair.Key);
                    }

                    var parameterIndex = violationPair.Key.GetUserDefinedParameterIndex();
                    // An index of -1 leaves MessageId unset; any other index becomes its
                    // invariant-culture string.
                    if (parameterIndex != -1)
                    {
                        warning.MessageId = parameterIndex.ToString(CultureInfo.InvariantCulture);
                    }

                    warningEmitter.Add(warning);
                }
            }
        }

        /// <summary>
        /// Returns the copy-analysis root with GetObjectValue wrappers removed. For a memory
        /// operand, the root of its base is used instead only when that base resolves to a ref or
        /// out parameter, so that a dereference through the ref/out pointer is charged to that
        /// parameter.
        /// </summary>
        private static Operand GetRootOperand(Operand operand, CopyAnalysisResult copyResult)
        {
            Operand rootOperandForValidation = GetRootOperandForValidation(operand, copyResult);

            var memoryOperand = rootOperandForValidation as MemoryOperand;
            if (memoryOperand == null || memoryOperand.BaseOperand == null)
            {
                return rootOperandForValidation;
            }

            // A memory operand might be represented as: t = Memory((v MoveSP param0), 0x4))
            // In this case we need to get the root operand of t (as the dereference is on t),
            // however the parameter symbol is defined by v, so we need to check if
            // the result operand has a defined parameter, and what that is.
            Operand newRootOperand = copyResult.GetRootOperand(memoryOperand.BaseOperand);
            ParameterSymbol definedParameter = newRootOperand.GetDefinedParameter();

            if (definedParameter != null && definedParameter.IsRefOrOutParameter())
            {
                return newRootOperand;
            }

            return rootOperandForValidation;
        }

        // The IL stream can sometimes include calls to GetObjectValue. It is added by the compiler for the debugger and VB.
        // This method strips off the calls if they exist so that we can properly match operands.
        private static Operand GetRootOperandForValidation(Operand operand, CopyAnalysisResult copyResult)
        {
            // Each pass takes the copy root. If that root is the single explicit result of a call
            // matching s_getObjectValue, the search starts over from the call's first argument.
            // For example, t = GetObjectValue(p) gives p, and any further wrapping is peeled off
            // one level per pass. The loop stops at the first root that is not such a call.
            while (true)
            {
                Operand rootOperand = copyResult.GetRootOperand(operand);
                if (!rootOperand.IsSingleExplicitDestinationOperand)
                {
                    return rootOperand;
                }

                Instruction instruction = rootOperand.Instruction;
                if (instruction.Opcode != Opcode.Call)
                {
                    return rootOperand;
                }

                var callInstruction = (CallInstruction)instruction;
                FunctionSymbol functionSymbol = callInstruction.FunctionSymbol;
                if (functionSymbol == null || !s_getObjectValue.MatchesFunctionSymbol(functionSymbol))
                {
                    return rootOperand;
                }

                operand = callInstruction.GetFirstArgumentOperand();
            }
        }

        /// <summary>
        /// Only call instructions can validate. Each validated argument is resolved to its root
        /// parameter, and the call is appended to that parameter's list; arguments that do not
        /// resolve to a non-variadic parameter are ignored.
        /// </summary>
        private static void RecordValidationMethods(
            Instruction instruction,
            IDictionary<ParameterSymbol, List<CallInstruction>> validatedParameters,
            CopyAnalysisResult copyResult,
            CalleeCallNodeInput<FunctionSummary> summaries
        )
        {
            var callInstruction = instruction as CallInstruction;
            if (callInstruction == null)
            {
                return;
            }

            IList<ArgumentWithParameter> validatedArguments = null;
            if (!IsValidationMethod(callInstruction, summaries, ref validatedArguments))
            {
                return;
            }

            foreach (ArgumentWithParameter argument in validatedArguments)
            {

                Operand rootOperand = GetRootOperand(argument.ArgumentOperand, copyResult);
                ParameterSymbol definedParameter = rootOperand.GetDefinedParameter();
                if (definedParameter != null && definedParameter.ParameterKind == ParameterKind.NonVariadic)
                {
                    List<CallInstruction> locations;
                    if (!validatedParameters.TryGetValue(definedParameter, out locations))
                    {
                        locations = new List<CallInstruction>();
                        validatedParameters[definedParameter] = locations;
                    }

                    validatedParameters[definedParameter].Add(callInstruction);
                }
            }
        }

        /// <summary>
        /// Fills validatedArguments, which starts null, with the arguments this call validates, and
        /// reports whether the call counts as a validation at all. The checks run in this order:
        /// serialization members, Code Contracts Requires, then a per-argument check using
        /// attributes or the callee's summary.
        /// </summary>
        private static bool IsValidationMethod(
            CallInstruction callInstruction,
            CalleeCallNodeInput<FunctionSummary> summaries,
            ref IList<ArgumentWithParameter> validatedArguments)
        {
            if (callInstruction.FunctionSymbol == null)
            {
                return false;
            }

            // Calls without exception flow are never treated as validating.
            if (!callInstruction.HasExceptionFlow)
            {
                return false;
            }

            // For GetObjectData and the serialization constructor, true is returned as soon as the
            // signature matches. The list holds at most the first SerializationInfo argument
            // found, and may be empty.
            if (s_exceptionGetObjectDataMethod.MatchesFunctionSymbol(callInstruction.FunctionSymbol))
            {
                validatedArguments = new List<ArgumentWithParameter>(1);
                foreach (ArgumentWithParameter arg in callInstruction.ArgumentsWithParameters)
                {
                    if (s_serializationInfoType.MatchesType(arg.Parameter.Type))
                    {
                        validatedArguments.Add(arg);
                        break;
                    }
                }

                return true;
            }

            if (s_exceptionSerializationConstructor.MatchesFunctionSymbol(callInstruction.FunctionSymbol))
            {
                validatedArguments = new List<ArgumentWithParameter>(1);
                foreach (ArgumentWithParameter arg in callInstruction.ArgumentsWithParameters)
                {
                    if (s_serializationInfoType.MatchesType(arg.Parameter.Type))
                    {
                        validatedArguments.Add(arg);
                        break;
                    }
                }

                return true;
            }

            FunctionSummary item = null;
            if (summaries != null)
            {
                // The callee's summary is found through the call site's parent call edge; it stays
                // null when summaries are not supplied.
                item = summaries[callInstruction.CallSiteReference.ParentCallEdge.CalleeCallNode];
            }
            // If the method has the validation, we have to make sure it's a call site,
            // hasn't already been validated.
            if (HasValidationByCodeContracts(callInstruction, ref validatedArguments, item))
                return true;

            // Check that we have validation attribute
            int index = 0;
            foreach (ArgumentWithParameter argument in callInstruction.ArgumentsWithParameters)
            {
                // An argument counts as validated when its parameter carries a
                // ValidatedNotNull-named attribute, or when the callee's summary shows that
                // parameter as proven non-null at exit. index tracks the argument position so it
                // lines up with the summary's parameter indices.
                if (HasValidationAttribute(argument.ParameterSymbol) || (item != null && item.IsArgumentValidated(index)))
                {
                    if (validatedArguments == null)
                    {
                        validatedArguments = new List<ArgumentWithParameter>();
                    }
                    validatedArguments.Add(argument);
                }
                ++index;
            }

            if (validatedArguments == null)
            {
                return false;
            }

            return validatedArguments.Count > 0;
        }

        /// <summary>
        /// Accepts only a call to the generic Code Contracts Requires helper whose first argument
        /// type matches ArgumentNullException. Starting from the instruction that defines the
        /// call's first dataflow source, it follows condition definitions until it reaches a
        /// branch, a null, or function entry. The instruction reached must be a compare that
        /// IsValidCompareInstruction accepts.
        /// </summary>
        private static bool HasValidationByCodeContracts(CallInstruction callInstruction, ref IList<ArgumentWithParameter> validatedArguments,
            FunctionSummary functionSummary)
        {
            if (functionSummary == null || !functionSummary.IsCodeContractRequiresFunction)
            {
                return false;
            }

            FunctionSymbol callInstructionFunctionSymbol = callInstruction.FunctionSymbol;
            PointerType pointerType = callInstructionFunctionSymbol.ArgumentTypeList.Head.Data.AsPointerType;

            if (!s_argumentNullExceptionTypePointer.MatchesType(pointerType))
            {
                return false;
            }

            Operand sourceOperand = callInstruction.DataflowSourceOperands.First();
            Instruction sourceInstruction = sourceOperand.DefinitionInstruction;
            Instruction branchInstruction = sourceInstruction;

            // Stops before the enter-function instruction, so the walk never leaves the function
            // body.
            while (branchInstruction.ConditionDefinitionInstruction != null
                   && !branchInstruction.ConditionDefinitionInstruction.IsEnterFunction)
            {
                branchInstruction = branchInstruction.ConditionDefinitionInstruction;
                if (branchInstruction == null || branchInstruction.InstructionKind == InstructionKind.Branch)
                    break;
            }

            VariableOperand tempVarOperand;
            CompareInstruction toCompare = branchInstruction.AsCompareInstruction;
            if (toCompare == null || !IsValidCompareInstruction(toCompare, out tempVarOperand))
            {
                return false;
            }

            // The loop ends after the first argument. That argument is re-paired with the variable
            // that the compare tested, so RecordValidationMethods roots the tested variable rather
            // than the condition value passed to Requires.
            foreach (ArgumentWithParameter argument in callInstruction.ArgumentsWithParameters)
            {
                ArgumentWithParameter awpObject = new ArgumentWithParameter(tempVarOperand, argument.Parameter, argument.ParameterSymbol);

                if (validatedArguments == null)
                {
                    validatedArguments = new List<ArgumentWithParameter>();
                }
                validatedArguments.Add(awpObject);
                break;
            }

            return validatedArguments != null && validatedArguments.Count > 0;
        }

        /// <summary>
        /// Accepts two shapes. The first is an "NE" compare of a variable against an immediate of
        /// null-pointer type. The second is an "EQ" compare against a zero condition-code immediate
        /// whose condition chain leads to a string.IsNullOrEmpty or IsNullOrWhiteSpace call. On
        /// success, variableOperand holds the tested variable.
        /// </summary>
        private static bool IsValidCompareInstruction(CompareInstruction condition, out VariableOperand variableOperand)
        {
            variableOperand = null;
            if (condition != null)
            {
                if (condition.Opcode != null && condition.Opcode == Opcode.Compare)
                {
                    if (condition.ConditionCode.Unit.Architecture.ConditionCodeEntries.Get(condition.ConditionCode).ToString() == "NE")
                    {
                        ImmediateOperand immediateOp1 = (condition.SourceOperand1 as ImmediateOperand) ?? (condition.SourceOperand2 as ImmediateOperand);
                        variableOperand = (condition.SourceOperand1 as VariableOperand) ?? (condition.SourceOperand2 as VariableOperand);

                        if (immediateOp1 == null || !immediateOp1.Type.IsNullPointer)
                        {
                            return false;
                        }
                        if (variableOperand != null)
                        {
                            return true;
                        }
                    }
                    else if (condition.ConditionCode.Unit.Architecture.ConditionCodeEntries.Get(condition.ConditionCode).ToString() == "EQ")
                    {
                        ImmediateOperand immediateOp1 = (condition.SourceOperand1 as ImmediateOperand) ?? (condition.SourceOperand2 as ImmediateOperand);
                        variableOperand = (condition.SourceOperand1 as VariableOperand) ?? (condition.SourceOperand2 as VariableOperand);

                        if (immediateOp1 == null || !immediateOp1.Type.IsConditionCode || !immediateOp1.Value.IsZero)
                        {
                            return false;
                        }

                        //potential condition var op
                        Instruction cond1inst = condition;
                        // Walks back through condition definitions until it reaches a call or
                        // function entry; the instruction reached must be a call for the check to
                        // pass.
                        while (cond1inst.ConditionDefinitionInstruction != null && !cond1inst.ConditionDefinitionInstruction.IsEnterFunction)
                        {
                            cond1inst = cond1inst.ConditionDefinitionInstruction;
                            if (cond1inst == null || cond1inst.InstructionKind == InstructionKind.Call)
                                break;
                        }
                        CallInstruction callInst = cond1inst.AsCallInstruction;

                        // IsValidCallInstruction overwrites variableOperand, so the variable found
                        // on the compare itself is replaced by the string argument of the call.
                        if (condition != null && IsValidCallInstruction(callInst, out variableOperand))
                            return true;
                    }
                }
            }
            return false;
        }
                
        /// <summary>
        /// Returns true only for the two string null checks, and gives back the call's second
        /// source operand, as a variable operand, as the string that was tested.
        /// </summary>
        private static bool IsValidCallInstruction(CallInstruction callInstruction, out VariableOperand operand)
        {
            operand = null;
            if (callInstruction != null)
            {
                bool isNullOrEmpty = s_stringIsNullOrEmpty.MatchesFunctionSymbol(callInstruction.FunctionSymbol);
                bool isNullOrWhitespace = s_stringIsNullOrWhiteSpace.MatchesFunctionSymbol(callInstruction.FunctionSymbol);

                if (isNullOrEmpty || isNullOrWhitespace)
                {
                    operand = callInstruction.SourceOperand2.AsVariableOperand;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Summary of one function, used by its callers: whether it is the generic Code Contracts
        /// Requires helper, and, for each declared parameter, its null state at the last exit.
        /// </summary>
        private sealed class FunctionSummary
        {
            private readonly NullState[] m_parameterPostconditions;

            public bool IsCodeContractRequiresFunction { get; private set; }

            public FunctionSummary(FunctionUnit functionUnit, NullAnalysisResult nullAnalysisResult, CopyAnalysisResult copyAnalysisResult)
            {
                if (functionUnit.FunctionSymbol.QualifiedName == "System.Diagnostics.Contracts.__ContractsRuntime::Requires" && functionUnit.FunctionSymbol.IsGeneric)
                {
                    IsCodeContractRequiresFunction = true;
                }

                Parameters functionUnitParameters = functionUnit.FunctionSymbol.FunctionType.Parameters;

                // One slot per declared parameter, each starting as Maybe, so a parameter not seen
                // at exit never counts as validated.
                m_parameterPostconditions = new NullState[functionUnitParameters.Count];
                for (int i = 0; i < m_parameterPostconditions.Length; i++)
                {
                    m_parameterPostconditions[i] = new NullState(YesNoMaybe.Maybe);
                }

                // Each source operand of the last exit instruction that roots to a parameter
                // overwrites that parameter's slot with its null state at exit.
                foreach (Operand operand in functionUnit.LastExitInstruction.SourceOperands)
                {
                    Operand rootOperand = copyAnalysisResult.GetRootOperand(operand);
                    int parameterIndex = rootOperand.GetDefinedParameterIndex();
                    if (parameterIndex >= 0)
                    {
                        m_parameterPostconditions[parameterIndex] = nullAnalysisResult.GetOperandState(operand);
                    }
                }
            }

            public bool IsArgumentValidated(int index)
            {
                // Indices past the declared parameters, for example extra positional arguments,
                // are never treated as validated.
                if (index >= m_parameterPostconditions.Length)
                {
                    return false;
                }
                return m_parameterPostconditions[index].State == YesNoMaybe.Yes;
            }
        }
        #endregion Tasks

        #region Generic null validation

        /// <summary>
        /// Matches any custom attribute whose type name, with everything up to the last period
        /// removed, equals "ValidatedNotNullAttribute" ignoring case. So both
        /// "A.B.ValidatedNotNullAttribute" and a name with no namespace match, whatever namespace
        /// is used.
        /// </summary>
        private static bool HasValidationAttribute(ParameterSymbol parameterSymbol)
        {
            if (parameterSymbol != null && parameterSymbol.AttributeSymbolList != null)
            {
                foreach (AttributeSymbol attributeSymbol in parameterSymbol.AttributeSymbolList)
                {
                    if (attributeSymbol.Kind == AttributeSymbolKind.CustomAttribute)
                    {
                        var aggregateType = attributeSymbol.Type as AggregateType;
                        if (aggregateType != null && aggregateType.TypeSymbol != null)
                        {

                            string name = aggregateType.TypeSymbol.NameString;
                            int lastPeriod = name.LastIndexOf('.');
                            
                            if (lastPeriod > 0)
                            {
                                name = name.Substring(lastPeriod + 1);
                            }

                            if (string.Equals(name, "ValidatedNotNullAttribute", StringComparison.OrdinalIgnoreCase))
                                return true;

                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the dereferences that no validation covers. A parameter with no validating call
        /// keeps all its dereferences. If any validating call's callee is the Code Contracts
        /// Requires helper, the result is empty and nothing is reported for that parameter.
        /// </summary>
        private static List<ViolationLocation> GetNonValidatedViolationLocations(KeyValuePair<ParameterSymbol, List<ViolationLocation>> violationPair,
            IDictionary<ParameterSymbol, List<CallInstruction>> validatedParameters,
            CalleeCallNodeInput<FunctionSummary> summaries)
        {
            List<CallInstruction> list;
            if (!validatedParameters.TryGetValue(violationPair.Key, out list))
            {
                return violationPair.Value;
            }

            if (summaries != null)
            {
                foreach (FunctionSummary item in list.Select(instruction => summaries[instruction.CallSiteReference.ParentCallEdge.CalleeCallNode]))
                {
                    if (item != null && item.IsCodeContractRequiresFunction)
                    {
                        return new List<ViolationLocation>();
                    }
                }
            }

            Graph graph = null;
            Sparse sparse = Sparse.New(null);
            foreach (CallInstruction instruction in list)
            {
                // The bit marks the block that follows the validating call's normal, non-exception
                // completion, so the validation takes effect only after the call returns.
                sparse.SetBit(instruction.BasicBlock.UniqueNonEHSuccessorBlock.Id);
                if (graph == null)
                {
                    // The graph is taken from the first call's block; every call in the list
                    // belongs to this function, so they share one graph.
                    graph = instruction.BasicBlock.Graph;
                }
            }

            var nonValidated = new List<ViolationLocation>();
            // A dereference is kept only when its block is not dominated by the set of marked
            // successor blocks.
            foreach (ViolationLocation location in violationPair.Value.Where(location => !graph.Dominates(sparse, location.Instruction.BasicBlock, true)))
            {
                nonValidated.Add(location);
            }

            return nonValidated;
        }

        /// <summary>
        /// Sorts the caller's list in place, using ViolationLocation.CompareTo, and needs at least
        /// one element; AnalyzeFunction calls it only when Count &gt; 0.
        /// </summary>
        private static ViolationLocation GetLexicallyFirstViolationLocation(List<ViolationLocation> violationLocations)
        {
            violationLocations.Sort();
            return violationLocations[0];
        }

        /// <summary>
        /// Pairs a dereferencing instruction with the operand that dereferences, and orders
        /// locations by source position so the earliest can be reported.
        /// </summary>
        private struct ViolationLocation : IComparable<ViolationLocation>
        {
            public Instruction Instruction
            {
                get { return m_instruction; }
            }

            public Operand Operand
            {
                get { return m_operand; }
            }

            public ViolationLocation(Instruction instruction, Operand operand)
            {
                m_instruction = instruction;
                m_operand = operand;
            }

            private static int CompareInstructionLocations(Instruction left, Instruction right)
            {
                int lineNumberDiff = (int)(left.GetLineNumber() - right.GetLineNumber());
                if (lineNumberDiff != 0)
                {
                    return lineNumberDiff;
                }

                return left.GetColumnNumber() - right.GetColumnNumber();
            }

            public int CompareTo(ViolationLocation other)
            {
                // The same instruction compares equal, which also covers two default locations
                // whose instructions are both null.
                if (Instruction == other.Instruction)
                {
                    return 0;
                }

                if (other.Instruction == null)
                {
                    return -1;
                }
                return CompareInstructionLocations(Instruction, other.Instruction);
            }

            #region Data members

            private Instruction m_instruction;
            private Operand m_operand;

            #endregion Data members
        }

        /// <summary>
        /// String.IsNullOrEmpty(string) returning bool; IsValidCallInstruction accepts it as a null
        /// check inside a Code Contracts condition.
        /// </summary>
        private static readonly MethodReference s_stringIsNullOrEmpty = new NamedMethodReference(
            TypeReference.String,
            "IsNullOrEmpty",
            false,
            TypeReference.Boolean,
            TypeReference.StringPointer
            );

        /// <summary>
        /// String.IsNullOrWhiteSpace(string) returning bool; it is accepted in the same way as
        /// IsNullOrEmpty.
        /// </summary>
        private static readonly MethodReference s_stringIsNullOrWhiteSpace = new NamedMethodReference(
            TypeReference.String,
            "IsNullOrWhiteSpace",
            false,
            TypeReference.Boolean,
            TypeReference.StringPointer
            );

        /// <summary>
        /// Compared with the first entry of the Requires callee's argument type list, so that only
        /// ArgumentNullException-throwing Requires calls count as validation.
        /// </summary>
        private static readonly TypeReference s_argumentNullExceptionTypePointer = new PointerTypeReference(new NamedTypeReference("System.ArgumentNullException"));
        #endregion Generic null validation
    }
}
