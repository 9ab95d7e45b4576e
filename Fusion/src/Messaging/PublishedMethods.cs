/*
 * Connects delegate types to methods marked with PublishedMethodAttribute. Find picks, for each
 * publisher, a public method named like the delegate type. Bind compiles a delegate that passes
 * the boxed arguments to Call. Call invokes the method by reflection and reshapes the result to
 * the delegate's return type: it wraps values in tasks, awaits or blocks on tasks, and converts
 * convertible values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace Fusion.Messaging
{
    /// <summary>
    /// Finds the <see cref="PublishedMethodAttribute"/> methods named as a delegate type and binds them to that delegate type,
    /// adapting their results (a value where a task is asked for, and the reverse).
    /// </summary>
    public static class PublishedMethods
    {
        /// <summary>
        /// Pairs a chosen method with the object to call it on and the thread setting from its
        /// attribute.
        /// </summary>
        public sealed class Publication
        {
            public object Target { get; set; }
            public MethodInfo Method { get; set; }
            public InvokeIn InvokeIn { get; set; }
        }

        /// <summary>
        /// Gets, for each publisher that has one, its published method named as the delegate type that fits the delegate's parameters best.
        /// </summary>
        public static IEnumerable<Publication> Find(IEnumerable<object> publishers, Type delegateType)
        {
            var parameterTypes = delegateType.GetMethod("Invoke").GetParameters().Select(p => p.ParameterType).ToArray();
            foreach (var target in publishers)
            {
                // A candidate needs at least as many parameters as the delegate, with every extra
                // one optional. Methods whose leading parameters each accept the delegate's types
                // rank first, then the one with fewer parameters wins, so a lower-ranked method is
                // still chosen when no better one exists.
                var method = target.GetType()
                    .GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .Where(m => m.Name == delegateType.Name && m.IsDefined(typeof(PublishedMethodAttribute)))
                    .Select(m => new { Method = m, Parameters = m.GetParameters() })
                    .Where(m => m.Parameters.Length >= parameterTypes.Length && m.Parameters.Skip(parameterTypes.Length).All(p => p.IsOptional))
                    .OrderBy(m => parameterTypes.Where((t, i) => m.Parameters[i].ParameterType.IsAssignableFrom(t)).Count() == parameterTypes.Length ? 0 : 1)
                    .ThenBy(m => m.Parameters.Length)
                    .Select(m => m.Method)
                    .FirstOrDefault();
                // Publishers with no matching method are skipped, and the results are produced
                // lazily as they are enumerated.
                if (method != null)
                {
                    yield return new Publication { Target = target, Method = method, InvokeIn = method.GetCustomAttribute<PublishedMethodAttribute>().InvokeIn };
                }
            }
        }

        /// <summary>
        /// Creates a delegate of the given type that calls the published method.
        /// </summary>
        public static TDelegate Bind<TDelegate>(Publication publication) where TDelegate : class
        {
            var invoke = typeof(TDelegate).GetMethod("Invoke");
            var parameters = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            // Delegate arguments are boxed in order, and parameters beyond them get their declared
            // default values.
            var arguments = publication.Method.GetParameters().Select((p, i) => i < parameters.Length
                ? Expression.Convert(parameters[i], typeof(object))
                : (Expression)Expression.Constant(p.DefaultValue, typeof(object)));
            Expression call = Expression.Call(
                typeof(PublishedMethods).GetMethod(nameof(Call), BindingFlags.NonPublic | BindingFlags.Static),
                Expression.Constant(publication.Method),
                Expression.Constant(publication.Target, typeof(object)),
                Expression.NewArrayInit(typeof(object), arguments),
                Expression.Constant(invoke.ReturnType, typeof(Type)));
            // Call returns object, so a non-void delegate casts or unboxes the result to its
            // return type.
            var body = invoke.ReturnType == typeof(void) ? call : Expression.Convert(call, invoke.ReturnType);
            return Expression.Lambda<TDelegate>(body, parameters).Compile();
        }

        private static object Call(MethodInfo method, object target, object[] arguments, Type resultType)
        {
            object result;
            try
            {
                result = method.Invoke(target, arguments);
            }
            catch (TargetInvocationException exception)
            {
                // Rethrows the method's own exception with its stack trace instead of the
                // reflection wrapper.
                ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                throw;
            }

            if (resultType == typeof(void))
            {
                return null;
            }

            if (resultType == typeof(Task))
            {
                // A non-task result under a Task delegate becomes an already completed task.
                return result as Task ?? Task.FromResult<object>(null);
            }

            if (resultType.IsGenericType && resultType.GetGenericTypeDefinition() == typeof(Task<>))
            {
                if (resultType.IsInstanceOfType(result))
                {
                    return result;
                }

                var valueType = resultType.GetGenericArguments()[0];
                // A task of another type is awaited and its result converted. A plain value, such
                // as int 5 for Task<long>, is converted and wrapped as a completed Task<long> of
                // 5.
                var adapt = result is Task task ? nameof(ContinueAs) : nameof(FromResult);
                return typeof(PublishedMethods).GetMethod(adapt, BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(valueType).Invoke(null, new[] { result });
            }

            // A task returned to a non-task delegate is waited on synchronously, which blocks the
            // caller until it finishes.
            return ConvertTo(result is Task pending ? ResultOf(pending) : result, resultType);
        }

        private static Task<T> FromResult<T>(object value)
        {
            return Task.FromResult((T)ConvertTo(value, typeof(T)));
        }

        private static async Task<T> ContinueAs<T>(object task)
        {
            await (Task)task;
            return (T)ConvertTo(ResultOf((Task)task), typeof(T));
        }

        private static object ResultOf(Task task)
        {
            task.GetAwaiter().GetResult();
            // A non-generic task has no result and gives null.
            return task.GetType().IsGenericType ? task.GetType().GetProperty("Result").GetValue(task) : null;
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null)
            {
                // Null becomes the default of a value type, such as 0, so the unboxing in the
                // bound delegate does not throw.
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }

            // Values already of the type, or not IConvertible, pass through unchanged. Others go
            // through Convert.ChangeType, which throws when no conversion exists.
            return type.IsInstanceOfType(value) || !(value is IConvertible) ? value : Convert.ChangeType(value, type);
        }
    }
}
