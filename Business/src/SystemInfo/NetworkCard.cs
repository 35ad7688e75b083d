namespace Business.SystemInfo {
    using System.Collections.Generic;
    using System.Management;
    using Util;
    using Business.DataAccess;
    using Entity;
    using Business.DataAccess.Interfaces;

    public class NetworkCard {

        //Métodos
        /// <summary>
        /// Obtém uma coleção de informações relativamente à interface de rede do sistema.
        /// </summary>
        /// <returns></returns>
        public static List<Dictionary<string, string>> GetNetworkCard() {

            IInternetConnectionData helper = new InternetConnectionData();

            // Retornar a lista de entries
            return Util.ConvertToListDictionary<InternetConnection>(helper.GetInternetConnections());
        }
    }
}
