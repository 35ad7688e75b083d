/*
 * Process entry point that hands one HTTPService instance to the service control manager.
 */
using System.ServiceProcess;

namespace LORRILIAWinService
{
    static class Service
    {
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]{new HTTPService()} ;
            ServiceBase.Run(ServicesToRun);
        }
    }
}
