using System;

/// <summary>
/// Logs an exception with its stack trace; never throws.
/// </summary>
public class ErrorHandler
{
    private static readonly ErrorHandler instance = new ErrorHandler();

    public static ErrorHandler getInstance()
    {
        return instance;
    }

    public void handle(Exception ex)
    {
        if (ex != null)
            Logger.getInstance().error("EXCEPTION: ", ex.GetType().Name, ": ", ex.Message, " - Stack Trace: ", ex.StackTrace);
    }
}
