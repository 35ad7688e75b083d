/*
 * Passes checkup requests straight to the business layer, creating a new business object on each
 * call and returning its result unchanged.
 */
using Business;
using Business.Aspect;
using Business.DataAccess.Interfaces;
using Entity;
using System.Collections.Generic;

namespace RenvoVel
{    
    public class CheckupController
    {
        [LogAspectAttribute]
        public CheckupController()
        {
        }

        [LogAspectAttribute]
        public List<DeviceManagerInfo> GetDeviceManagerInfo()
        {            
            var dmBusiness = new DeviceManagerBusiness();
            return dmBusiness.GetInformation();

        }

        [LogAspectAttribute]
        public int StartDiag(string selectedModuleTokens)
        {            
            var diagBusiness = new DiagBusiness();
            // The token string is passed on as it is, and the int result comes straight from
            // DiagBusiness.
            return diagBusiness.StartDiag(selectedModuleTokens);
        }

    }

    
}
