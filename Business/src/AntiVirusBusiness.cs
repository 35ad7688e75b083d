namespace Business {
    using System;
    using System.Collections.Generic;
    using Entity;
    using Business.DataAccess;
    using Util;
    using Business.DataAccess.Interfaces;

    /// <summary>
    /// Picks one antivirus product and attaches at most one alert to it.
    /// </summary>
    public class AntiVirusBusiness : Business<List<Entity.AntiVirus>, IAntivirusData> {
        public AntiVirusBusiness() {
            this.bk = new AntivirusData();
        }

        public AntiVirusBusiness(IAntivirusData avData) : base(avData) { ; }

        /// <summary>
        /// Obtém a flag de customização do antivirus.
        /// </summary>
        /// <returns></returns>
        public override CustomFlagsEnum GetFlag() {
            return CustomFlagsEnum.Security_ShowVirusProtectionAlert_SA;
        }

        /// <summary>
        /// Obtém o alerta principal a ser mostrado na aplicação
        /// </summary>
        /// <returns></returns>
        public override Entity.Alert GetMainAlert(List<Entity.Alert> alerts) {
            // GetInformation returns at most one entry, so index 0 is the chosen product.
            List<AntiVirus> antivirus = GetInformation();
            Entity.Alert retorno = null;

            if (antivirus != null && antivirus.Count > 0 &&
                antivirus[0].Alert != null) {

                // Alert foi adicionado pelo RemindMeLater?
                foreach (var item in alerts) {
                    // A RemindMeType above -1 means this alert is already queued for later, so no
                    // main alert is returned. alerts must not be null whenever the product carries
                    // an alert.
                    if (item.RemindMeType > -1 && item.Id == antivirus[0].Alert.Id) {
                        return retorno;
                    }
                }

                retorno = antivirus[0].Alert;
            }


            return retorno;
        }

        /// <summary>
        /// Obtém o antivirus instalado com status de scanning enabled = TRUE and Status de Uptodate = TRUE
        /// </summary>
        /// <returns></returns>
        public override List<AntiVirus> GetInformation() {
            List<AntiVirus> retorno = new List<AntiVirus>();

            List<AntiVirus> antivirusData = bk.GetAntivirusData(); // A partir de uma camada de acesso a dados que busca a informação em algum local

            AntiVirus att = null;

            // Without an installed, enabled and up-to-date entry, an enabled one is kept first, then
            // an up-to-date one, and a product not installed only when nothing else is listed.
            // Values are compared as exact lowercase strings.
            foreach (var item in antivirusData) {
                if (item.AntivirusInstalled.Equals("true")) {
                    if (item.ScanningStatusEnabled.Equals("true") && item.UpToDateStatus.Equals("true")) {
                        att = item;
                        break;
                    } else {
                        if (item.ScanningStatusEnabled.Equals("true"))
                            att = item;
                        else if (att == null || (att.ScanningStatusEnabled.Equals("false") && item.UpToDateStatus.Equals("true")))
                            att = item;
                        else if (att.AntivirusInstalled.Equals("false"))
                            att = item;
                    }
                } else if (att == null) {
                    att = item;
                }
            }


            // An empty data list yields an empty result and no alert.
            if (att != null) {
                CreateAlert(att);
                retorno.Add(att);
            }
            return retorno;
        }

        #region Metodos privados
        /// <summary>
        /// Cria os alerts de antivirus
        /// </summary>
        /// <param name="antivirus"></param>
        private void CreateAlert(AntiVirus antivirus) {
            Entity.Alert antivirusAlert = new Entity.Alert();
            antivirusAlert.Id = "VirusProtectionPerformance";
            antivirusAlert.Title = "VirusProtectionAlertTitle";
            antivirusAlert.Category = "VirusProtectionPerformance";
            antivirusAlert.Module = "virusScreen";
            antivirusAlert.Menu = "security";
            antivirusAlert.ImgToken = "virusProtectionAlert";
            antivirusAlert.Img = null;
            antivirusAlert.TargetPipe = null;
            antivirusAlert.Ignored = false;
            antivirusAlert.Visible = true; // by default, all alerts are visible

            // The order sets priority: not installed, then disabled, then out of date. If no field
            // equals "false", Alert is left as it was.
            if (antivirus.AntivirusInstalled == "false") {
                antivirusAlert.Type = "Critical";
                antivirusAlert.Description = "VirusAlertNotInstalled";
                antivirus.Alert = antivirusAlert;
            } else if (antivirus.ScanningStatusEnabled == "false") {
                antivirusAlert.Type = "Critical";
                antivirusAlert.Description = "VirusAlertDisabled";
                antivirus.Alert = antivirusAlert;
            } else if (antivirus.UpToDateStatus == "false") {
                antivirusAlert.Type = "NonCritical";
                antivirusAlert.Description = "VirusAlertOutOfDate";
                antivirus.Alert = antivirusAlert;
            }
        }

        #endregion
    }
}
