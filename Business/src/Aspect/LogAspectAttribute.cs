using System;
using PostSharp.Aspects;

namespace Business.Aspect
{
    // This class is a custom PostSharp attribute the contains aspect-oriented
    // code in its overridden methods.
    [Serializable]
    public class LogAspectAttribute : OnMethodBoundaryAspect
    {
        // This method is invoked before the execution of the target method.
        public override void OnEntry(MethodExecutionArgs args)
        {
            // Logged before the target method body runs.
            Logger.getInstance().info(string.Format("Entering method {0}.{1}", args.Method.DeclaringType, args.Method.Name));
        }

        // This method is invoked after the successful execution of the target method.
        public override void OnExit(MethodExecutionArgs args)
        {
            // In PostSharp this runs after the method returns, even when it ends with an
            // exception.
            Logger.getInstance().info(string.Format("Leaving method {0}.{1}", args.Method.DeclaringType, args.Method.Name));
        }

        public override void OnException(MethodExecutionArgs args)
        {
            // Only the message and stack trace are logged; the exception is not handled here, so
            // it still reaches the caller.
            Exception e = args.Exception;

            Logger.getInstance().error("EXCEPTION: ", e.Message, " - Stack Trace: ", e.StackTrace);
        }
    }
}
