// Stand-in for the Code Analysis Phoenix engine (Microsoft.VisualStudio.CodeAnalysis.Phoenix.Extensibility):
// the plug-in surface of a rule, and a small runner in the host's place that loads the rules and
// runs their tasks over hand-built function units.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using Phx;
using Phx.Graphs;
using Phx.IR;
using Microsoft.VisualStudio.CodeAnalysis.Phoenix.Dataflow;

namespace Microsoft.VisualStudio.CodeAnalysis.Phoenix.Extensibility
{
    /// <summary>
    /// Marks a rule, with its id and the category type whose resources hold its texts.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class LocalizedFxCopRuleAttribute : Attribute
    {
        public LocalizedFxCopRuleAttribute(string ruleId, Type category)
        {
            RuleId = ruleId;
            Category = category;
        }

        public string RuleId { get; private set; }

        public Type Category { get; private set; }

        public string HelpUrl { get; set; }
    }

    public enum FunctionUnitTargetState
    {
        Normalized
    }

    /// <summary>
    /// Marks a method of a rule that the host runs on each function unit.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class FunctionUnitTaskAttribute : Attribute
    {
        public FunctionUnitTaskAttribute(FunctionUnitTargetState targetState)
        {
        }
    }

    public abstract class PhoenixRule
    {
        /// <summary>
        /// Makes a warning at the instruction's line and column whose text is the named resolution
        /// from the rule's resources, formatted with the arguments.
        /// </summary>
        protected ViolationMessage ReportLocalizedWarningWithResolution(Instruction instruction, string messageId,
            string resolutionName, params object[] arguments)
        {
            var rule = GetType().GetCustomAttribute<LocalizedFxCopRuleAttribute>();
            string resolution = new ResourceManager(rule.Category).GetString(GetType().Name + "." + resolutionName, CultureInfo.CurrentUICulture);
            return new ViolationMessage(rule.RuleId, string.Format(CultureInfo.CurrentCulture, resolution, arguments),
                instruction.GetLineNumber(), instruction.GetColumnNumber()) { MessageId = messageId };
        }
    }

    public sealed class ViolationMessage
    {
        public ViolationMessage(string ruleId, string text, uint lineNumber, int columnNumber)
        {
            RuleId = ruleId;
            Text = text;
            LineNumber = lineNumber;
            ColumnNumber = columnNumber;
        }

        public string RuleId { get; private set; }

        public string Text { get; private set; }

        public uint LineNumber { get; private set; }

        public int ColumnNumber { get; private set; }

        public string MessageId { get; set; }
    }

    public sealed class WarningEmitter
    {
        private readonly List<ViolationMessage> m_warnings = new List<ViolationMessage>();

        public void Add(ViolationMessage warning)
        {
            m_warnings.Add(warning);
        }

        internal List<ViolationMessage> Warnings
        {
            get { return m_warnings; }
        }
    }

    /// <summary>
    /// Where a task stores a value per function, keyed by the function's call node.
    /// </summary>
    public sealed class CallNodeOutput<T>
    {
        private readonly IDictionary<CallNode, T> m_store;

        public CallNodeOutput(IDictionary<CallNode, T> store)
        {
            m_store = store;
        }

        public void SetValue(CallNode callNode, T value)
        {
            m_store[callNode] = value;
        }
    }

    /// <summary>
    /// The values stored for the callees, by their call nodes; the default where none is stored.
    /// </summary>
    public sealed class CalleeCallNodeInput<T>
    {
        private readonly IDictionary<CallNode, T> m_store;

        public CalleeCallNodeInput(IDictionary<CallNode, T> store)
        {
            m_store = store;
        }

        public T this[CallNode callNode]
        {
            get
            {
                T value;
                return m_store.TryGetValue(callNode, out value) ? value : default(T);
            }
        }
    }

    public interface IExpressionFormatter
    {
        string FormatExpression(Operand operand, CultureInfo culture);
    }

    /// <summary>
    /// Formats an operand as the source expression it stands for: a variable by its name.
    /// </summary>
    internal sealed class ExpressionFormatter : IExpressionFormatter
    {
        public string FormatExpression(Operand operand, CultureInfo culture)
        {
            return operand.ToString();
        }
    }

    /// <summary>
    /// Runs rules in the host's place: the tasks that store per-function values run on every unit
    /// before the tasks that read them, as the engine's bottom-up order over the call graph
    /// ensures.
    /// </summary>
    public static class RuleRunner
    {
        /// <summary>
        /// Creates each rule of the assembly, runs its tasks on each function unit and returns the
        /// warnings.
        /// </summary>
        public static IList<ViolationMessage> Run(Assembly ruleAssembly, params FunctionUnit[] functionUnits)
        {
            var warningEmitter = new WarningEmitter();
            var stores = new Dictionary<Type, object>();
            var services = new Dictionary<Type, object>
            {
                { typeof(WarningEmitter), warningEmitter },
                { typeof(SharedCopyAnalysisResult), new SharedCopyAnalysisResult() },
                { typeof(SharedNullAnalysisResult), new SharedNullAnalysisResult() },
                { typeof(IExpressionFormatter), new ExpressionFormatter() }
            };

            foreach (Type ruleType in ruleAssembly.GetTypes().Where(type => type.IsSubclassOf(typeof(PhoenixRule))
                && type.IsDefined(typeof(LocalizedFxCopRuleAttribute))))
            {
                object rule = Activator.CreateInstance(ruleType, true);
                var tasks = ruleType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(method => method.IsDefined(typeof(FunctionUnitTaskAttribute)))
                    .OrderBy(method => method.GetParameters().Any(parameter => IsStore(parameter.ParameterType, typeof(CallNodeOutput<>))) ? 0 : 1);
                foreach (MethodInfo task in tasks)
                {
                    foreach (FunctionUnit functionUnit in functionUnits)
                    {
                        task.Invoke(rule, task.GetParameters().Select(parameter =>
                            GetArgument(parameter.ParameterType, functionUnit, services, stores)).ToArray());
                    }
                }
            }

            return warningEmitter.Warnings;
        }

        private static bool IsStore(Type type, Type storeType)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == storeType;
        }

        /// <summary>
        /// Hands in a task's parameter by its type; the outputs and inputs of one value type share
        /// one store.
        /// </summary>
        private static object GetArgument(Type type, FunctionUnit functionUnit, IDictionary<Type, object> services,
            IDictionary<Type, object> stores)
        {
            if (type == typeof(FunctionUnit))
            {
                return functionUnit;
            }

            if (IsStore(type, typeof(CallNodeOutput<>)) || IsStore(type, typeof(CalleeCallNodeInput<>)))
            {
                Type valueType = type.GetGenericArguments()[0];
                object store;
                if (!stores.TryGetValue(valueType, out store))
                {
                    store = Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(typeof(CallNode), valueType));
                    stores[valueType] = store;
                }
                return Activator.CreateInstance(type, store);
            }

            return services[type];
        }
    }
}
