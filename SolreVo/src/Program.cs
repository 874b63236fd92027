using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.ServiceModel;
using System.Threading;

namespace SolreVo
{
    /// <summary>
    /// SolreVo.exe: loads the clients, managers and devices, serves ServiceGlobal on the endpoints of
    /// App.config, runs its checks on a timer and answers the log commands typed on its console.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            ServiceGlobal serviceGlobal = new ServiceGlobal();
            int intervalo = Convert.ToInt32(ConfigurationManager.AppSettings["intervaloVerificacao"]);
            using (ServiceHost serviceHost = Inicia(serviceGlobal))
            using (Timer timer = new Timer(Verifica, serviceGlobal, intervalo, intervalo))
            {
                Console.WriteLine("SolreVo: serviceGlobal | serviceRemoto | conexaoBanco | conexaoBancoSqlLite | limpar NOME | sair");
                string linha;
                while ((linha = Console.ReadLine()) != null && ExecutaComando(serviceGlobal, linha))
                {
                }
                if (linha == null)
                    Thread.Sleep(Timeout.Infinite);
            }
        }

        internal static ServiceHost Inicia(ServiceGlobal serviceGlobal)
        {
            serviceGlobal.preencheListaClienteServer();
            serviceGlobal.preencheListaUsuarioManager();
            serviceGlobal.preencheListaUsuarioServer();
            ServiceHost serviceHost = new ServiceHost(typeof(ServiceGlobal));
            serviceHost.Open();
            return serviceHost;
        }

        internal static void Verifica(object estado)
        {
            ServiceGlobal serviceGlobal = (ServiceGlobal)estado;
            foreach (int idcadcliente in ServiceGlobal.listaClienteContrato.Keys.ToList())
            {
                serviceGlobal.CheckUserStatusUsuario(idcadcliente);
                serviceGlobal.CheckSizeDBTH(idcadcliente);
            }
            serviceGlobal.ClearListaLogErros(null, true);
        }

        /// <summary>
        /// A log name prints that log, "limpar NOME" clears it; false on "sair".
        /// </summary>
        internal static bool ExecutaComando(ServiceGlobal serviceGlobal, string linha)
        {
            string[] partes = linha.Trim().Split(' ');
            if (partes[0] == "sair")
                return false;
            if (partes[0] == "limpar" && partes.Length == 2)
            {
                serviceGlobal.ClearListaLogErros(partes[1], false);
            }
            else
            {
                List<string> listaLogErros = serviceGlobal.GetListaLogErros(partes[0]);
                foreach (string erro in listaLogErros)
                    Console.WriteLine(erro);
                Console.WriteLine(partes[0] + ": " + listaLogErros.Count);
            }
            return true;
        }
    }
}
