/*
 * Base class for the data-access classes. Its checks classify the machine from the first entry
 * returned by InitialValuesBusiness.InitValues(). Each check fetches that entry again and compares
 * one upper-cased field with fixed upper-case names, so the match ignores case.
 */
using System;
using Business.DataAccess.Interfaces;
namespace Business.DataAccess
{
    public abstract class Data: IData
    {
        protected Data() {  }

        public bool IsThinkPad()
        {
            string machineType = InitialValuesBusiness.InitValues()[0]["MachineType"].ToUpper();
            return machineType == "THINK" || machineType == "THINKPAD";
        }

        public bool IsIdea()
        {
            string machineType = InitialValuesBusiness.InitValues()[0]["MachineType"].ToUpper();
            return machineType == "LENOVOCONSUMER" || machineType == "IDEAPAD";
        }

        public bool IsNotebook()
        {
            string chassisTypes = InitialValuesBusiness.InitValues()[0]["ChassisTypes"].ToUpper();
            return chassisTypes == "Portable".ToUpper();
        }

        public bool IsEdge()
        {
            string machineTypeExtension = InitialValuesBusiness.InitValues()[0]["MachineTypeExtension"].ToUpper();
            return machineTypeExtension == "THINKPADEDGE";
        }

    }
}
