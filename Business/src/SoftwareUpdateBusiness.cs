/*
 * Turns Windows Update and TVSU data from the data layer into alerts for the system menu and picks
 * the one to show first. GetInformation fills SoftwareUpdatesInfo through bk, then attaches the
 * alerts built by GetAlert, which GetMainAlert reads. Alerts depend on the days since the last
 * update: under 30 gives none, 30 to 60 gives NonCritical, and over 60 or never updated gives
 * Critical. The static helpers marked Obsolete read the TVSU install path and last check date
 * straight from the registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace Business
{
    using Util;

    /// <summary>
    /// Responsavel por regras de negócio ligadas ao componente de atualização de software
    /// </summary>
    public class SoftwareUpdateBusiness : Business<Entity.SoftwareUpdatesInfo, DataAccess.Interfaces.ISoftwareUpdateData>
    {
        // construtor
        public SoftwareUpdateBusiness()
        {
            //Instancia o objeto de acesso a dados desse componente
            this.bk = new DataAccess.SoftwareUpdateData();
        }

        /// <summary>
        /// Lets a caller supply its own data layer in place of SoftwareUpdateData.
        /// </summary>
        public SoftwareUpdateBusiness(DataAccess.Interfaces.ISoftwareUpdateData data)
            : base(data)
        {
        }

        /// <summary>
        /// Retorna a flag customizada que controla este componente
        /// </summary>
        /// <returns>A flag do componente</returns>
        public override Entity.CustomFlagsEnum GetFlag()
        {
            return Entity.CustomFlagsEnum.System_ShowSoftwareUpdateAlert_SA;
        }

        /// <summary>
        /// Retorna a mensagem principal que será exibida no componente MPA
        /// </summary>
        /// <param name="alerts">Lista de alertas já instanciadas</param>
        /// <returns>A mensagem principal</returns>
        public override Entity.Alert GetMainAlert(List<Entity.Alert> alerts)
        {
            Entity.SoftwareUpdatesInfo result = GetInformation();
            Entity.Alert alert = null;
            if (result != null && result.Alerts != null)
            {
                foreach (var a in result.Alerts)
                {
                    // Alerts that match an entry by Id with RemindMeType greater than -1 are
                    // skipped. The first Critical alert ends the search; otherwise the first
                    // remaining alert is kept. For example, with a NonCritical WU alert and a
                    // Critical TVSU alert, the TVSU alert is returned.
                    if (!alerts.Any(x => x.RemindMeType > -1 && x.Id == a.Id))
                    {
                        if (a.Type == "Critical")
                        {
                            alert = a;
                            break;
                        }

                        if (alert == null)
                            alert = a; //Tem que mostrar erros mesmo que seja non-critical caso I don't care 
                    }
                }
            }

            return alert;
        }

        #region [Methods]

        /// <summary>
        /// Verifica se o sistema tem o TVSU instalado
        /// <para>
        /// Caso exista retorna a data da última atualização executada
        /// </para>
        /// </summary>
        /// <returns></returns>
        [Obsolete]
        public static Dictionary<string, string> GetTVSUInformation()
        {
            DateTime lastDateResult;
            Dictionary<String, String> tvsuInfo = new Dictionary<string, string>();
            try
            {
                string path = PathTVSU();
                //Key path pra 32bits
                string key = "Software\\\\Lenovo\\\\System Update\\\\";
                //Cria um objeto registry e testa se é a key de 32 ou 64bits
                Microsoft.Win32.RegistryKey registry = WindowsRegistry.RegistryClass.GetRegistry(key);
                // When the key is not found at the first location, the Wow6432Node location is
                // tried.
                if (registry == null)
                {
                    key = "SOFTWARE\\\\Wow6432Node\\\\Lenovo\\\\System Update";
                    registry = WindowsRegistry.RegistryClass.GetRegistry(key);
                }
                // The tool counts as installed only when both the App Paths entry and the System
                // Update key exist. Otherwise the result is tvsuInstalled "false" with empty date
                // and app values.
                if (path == "" || registry == null)
                {
                    tvsuInfo.Add("tvsuInstalled", "false");
                    tvsuInfo.Add("tvsuDtLastUpdate", string.Empty);
                    tvsuInfo.Add("tvsuApp", "");
                    if (registry != null) registry.Close();
                    return tvsuInfo;
                }
                tvsuInfo.Add("tvsuInstalled", "true");
                if (Util.GetValue(registry.GetValue("LastCheckForUpdatesDateTime")) != "")
                {
                    // Convert.ToDateTime parses with the current culture, and
                    // Util.GetFormattedDate reformats the result.
                    lastDateResult = Convert.ToDateTime(Util.GetValue(registry.GetValue("LastCheckForUpdatesDateTime")));
                    tvsuInfo.Add("tvsuDtLastUpdate", Util.GetFormattedDate(lastDateResult));
                }
                else
                {
                    tvsuInfo.Add("tvsuDtLastUpdate", "");
                }
                tvsuInfo.Add("tvsuApp", path);
                registry.Close();
                return tvsuInfo;
            }
            catch (Exception e)
            {
                // Keys added before the failure stay in the dictionary beside the ERRO entry.
                tvsuInfo.Add("ERRO", e.Message + " - " + e.StackTrace);
                return tvsuInfo;
            }
        }

        /// <summary>
        /// Retorna a classe de informações de softwareupdate
        /// </summary>
        /// <returns></returns>
        public override Entity.SoftwareUpdatesInfo GetInformation()
        {
            Entity.SoftwareUpdatesInfo result = bk.GetWindowsUpdateInformation();
            // The TVSU data is merged into the object returned by the Windows Update step, so this
            // order is required.
            result = bk.GetTVSUInformation(result);
            // Alerts is null when no alert condition applies.
            result.Alerts = GetAlert(result);
            return result;
        }

        /// <summary>
        /// Verifica e retorna o alerta caso tudo saia do esperado.
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private List<Entity.Alert> GetAlert(Entity.SoftwareUpdatesInfo result)
        {
            List<Entity.Alert> alerts = new List<Entity.Alert>();
            Entity.Alert alertWU = null;
            Entity.Alert alertTVSU = null;

            if (result != null)
            {
                alertWU = new Entity.Alert();
                alertWU.Id = "SoftwareUpdatePerformance_WU";
                alertWU.Title = "SoftwareUpdateAlertTitle_WU";
                alertWU.Category = "SoftwareUpdatePerformance";
                alertWU.Module = "latestUpdatesScreen";
                alertWU.Menu = "system";
                alertWU.ImgToken = "softwareUpdateAlert";
                alertWU.Img = null;
                alertWU.TargetPipe = null;
                alertWU.Ignored = false;
                alertWU.Visible = true;

                if (String.IsNullOrEmpty(result.winDtLastUpdate))
                {
                    alertWU.Description = "SoftwareUpdateNeverUpdate_WU";
                    alertWU.Type = "Critical";
                    alerts.Add(alertWU);
                }
                else
                {
                    // ParseExact needs exactly MM/dd/yyyy HH:mm:ss, and other text throws a
                    // FormatException that is not caught here. AssumeUniversal reads the text as
                    // UTC and returns it in local time, so it can be compared with DateTime.Now.
                    DateTime dtLastUpdate = DateTime.ParseExact(result.winDtLastUpdate, "MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal);
                    TimeSpan ageInDays = DateTime.Now - dtLastUpdate;

                    // Example: 45 days gives the NonCritical 30-day alert, 61 days the Critical
                    // 60-day alert, and 10 days no age alert. Both bounds are inclusive, so
                    // exactly 30 or 60 days is NonCritical.
                    if (ageInDays.TotalDays >= 30 && ageInDays.TotalDays <= 60)
                    {
                        alertWU.Description = "SoftwareUpdate30days_WU";
                        alertWU.Type = "NonCritical";
                        alerts.Add(alertWU);
                    }
                    else if (ageInDays.TotalDays > 60)
                    {
                        alertWU.Description = "SoftwareUpdate60days_WU";
                        alertWU.Type = "Critical";
                        alerts.Add(alertWU);
                    }
                }

                // At this point the list can only hold the WU alert, so the automatic update check
                // runs only when Windows Update is recent. Any winIDStatus other than "4" then
                // reuses the same alert object as NonCritical.
                if (alerts.Count == 0)
                {
                    if (result.winIDStatus != "4")
                    {
                        alertWU.Description = "SoftwareUpdateNoAutomaticUpdate";
                        alertWU.Type = "NonCritical";
                        alerts.Add(alertWU);
                    }
                }

                // The TVSU alert is built only when IsIdea() returns false.
                if (!IsIdea())
                {
                    alertTVSU = new Entity.Alert();
                    alertTVSU.Id = "SoftwareUpdatePerformance_TVSU";
                    alertTVSU.Title = "SoftwareUpdateAlertTitle_TVSU";
                    alertTVSU.Category = "SoftwareUpdatePerformance";
                    alertTVSU.Module = "latestUpdatesScreen";
                    alertTVSU.Menu = "system";
                    alertTVSU.ImgToken = "softwareUpdateAlert";
                    alertTVSU.Img = null;
                    alertTVSU.TargetPipe = null;
                    alertTVSU.Ignored = false;
                    alertTVSU.Visible = true;

                    // Only the exact text "false" counts as not installed. Any other value,
                    // including null, goes on to the date checks.
                    if (result.tvsuInstalled == "false")
                    {
                        alertTVSU.Description = "SoftwareUpdateNotInstaledTVSU";
                        alertTVSU.Type = "NonCritical";
                        alerts.Add(alertTVSU);
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(result.tvsuDtLastUpdate))
                        {
                            alertTVSU.Description = "SoftwareUpdateNeverUpdate";
                            alertTVSU.Type = "Critical";
                            alerts.Add(alertTVSU);
                        }
                        else
                        {
                            DateTime dtLastUpdate = DateTime.ParseExact(result.tvsuDtLastUpdate, "MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal);
                            TimeSpan ageInDays = DateTime.Now - dtLastUpdate;

                            // These are the same thresholds as for Windows Update: 30 to 60 days
                            // inclusive is NonCritical, over 60 is Critical, and under 30 gives no
                            // alert.
                            if (ageInDays.TotalDays >= 30 && ageInDays.TotalDays <= 60)
                            {
                                alertTVSU.Description = "SoftwareUpdate30days_TVSU";
                                alertTVSU.Type = "NonCritical";
                                alerts.Add(alertTVSU);
                            }
                            else if (ageInDays.TotalDays > 60)
                            {
                                alertTVSU.Description = "SoftwareUpdate60days_TVSU";
                                alertTVSU.Type = "Critical";
                                alerts.Add(alertTVSU);
                            }
                        }
                    }
                }
            }

            // An empty list becomes null, so GetMainAlert and callers of GetInformation must check
            // for null.
            return alerts.Count == 0 ? null : alerts;
        }

        /// <summary>
        /// Pega o caminho do aplicativo TVSU (SystemUpdate)
        /// </summary>
        /// <returns>Retorna o endereço do TVSU</returns>
        [Obsolete]
        public static string PathTVSU()
        {
            //Path para 32bits
            string TargetPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\tvsu.exe\";
            //Cria um objeto registry e testa se é uma path de 32 ou 64bits
            if (WindowsRegistry.RegistryClass.GetRegistry(TargetPath) == null)
            {
                //É uma path de 64bits, troca para a pasta correta
                TargetPath = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\App Paths\tvsu.exe\";
                //Cria um objeto registry e testa se é o valor correto
                if (WindowsRegistry.RegistryClass.GetRegistry(TargetPath) == null)
                {
                    // An empty string, not null, means the tool was not found, and
                    // GetTVSUInformation tests for that empty string.
                    return "";
                }
            }
            // Reads the Path value from whichever App Paths key was found, opening that key again.
            string objReturn = Util.GetValue(WindowsRegistry.RegistryClass.GetRegistry(TargetPath).GetValue("Path").ToString());

            return objReturn == null ? "" : objReturn;
        }

        #endregion
    }
}
