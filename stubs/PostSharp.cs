// Stands in for PostSharp's aspect base types (PostSharp.Aspects). Nothing weaves here: a caller (Lib.InvokeMethod) runs the hooks itself. Keeps no data ($STUBS_DATA unused).
using System;
using System.Reflection;

namespace PostSharp.Aspects
{
    /// <summary>What the hooks see of the call: the method, and the exception it threw.</summary>
    public class MethodExecutionArgs
    {
        public MethodBase Method { get; set; }
        public Exception Exception { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor, AllowMultiple = true, Inherited = true)]
    public abstract class OnMethodBoundaryAspect : Attribute
    {
        public virtual void OnEntry(MethodExecutionArgs args) { }
        public virtual void OnExit(MethodExecutionArgs args) { }
        public virtual void OnException(MethodExecutionArgs args) { }
    }
}
