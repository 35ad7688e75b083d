/*
 * Looks up a class in this assembly by its full name and picks the first public method whose name
 * and parameter count match. It calls that method by reflection and runs the method's
 * OnMethodBoundaryAspect hooks around the call by hand: OnEntry first, then OnException with the
 * unwrapped exception, with OnExit always last. ToListDictionary then turns whatever came back
 * into a list of string dictionaries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using PostSharp.Aspects;

namespace RenvoVel
{
    /// <summary>
    /// Calls a controller method by name for the command relay and the HTTP service.
    /// </summary>
    public static class Lib
    {
        private const string RESULT = "Result";

        /// <summary>
        /// Finds namespaceName.className in this assembly and calls its public method with as many
        /// parameters as args holds, on a new instance unless the method is static.
        /// </summary>
        public static List<Dictionary<string, string>> InvokeMethod(string namespaceName, string className, string methodName, object[] args)
        {
            Type type = typeof(Lib).Assembly.GetType(namespaceName + "." + className);
            if (type == null)
                throw new ArgumentException("Class not found: " + namespaceName + "." + className);

            // Overloads are told apart only by parameter count, so two overloads with the same
            // count resolve to whichever GetMethods lists first.
            MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null)
                throw new ArgumentException("Method not found: " + className + "." + methodName + " with " + args.Length + " arguments");

            // An instance method needs a public parameterless constructor on its class, since
            // CreateInstance is called without arguments.
            object target = method.IsStatic ? null : Activator.CreateInstance(type);
            // Nothing weaves the aspects on the method, so their hooks run around the call here.
            OnMethodBoundaryAspect[] aspects = (OnMethodBoundaryAspect[])method.GetCustomAttributes(typeof(OnMethodBoundaryAspect), true);
            MethodExecutionArgs aspectArgs = new MethodExecutionArgs { Method = method };
            object result;
            try
            {
                foreach (OnMethodBoundaryAspect aspect in aspects)
                    aspect.OnEntry(aspectArgs);
                result = method.Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                aspectArgs.Exception = ex.InnerException;
                foreach (OnMethodBoundaryAspect aspect in aspects)
                    aspect.OnException(aspectArgs);
                // Rethrowing the inner exception this way keeps its own stack trace and drops the
                // reflection wrapper; the throw below is never reached.
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
            finally
            {
                // OnExit runs whether the call succeeded or threw, and after OnException when it
                // threw.
                foreach (OnMethodBoundaryAspect aspect in aspects)
                    aspect.OnExit(aspectArgs);
            }
            return ToListDictionary(result);
        }

        /// <summary>
        /// The order of the checks matters: a string is IEnumerable, so it must be kept out of the
        /// enumerable branch. Otherwise it would be split into characters; instead it is wrapped
        /// whole, as a returned 42 becomes [{"Result":"42"}].
        /// </summary>
        private static List<Dictionary<string, string>> ToListDictionary(object result)
        {
            if (result == null)
                return null;
            if (result is List<Dictionary<string, string>>)
                return (List<Dictionary<string, string>>)result;
            if (result is IEnumerable && !(result is string))
                return Util.Util.ConvertToListDictionary(((IEnumerable)result).Cast<object>());
            if (result.GetType().IsPrimitive || result is string)
                return new List<Dictionary<string, string>> { new Dictionary<string, string> { { RESULT, result.ToString() } } };
            return Util.Util.ConvertToListDictionary(new[] { result });
        }
    }
}
