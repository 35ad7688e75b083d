using System;

namespace Business
{
    /// <summary>
    /// Writes a line where a hardware scan's output goes: the hardware scan endpoint when one is
    /// set, otherwise the console.
    /// </summary>
    public class OutputProxy
    {
        public void WriteLine(string output)
        {
            if (SocketProxy.CURRENT_HW_SCAN_ENDPOINT != null)
                SocketProxy.getInstance(SocketProxy.CURRENT_HW_SCAN_ENDPOINT).WriteLine(output);
            else
                Console.WriteLine(output);
        }
    }
}
