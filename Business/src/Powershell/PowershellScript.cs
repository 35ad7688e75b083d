using System.Collections.ObjectModel;
using System.Management.Automation;

namespace Business.Powershell
{
    /// <summary>
    /// Runs a PowerShell script text in this process and returns the objects it writes.
    /// </summary>
    public class PowershellScript
    {
        private readonly string script;

        public PowershellScript(string script)
        {
            this.script = script;
        }

        public Collection<PSObject> Run()
        {
            using (PowerShell shell = PowerShell.Create())
                return shell.AddScript(script).Invoke();
        }
    }
}
