/*
 * Raises a single non-critical alert asking for recovery media when no recovery path is found, and
 * gates it with a custom flag. Create reads the path from RecoveryMediaBusiness and appends to the
 * inherited Alerts list; the base constructor has already run Create once. GetMainAlert calls
 * Create again and offers the first entry of the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Entity;

namespace Business.Alert
{
    public sealed class RecoveryMediaAlertBusiness : AlertBusiness, IBusiness
    {
        protected override List<Entity.Alert> Create()
        {
            Entity.Alert alert = null;

            List<Dictionary<string, string>> recoveryMedia = RecoveryMediaBusiness.getRecoveryMediaPath();

            // Only an empty path raises the alert; a null or "-" path does not, and IsValid covers
            // those values instead.
            if (recoveryMedia[0]["RecoveryPath"] == "")
            {
                alert = new Entity.Alert
                {
                    Id = "RecoveryMediaPerformance",
                    Title = "RecoveryMediaAlert",
                    Category = "RecoveryMediaPerformance",
                    Description = "RecoveryMediaAlertDescription",
                    Type = "NonCritical",
                    Module = "recoveryMediaScreen",
                    Menu = "system",
                    TargetPipe = null,
                    Ignored = false,
                    Visible = true,
                    Img = "recoveryMediaAlert"
                };
                
                Alerts.Add(alert);
            }
            
            return Alerts.Count == 0 ? null : Alerts;
        }

        public CustomFlagsEnum GetFlag()
        {
            return CustomFlagsEnum.System_ShowRecoveryMediaAlert_SA;
        }

        public bool IsValid()
        {
            bool enableTab = true;
            if (RecoveryMediaBusiness.IsIdea() == false)
            {
                List<Dictionary<string, string>> recoveryMedia = RecoveryMediaBusiness.getRecoveryMediaPath();
                // On non-Idea machines, a null path or "-" (no recovery volume found) disables the
                // tab; Idea machines always pass this step.
                if (recoveryMedia[0]["RecoveryPath"] == null || recoveryMedia[0]["RecoveryPath"].Equals("-"))
                    enableTab = false;
            }
            return enableTab && LargeEnterpriseBusiness.IsCustomFlagEnabled(GetFlag());
        }

        public Entity.Alert GetMainAlert(List<Entity.Alert> alerts)
        {
            var alertList = Create();
            Entity.Alert alertToAdd = null;
            // The alert is suppressed when the caller's list already holds the same Id with
            // RemindMeType above -1.
            if (alertList != null && alertList.Count > 0 && alerts.Any(a => a.RemindMeType > -1 && a.Id == alertList[0].Id) == false)
            {
                alertToAdd = alertList[0];
            }
            return alertToAdd;
        }
    }
}
