using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using MySqlConnector;
using SolreVo;

namespace Back.Tests
{
    /// <summary>
    /// The server as SolreVo.exe opens it, on the endpoints of its App.config.
    /// </summary>
    public class Servidor : IDisposable
    {
        public const string email = "cliente@teste";
        public const string senha = "senhaCliente";
        public readonly ServiceGlobal serviceGlobal = new ServiceGlobal();
        public readonly ServiceHost serviceHost;

        public Servidor()
        {
            RecarregaDados();
            serviceHost = Program.Inicia(serviceGlobal);
        }

        /// <summary>
        /// Puts back the rows of dados_teste.sql (one client, one manager, two devices) and loads them.
        /// </summary>
        public void RecarregaDados()
        {
            using (MySqlConnection conexao = new MySqlConnection(ConfigurationManager.ConnectionStrings["ConexaoBanco"].ConnectionString))
            {
                conexao.Open();
                new MySqlCommand(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dados_teste.sql")), conexao).ExecuteNonQuery();
            }
            Recarrega();
        }

        /// <summary>
        /// Loads the lists from the database again, as the server's start does.
        /// </summary>
        public void Recarrega()
        {
            serviceGlobal.preencheListaClienteServer();
            serviceGlobal.preencheListaUsuarioManager();
            serviceGlobal.preencheListaUsuarioServer();
        }

        public string Endereco(Type contrato)
        {
            return serviceHost.Description.Endpoints.Find(contrato).Address.Uri.ToString();
        }

        /// <summary>
        /// Creates a channel and opens it at once: Mono's channel connects when it is created, and its
        /// server reads the connections one at a time. Mono's listener can miss a connection that comes
        /// just as it starts to wait, and then takes it only when the next one comes; so a channel that
        /// gets no answer in five seconds is dropped and made again, and its new connection wakes the
        /// listener.
        /// </summary>
        public static T Abre<T>(Func<T> cria)
        {
            for (int tentativa = 1; ; tentativa++)
            {
                T canal = cria();
                ICommunicationObject comunicacao = (ICommunicationObject)canal;
                if (Task.Run(() => comunicacao.Open()).Wait(TimeSpan.FromSeconds(5)))
                    return canal;
                comunicacao.Abort();
                if (tentativa == 3)
                    throw new TimeoutException("Open " + typeof(T).Name);
            }
        }

        public void Dispose()
        {
            serviceHost.Close();
        }
    }

    /// <summary>
    /// A device or a manager connected to the server; its callbacks are queued in the order they came.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class Cliente : CommunicationObject, IReceiveServiceGlobal, IDisposable
    {
        private readonly BlockingCollection<object[]> chamadas = new BlockingCollection<object[]>();
        public readonly IService servico;

        public Cliente(Servidor servidor)
        {
            servico = Servidor.Abre(() => new DuplexChannelFactory<IService>(new InstanceContext(this), new NetTcpBinding(SecurityMode.None), servidor.Endereco(typeof(IService))).CreateChannel());
        }

        /// <summary>
        /// The arguments of the next callback of that name, passing over the others.
        /// </summary>
        public object[] Espera(string nome, int milissegundos = 10000)
        {
            object[] chamada;
            while (chamadas.TryTake(out chamada, milissegundos))
            {
                if (nome.Equals(chamada[0]))
                    return chamada;
            }
            throw new TimeoutException(nome);
        }

        public bool Recebeu(string nome)
        {
            try
            {
                Espera(nome, 2000);
                return true;
            }
            catch (TimeoutException)
            {
                return false;
            }
        }

        public void ReturnListaDispositivos(List<CadUsuarioServer> listaCadDispositivos) { chamadas.Add(new object[] { "ReturnListaDispositivos", listaCadDispositivos }); }
        public void ReturnInserUpdatetUsuarioManager(CadUsuarioManager cadUsuarioManager) { chamadas.Add(new object[] { "ReturnInserUpdatetUsuarioManager", cadUsuarioManager }); }
        public void ReturnGetListaUsuarioManager(List<CadUsuarioManager> listaUsuarioManager) { chamadas.Add(new object[] { "ReturnGetListaUsuarioManager", listaUsuarioManager }); }
        public void ReceivePulso(int idcadusuario) { chamadas.Add(new object[] { "ReceivePulso", idcadusuario }); }
        public void ReceiveComandoGlobal(string nomeUserAdm, int idcadUserDestino, string comando, string valueStr, string valueStrAux, int value2, int value3) { chamadas.Add(new object[] { "ReceiveComandoGlobal", nomeUserAdm, idcadUserDestino, comando, valueStr, valueStrAux, value2, value3 }); }
        public void ReceiveCheckUpdateSistema(int idcadusuario, CadFileUpdate cadFileUpdate, bool prioryInstall) { chamadas.Add(new object[] { "ReceiveCheckUpdateSistema", idcadusuario, cadFileUpdate, prioryInstall }); }

        public void Dispose()
        {
            ((ICommunicationObject)servico).Abort();
        }

        protected override TimeSpan DefaultCloseTimeout { get { return TimeSpan.Zero; } }
        protected override TimeSpan DefaultOpenTimeout { get { return TimeSpan.Zero; } }
        protected override void OnAbort() { }
        protected override IAsyncResult OnBeginClose(TimeSpan timeout, AsyncCallback callback, object state) { throw new NotSupportedException(); }
        protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state) { throw new NotSupportedException(); }
        protected override void OnClose(TimeSpan timeout) { }
        protected override void OnEndClose(IAsyncResult result) { }
        protected override void OnEndOpen(IAsyncResult result) { }
        protected override void OnOpen(TimeSpan timeout) { }
    }
}
