/*
 * Builds firewall alerts from the firewall data. Each entry whose Enabled value reads exactly
 * "false" adds one non-critical alert to the inherited Alerts list, and that list is returned, or
 * null when it stays empty.
 */
namespace Business.Alert {
    using System;
    using System.Collections.Generic;
    using Util;

    public sealed class FirewallAlertBusiness : AlertBusiness {
        [Obsolete]
        protected override List<Entity.Alert> Create() {
            //Get Firewall Alerts
            List<Dictionary<string, string>> firewallInfo = FirewallBusiness.GetFireWallData();
            //Verificar o status do firewall
            foreach( Dictionary<string, string> firewall in firewallInfo ) {
                // The comparison is case-sensitive, so values such as "False" or "0" raise no
                // alert, and an entry without an "Enabled" key makes the dictionary indexer throw.
                if( Util.GetValue( firewall["Enabled"] ) == "false" ) {
                    Entity.Alert firewallDataAlert = new Entity.Alert();
                    firewallDataAlert.Id = "FirewallPerformance";
                    firewallDataAlert.Title = "FirewallAlertTitle";
                    firewallDataAlert.Category = "FirewallPerformance";
                    firewallDataAlert.Module = "firewallScreen";
                    firewallDataAlert.Menu = "security";
                    firewallDataAlert.Img = "firewallAlert";
                    firewallDataAlert.TargetPipe = null;
                    firewallDataAlert.Ignored = false;
                    firewallDataAlert.Visible = true; // by default, all alerts are visible
                    firewallDataAlert.Type = "NonCritical";
                    firewallDataAlert.Description = "FirewallDisabledAlert";
                    // Each disabled entry appends its own alert, so two disabled entries give two
                    // alerts with the same Id.
                    this.Alerts.Add( firewallDataAlert );
                }
            }
            // retornar os alertas criados
            return Alerts.Count == 0 ? null : Alerts;
        }
    }
}
