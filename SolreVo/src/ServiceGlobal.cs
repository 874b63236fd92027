/*
 * Keeps an in-memory registry of client contracts, their devices and their manager accounts, and
 * answers WCF calls against it through per-caller callback channels. Startup code fills the
 * registry in order: preencheListaClienteServer first builds the contract map and its empty
 * per-client dictionaries, then preencheListaUsuarioManager and preencheListaUsuarioServer fill
 * those from each client's database. Devices register a callback with StartUser and keep it alive
 * with SendPulso, while a periodic CheckUserStatusUsuario counts missed pulses and marks devices
 * offline. Managers log in with ValidaLoginUserManager, which stores the manager on this
 * per-session instance so that later write calls can check who is calling. Every method catches
 * its own exceptions and appends a message to one of the static error lists instead of throwing to
 * the client.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.IO;
using System.Threading;
using SolreVo.DAO;


namespace SolreVo
{
        [ServiceBehavior(
         InstanceContextMode = InstanceContextMode.PerSession
       , ConcurrencyMode = ConcurrencyMode.Multiple)]
    public partial class ServiceGlobal : IService, IServiceUpdate
    {
        /// <summary>
        /// Shared by every session because it is static, keyed by client contract id. Replaced
        /// wholesale by preencheListaClienteServer, so code that holds an older reference keeps
        /// reading the old map.
        /// </summary>
        public static Dictionary<int,CadClienteContrato> listaClienteContrato = new Dictionary<int,CadClienteContrato>();
        /// <summary>
        /// Each of these static lists collects text error messages, is read through
        /// GetListaLogErros and is trimmed or emptied by ClearListaLogErros.
        /// </summary>
        public static List<string> listaErroServiceRemoto = new List<string>();
        public static List<string> listaErrosServiceGlobal = new List<string>();
        public static List<string> listaErrosConexaoBanco = new List<string>();
        public static List<string> listaErrosConexaoSqlLite = new List<string>();
        /// <summary>
        /// Version string compared against the client's reported version in CheckUpdateSistema and
        /// sent out by CheckVersao; SetNumeroVersao overwrites it on this instance only.
        /// </summary>
        private string versaoOne = "0";
        private int versaoManager = 1110;
        /// <summary>
        /// Set only by a successful ValidaLoginUserManager. Because the service runs one instance
        /// per session, this value identifies the manager of the current session and gates
        /// UpdateCadUsuarioIdRestrito and InserUpdatetUsuarioManager through ManagerDaSessao.
        /// </summary>
        private CadUsuarioManager usuarioManagerSessao;


        /// <summary>
        /// Registers a device's callback channel, but only when the client, the device id and the
        /// signature string all match the cached entry; any mismatch returns silently with no error
        /// logged.
        /// </summary>
        void IService.StartUser(int idcadcliente, int idcadusuario, string assinatura,  string versao, bool registroGlobalRegedit)
        {
            try
            {
                // The client must already be loaded by preencheListaClienteServer; unknown client
                // ids are ignored.
                if (listaClienteContrato.ContainsKey(idcadcliente))
                {
                    CadClienteContrato cadClienteContratoSelect = listaClienteContrato[idcadcliente];
                    if (cadClienteContratoSelect != null && cadClienteContratoSelect.listaUsuariosDic.ContainsKey(idcadusuario))
                    {
                        CadUsuarioLista cadUsuarioListaSelect = cadClienteContratoSelect.listaUsuariosDic[idcadusuario];
                        // The signature is compared exactly and case-sensitively; a null cached
                        // signature would throw here and end up in the outer catch.
                        if ((cadUsuarioListaSelect != null) && (cadUsuarioListaSelect.id == idcadusuario) 
                            && (cadUsuarioListaSelect.assinatura.Equals(assinatura)))
                        {
                            // The channel of the current call is stored so that later server-side
                            // calls such as SendComandoGlobal or CheckUpdateSistema can push to
                            // this device.
                            cadUsuarioListaSelect.callbackGlobal = OperationContext.Current.GetCallbackChannel<IReceiveServiceGlobal>();
                            // Resetting the missed-pulse counter gives the device a fresh
                            // allowance of two CheckUserStatusUsuario rounds before it is marked
                            // offline.
                            cadUsuarioListaSelect.countPulsoServicoGlobal = 0;
                            cadUsuarioListaSelect.registroGlobalRegedit = registroGlobalRegedit;
                            cadUsuarioListaSelect.versao = versao;
                            // Only when no event database path was set while loading does it get
                            // built here, so a path assigned by preencheListaUsuarioServer is
                            // kept.
                            if (string.IsNullOrEmpty(cadUsuarioListaSelect.databaseEvento))
                            {
                                try
                                {
                                    // The path has the shape BaseDirectory/Cliente/<client
                                    // database>/<device id>/Dados/dados.db, the same layout
                                    // preencheListaUsuarioServer builds.
                                    string databaseEvento = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cliente", cadClienteContratoSelect.database, cadUsuarioListaSelect.id.ToString(), "Dados", "dados.db");
                                    cadUsuarioListaSelect.databaseEvento = databaseEvento;
                                    if (string.IsNullOrEmpty(cadUsuarioListaSelect.databaseEvento))
                                    {
                                        ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal StartUser databaseEvento null cadusuario.id: " + cadUsuarioListaSelect.id + " cadClienteContratoSelect.database: " + cadClienteContratoSelect.database);
                                    }
                                    // The object is created only for its constructor's effect on
                                    // the file; any failure is swallowed so that registration
                                    // still goes on.
                                    new ConexaoBancoLite(cadUsuarioListaSelect.databaseEvento, true);
                                }
                                catch {}
                            }

                            // Marks the device online for SendComandoGlobal, CheckVersao and
                            // CheckUpdateSistema, which all require this flag.
                            if (!cadUsuarioListaSelect.statusServiceGlobal)
                            {
                                cadUsuarioListaSelect.statusServiceGlobal = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("IServiceGlobal StartUser Error: " + ex.Message);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal StartUser Error: " + ex.Message + " trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Attaches the caller's callback channel to a cached manager matched only by client id and
        /// manager id; no password is checked on this path.
        /// </summary>
        void IService.StartUserManager(int idcadcliente, int idcadusuario, string versao)
        {
            try
            {
                if (listaClienteContrato.ContainsKey(idcadcliente))
                {
                    CadClienteContrato cadClienteContratoSelect = listaClienteContrato[idcadcliente];
                    if (cadClienteContratoSelect != null && cadClienteContratoSelect.listaUsuarioManagerDic.ContainsKey(idcadusuario))
                    {
                        CadUsuarioManager cadUsuarioManagerSelect = cadClienteContratoSelect.listaUsuarioManagerDic[idcadusuario];
                        if ((cadUsuarioManagerSelect != null) && (cadUsuarioManagerSelect.id == idcadusuario))
                        {
                            // This channel replaces any earlier one for the same manager.
                            cadUsuarioManagerSelect.callbackGlobal = OperationContext.Current.GetCallbackChannel<IReceiveServiceGlobal>();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("IServiceGlobal StartUserManager Error: " + ex.Message);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal StartUserManager Error: " + ex.Message + " trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// The interface entry point wraps the private lookup in its own try block and returns null
        /// when the contract is not found or the lookup fails.
        /// </summary>
        CadClienteContrato IService.ValidaDadosCliente(string emailcliente, string senhacliente)
        {
            CadClienteContrato cadClienteContrato = null;
            try
            {
                // This resolves to the private method of the same signature, because an explicit
                // interface member cannot be called by simple name, so there is no recursion.
                cadClienteContrato = this.ValidaDadosCliente(emailcliente, senhacliente);
            }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal - ValidaDadosCliente: " + e.StackTrace);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal ValidaDadosCliente Error: " + emailcliente + " - " + e.StackTrace);
            }
            return cadClienteContrato;
        }

        /// <summary>
        /// Checks the credentials against the databases, then cross-checks the result with the
        /// in-memory cache, and on success remembers the manager for this session.
        /// </summary>
        CadUsuarioManager IService.ValidaLoginUserManager(string nome_usuario, string senha, string email_cliente, string senha_cliente)
        {
            CadUsuarioManager cadUsuarioManager = null;
            try
            {
                // Returns null unless both the contract credentials and the manager credentials
                // match and the manager belongs to that contract.
                cadUsuarioManager = this.ValidaDadosUsuarioBancoAdm(nome_usuario,senha,email_cliente,senha_cliente);
                // A result without a positive client id is treated as a failed login.
                if (cadUsuarioManager != null && cadUsuarioManager.idcliente > 0)
                {
                    // When the client or the manager is not in the cache, the database result is
                    // kept as is; only a cached entry that disagrees clears it.
                    if (listaClienteContrato.ContainsKey(cadUsuarioManager.idcliente))
                    {
                        CadClienteContrato cadClienteContratoSelect = listaClienteContrato[cadUsuarioManager.idcliente];
                        if (cadClienteContratoSelect != null && cadClienteContratoSelect.listaUsuarioManagerDic.ContainsKey(cadUsuarioManager.id))
                        {
                            CadUsuarioManager cadUsuarioManagerSelect = cadClienteContratoSelect.listaUsuarioManagerDic[cadUsuarioManager.id];
                            // The cached copy must agree on password and client id and be enabled.
                            // For example, a manager whose cached habilitado is false is rejected
                            // even when the database accepted the password.
                            if ((cadUsuarioManagerSelect != null) && (cadUsuarioManagerSelect.id == cadUsuarioManager.id) && cadUsuarioManagerSelect.senha.Equals(cadUsuarioManager.senha)  
                                && cadUsuarioManagerSelect.idcliente == cadUsuarioManager.idcliente && cadUsuarioManagerSelect.habilitado )
                            {
                            }
                            else
                            {
                                // Clearing the result here also keeps it out of the session field
                                // below.
                                cadUsuarioManager = null;
                            }
                        }
                    }
                }
                else
                {
                    cadUsuarioManager = null;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal ValidaLoginUserManager Error: " + e.StackTrace);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal ValidaLoginUserManager Error: " + e.StackTrace);
            }
            // Storing the manager only on success means that a failed attempt does not log out an
            // earlier successful login on the same session.
            if (cadUsuarioManager != null)
                usuarioManagerSessao = cadUsuarioManager;
            return cadUsuarioManager;
        }

        /// <summary>
        /// Creates a new device row in the client's database after checking the contract
        /// credentials, and adds the device to the cache when the returned row looks as expected.
        /// Returns the row, or null when validation or the connection fails.
        /// </summary>
        CadUsuarioServer IService.InsertUsuario(string email_cliente, string senha_cliente, string descricao_dispositivo, string nome_dispositivo)
        {
            CadUsuarioServer cadUsuarioServer = null;
            try
            {
                // Fresh database lookup rather than the cache, so a changed contract password
                // takes effect at once.
                CadClienteContrato cadClienteContrato = this.ValidaDadosCliente(email_cliente, senha_cliente);
                if (cadClienteContrato != null && cadClienteContrato.id > 0 && cadClienteContrato.email.Equals(email_cliente) && cadClienteContrato.senha.Equals(senha_cliente))
                {
                    // A contract that validates in the database but is missing from the cache gets
                    // no device.
                    if (listaClienteContrato.ContainsKey(cadClienteContrato.id))
                    {
                        CadClienteContrato cadClienteContratoSelect = listaClienteContrato[cadClienteContrato.id];
                        if (cadClienteContratoSelect != null)
                        {
                            ConexaoBanco conexaoBanco = new ConexaoBanco();
                            // Connects to the client's own database, named by the contract's
                            // database field.
                            bool conectado = conexaoBanco.conecta(cadClienteContrato.database);
                            if (conectado)
                            {
                                cadUsuarioServer = conexaoBanco.insertCadUsuario(cadClienteContrato.id,cadClienteContrato.email,cadClienteContrato.senha,descricao_dispositivo,nome_dispositivo);
                                // The returned row must carry the client email as its signature,
                                // the fixed literal password and the contract id; otherwise it is
                                // still returned to the caller but is not cached, and an error is
                                // logged.
                                if (cadUsuarioServer != null && cadUsuarioServer.assinatura.Equals(email_cliente)
                                    && cadUsuarioServer.senha.Equals("<DEVICE_DEFAULT_PASSWORD>") && cadUsuarioServer.idcliente == cadClienteContrato.id)
                                {
                                    // Adds the device to the cache only if its id is not already
                                    // present.
                                    AddDispositivoNovo(cadClienteContrato.id, cadUsuarioServer);
                                }
                                else
                                {
                                    ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal InsertUsuario Erro: Usuario não Inseriodo do Banco de Dados, dados diferentes! email_cliente " + email_cliente);
                                }
                                // The connection is closed only on the connected branch; an
                                // exception before this line leaves it to the catch without
                                // closing.
                                if (conexaoBanco != null)
                                    conexaoBanco.fechar_conexao();
                            }
                            else
                            {
                                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal InsertUsuario Erro: Usuario não Inseriodo do Banco de Dados, sem conexão! email_cliente " + email_cliente);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal - InsertUsuario: " + e.StackTrace);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal InsertUsuario Error: " + e.StackTrace);
            }
            return cadUsuarioServer;
        }
        /// <summary>
        /// Updates the restricted-manager field of each listed device in the database and in the
        /// cache, and returns the ids that succeeded. For example, for devices 5 and 7 where 7 is
        /// not cached, only 5 is tried and, if its update succeeds, the result is [5].
        /// </summary>
        public List<int> UpdateCadUsuarioIdRestrito(int idcadcliente,  string nomeUserManager, int idcadUserManager, List<CadUsuarioServer> listaCadUsuario )
        {
            List<int> listaIdsUpdateSucesso = new List<int>();
            try
            {

                if (listaClienteContrato.ContainsKey(idcadcliente))
                {
                    CadClienteContrato cadClienteContratoSelect = listaClienteContrato[idcadcliente];
                    // Only the manager who logged in on this session, for this client, may update;
                    // any other caller gets an empty list.
                    if (cadClienteContratoSelect != null && ManagerDaSessao(idcadcliente, idcadUserManager))
                    {
                        ConexaoBanco conexaoBanco = new ConexaoBanco();
                        bool conectado = conexaoBanco.conecta(cadClienteContratoSelect.database);
                        if (conectado)
                        {
                            foreach (CadUsuarioServer cadUsuarioUpdate in listaCadUsuario)
                            {
                               // When no device matches, FirstOrDefault yields a default pair
                               // whose Value is null, which the next check rejects.
                               CadUsuarioLista cadUsuarioListaSelect = cadClienteContratoSelect.listaUsuariosDic.FirstOrDefault(usuario => usuario.Value.id == cadUsuarioUpdate.id).Value;
                                if (cadUsuarioListaSelect != null && cadUsuarioListaSelect.id == cadUsuarioUpdate.id && cadUsuarioListaSelect.idcliente == cadUsuarioUpdate.idcliente)
                                {
                                    // The database is updated first and the cache only after it
                                    // reports success, so the two stay in step.
                                    bool sucesso =  conexaoBanco.updateCadUsuarioIdRestritoDb(nomeUserManager, cadUsuarioUpdate);
                                    if (sucesso)
                                    {
                                        cadUsuarioListaSelect.id_cadmanager_restrito = cadUsuarioUpdate.id_cadmanager_restrito;
                                        listaIdsUpdateSucesso.Add(cadUsuarioUpdate.id);
                                    }
                                }
                            }
                            // One connection serves the whole batch and is closed after the loop.
                            conexaoBanco.fechar_conexao();
                        }
                        else
                        {
                            ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal UpdateCadUsuarioIdRestrito Erro: Usuario não Inseriodo do Banco de Dados, sem conexão! idcadcliente " + idcadcliente + " idcadUserManager: " + idcadUserManager);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal - UpdateCadUsuarioIdRestrito: " + e.StackTrace);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal UpdateCadUsuarioIdRestrito Error: " + e.StackTrace);
            }
            return listaIdsUpdateSucesso;
        }


        /// <summary>
        /// Replies through the caller's callback channel rather than a return value, sending copies
        /// of the client's devices.
        /// </summary>
        void IService.GetListDispositivosServer(int idcadcliente,int idcadusuarioManager)
        {
            try
            {
                if (listaClienteContrato.ContainsKey(idcadcliente))
                {
                    CadClienteContrato cadClienteContratoSelect = listaClienteContrato[idcadcliente];
                    if (cadClienteContratoSelect != null && cadClienteContratoSelect.listaUsuarioManagerDic.ContainsKey(idcadusuarioManager))
                    {
                        CadUsuarioManager cadUsuarioManagerSelect = cadClienteContratoSelect.listaUsuarioManagerDic[idcadusuarioManager];
                        if (cadUsuarioManagerSelect != null && cadUsuarioManagerSelect.id == idcadusuarioManager)
                        {
                            // The channel comes from the current call, not from the stored manager
                            // entry, so this works before StartUserManager is called.
                            IReceiveServiceGlobal callbackGlobal = OperationContext.Current.GetCallbackChannel<IReceiveServiceGlobal>();
                            List<CadUsuarioServer> listaDispositivoEnvio = this.GetListaDispositivoEnvio(idcadcliente);
                            callbackGlobal.ReturnListaDispositivos(listaDispositivoEnvio);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal GetListDispositivosServer Error: " + e.Message);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal GetListDispositivosServer Error: " + e.Message + " trace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Replaces the device's cached session list with the given list reference; unknown client
        /// or device ids are ignored.
        /// </summary>
        void IService.SendListaSessionActivas(int idcadcliente, int idcadUserOrigem , List<CadSessionActive> listaSessionActivas)
        {
            try
            {
                if (listaClienteContrato.ContainsKey(idcadcliente))
                {
                    CadClienteContrato cadClienteContratoSelect = listaClienteContrato[idcadcliente];
                    if (cadClienteContratoSelect != null && cadClienteContratoSelect.listaUsuariosDic.ContainsKey(idcadUserOrigem))
                    {
                        CadUsuarioLista cadUsuarioListaSelect = cadClienteContratoSelect.listaUsuariosDic[idcadUserOrigem];
                        if (cadUsuarioListaSelect != null)
                        {
                            cadUsuarioListaSelect.listaSessionActivas = listaSessionActivas;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal SendListaSessionActivas Error: " + e.Message);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal SendListaSessionActivas Error: " + e.Message + " trace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Inserts or updates a manager account in the client's database, mirrors the change in the
        /// cache, and sends the result back through the callback with its secrets removed. When any
        /// check fails nothing is sent back.
        /// </summary>
        void IService.InserUpdatetUsuarioManager(int idcadcliente, int idcadUserManager, CadUsuarioManager cadUsuarioManager)
        {
            CadUsuarioManager cadUsuarioManagerInsertUpdate = null;
            try
            {
                if (listaClienteContrato.ContainsKey(idcadcliente))
                {
                    CadClienteContrato cadClienteContratoSelect = listaClienteContrato[idcadcliente];
                    if (cadClienteContratoSelect != null && cadClienteContratoSelect.listaUsuarioManagerDic.ContainsKey(idcadUserManager))
                    {
                        CadUsuarioManager cadUsuarioManagerSelect = cadClienteContratoSelect.listaUsuarioManagerDic[idcadUserManager];
                        // The stated manager must exist in the cache for this client and must be
                        // the manager logged in on this session.
                        if (cadUsuarioManagerSelect != null && cadUsuarioManagerSelect.id == idcadUserManager && cadUsuarioManagerSelect.idcliente == idcadcliente && ManagerDaSessao(idcadcliente, idcadUserManager))
                        {
                            ConexaoBanco conexaoBanco = new ConexaoBanco();
                            bool conectado = conexaoBanco.conecta(cadClienteContratoSelect.database);
                            if (conectado)
                            {
                                // Returns the stored row, or null on failure, in which case the
                                // cache is left untouched.
                                cadUsuarioManagerInsertUpdate = conexaoBanco.InsertUpdateCadUsuarioManager(cadUsuarioManager);
                                if (cadUsuarioManagerInsertUpdate != null)
                                {
                                    cadUsuarioManagerInsertUpdate.database = cadClienteContratoSelect.database;
                                    // A new id means an insert: a separate object is cached, so
                                    // nulling the returned object's passwords below does not wipe
                                    // the cached password.
                                    if (!cadClienteContratoSelect.listaUsuarioManagerDic.ContainsKey(cadUsuarioManagerInsertUpdate.id))
                                    {
                                        if (cadClienteContratoSelect.id == cadUsuarioManagerInsertUpdate.idcliente)
                                        {
                                            CadUsuarioManager usuarionew = new CadUsuarioManager();
                                            usuarionew.id = cadUsuarioManagerInsertUpdate.id;
                                            usuarionew.nome = cadUsuarioManagerInsertUpdate.nome;
                                            usuarionew.senha = cadUsuarioManagerInsertUpdate.senha;
                                            usuarionew.idcliente = cadUsuarioManagerInsertUpdate.idcliente;
                                            usuarionew.email_cliente = cadUsuarioManagerInsertUpdate.email_cliente;
                                            usuarionew.senha_cliente = cadUsuarioManagerInsertUpdate.senha_cliente;
                                            usuarionew.habilitado = cadUsuarioManagerInsertUpdate.habilitado;
                                            usuarionew.tipo_adm = cadUsuarioManagerInsertUpdate.tipo_adm;
                                            usuarionew.acesso_configuracao = cadUsuarioManagerInsertUpdate.acesso_configuracao;
                                            // The registration date is set from the server clock,
                                            // in month/day/year format.
                                            usuarionew.data_cadastro = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                            usuarionew.database = cadClienteContratoSelect.database;
                                            // TryAdd on the concurrent map keeps any entry another
                                            // call added in the meantime.
                                            cadClienteContratoSelect.listaUsuarioManagerDic.TryAdd(cadUsuarioManagerInsertUpdate.id, usuarionew);
                                        }
                                    }
                                    else
                                    {
                                        //Mudancas somente para atualizar info de estouca do banco
                                        foreach (KeyValuePair<int, CadUsuarioManager> item in cadClienteContratoSelect.listaUsuarioManagerDic)
                                        {
                                            // Only password, admin type, enabled flag and
                                            // configuration access are refreshed on an existing
                                            // cached manager; name and email stay as loaded.
                                            CadUsuarioManager usuarioSelect = item.Value;
                                            if (usuarioSelect != null && usuarioSelect.id == cadUsuarioManagerInsertUpdate.id && usuarioSelect.idcliente == cadUsuarioManagerInsertUpdate.idcliente)
                                            {
                                                usuarioSelect.senha = cadUsuarioManagerInsertUpdate.senha;
                                                usuarioSelect.tipo_adm = cadUsuarioManagerInsertUpdate.tipo_adm;
                                                usuarioSelect.habilitado = cadUsuarioManagerInsertUpdate.habilitado;
                                                usuarioSelect.acesso_configuracao = cadUsuarioManagerInsertUpdate.acesso_configuracao;
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (conexaoBanco != null)
                                    conexaoBanco.fechar_conexao();
                            }
                        }
                    }
                }
                // The reply is sent only for a stored row with a positive id.
                if (cadUsuarioManagerInsertUpdate != null && cadUsuarioManagerInsertUpdate.id > 0)
                {
                    // Passwords and callback references are cleared on the returned object before
                    // it is sent to the client.
                    cadUsuarioManagerInsertUpdate.senha = null;
                    cadUsuarioManagerInsertUpdate.senha_cliente = null;
                    cadUsuarioManagerInsertUpdate.callbackGlobal = null;
                    cadUsuarioManagerInsertUpdate.CallbackGlobalManager = null;
                    cadUsuarioManagerInsertUpdate.CallbackRemoto = null;
                    cadUsuarioManagerInsertUpdate.CallbackRemotoManager = null;
                    // The reply goes to the caller's current channel.
                    IReceiveServiceGlobal callbackGlobal = OperationContext.Current.GetCallbackChannel<IReceiveServiceGlobal>();
                    callbackGlobal.ReturnInserUpdatetUsuarioManager(cadUsuarioManagerInsertUpdate);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Service InserUpdatetUsuarioManager erro: " + e.StackTrace);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal InserUpdatetUsuarioManager Error: " + e.Message + " trace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Sends the caller copies of every manager of the client, with passwords and callbacks
        /// cleared, through the callback channel.
        /// </summary>
        void IService.GetListaUsuarioManager(int idcadcliente, int idcadusuarioManager)
        {
            try
            {
                if (listaClienteContrato.ContainsKey(idcadcliente))
                {
                    CadClienteContrato cadClienteContratoSelect = listaClienteContrato[idcadcliente];
                    if (cadClienteContratoSelect != null && cadClienteContratoSelect.listaUsuarioManagerDic.ContainsKey(idcadusuarioManager))
                    {
                        CadUsuarioManager cadUsuarioManagerSelect = cadClienteContratoSelect.listaUsuarioManagerDic[idcadusuarioManager];
                        if (cadUsuarioManagerSelect != null && cadUsuarioManagerSelect.id == idcadusuarioManager)
                        {
                            // Copies are built so that clearing passwords does not touch the
                            // cached managers.
                            List<CadUsuarioManager> listaUsuarioManagerEnvio = new List<CadUsuarioManager>();
                            CadUsuarioManager usuario;
                            foreach (KeyValuePair<int, CadUsuarioManager> item in cadClienteContratoSelect.listaUsuarioManagerDic)
                            {
                                if(item.Value != null && item.Value.idcliente == idcadcliente){
                                    usuario = new CadUsuarioManager();
                                    usuario.id = item.Value.id;
                                    usuario.nome = item.Value.nome;
                                    usuario.senha = null;
                                    usuario.idcliente = item.Value.idcliente;
                                    usuario.email_cliente = item.Value.email_cliente;
                                    usuario.senha_cliente = null;
                                    usuario.tipo_adm = item.Value.tipo_adm;
                                    usuario.habilitado = item.Value.habilitado;
                                    usuario.acesso_configuracao = item.Value.acesso_configuracao;
                                    usuario.data_cadastro = item.Value.data_cadastro;
                                    usuario.database = item.Value.database;
                                    usuario.callbackGlobal = null;
                                    usuario.CallbackGlobalManager = null;
                                    usuario.CallbackRemoto = null;
                                    usuario.CallbackRemotoManager = null;
                                    listaUsuarioManagerEnvio.Add(usuario);
                            }
                            }
                            // The list is sent even when empty.
                            IReceiveServiceGlobal callbackGlobal = OperationContext.Current.GetCallbackChannel<IReceiveServiceGlobal>();
                            callbackGlobal.ReturnGetListaUsuarioManager(listaUsuarioManagerEnvio);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal GetListaUsuarioManager erro: " + e.StackTrace);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal GetListaUsuarioManager Error: " + e.Message + " trace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Builds detached copies of the client's cached devices, including their status and pulse
        /// counters, for sending to managers. Returns an empty list for an unknown client, and
        /// whatever was collected so far if an exception stops the loop.
        /// </summary>
        public List<CadUsuarioServer> GetListaDispositivoEnvio(int idcadcliente)
        {
            CadUsuarioServer cadUsuario = null;
            List<CadUsuarioServer> listaCadUsuario = new List<CadUsuarioServer>();
            try
            {
                if (listaClienteContrato.ContainsKey(idcadcliente))
                {
                    CadClienteContrato cadClienteContratoSelect = listaClienteContrato[idcadcliente];
                    if (cadClienteContratoSelect != null)
                    {
                        foreach (KeyValuePair<int, CadUsuarioLista> item in cadClienteContratoSelect.listaUsuariosDic)
                        {
                            CadUsuarioLista cadUsuarioListaSelect = item.Value;
                            // Devices whose stored client id differs from the key are skipped.
                            if( cadUsuarioListaSelect.idcliente == idcadcliente){
                            cadUsuario = new CadUsuarioServer();
                            cadUsuario.id = cadUsuarioListaSelect.id;
                            cadUsuario.assinatura = cadUsuarioListaSelect.assinatura;
                            cadUsuario.descricao = cadUsuarioListaSelect.descricao;
                            cadUsuario.nome = cadUsuarioListaSelect.nome;
                            // Both password fields are copied over into the result as they are.
                            cadUsuario.senha = cadUsuarioListaSelect.senha;
                            cadUsuario.datainstalacao = cadUsuarioListaSelect.datainstalacao;
                            cadUsuario.idcliente = cadUsuarioListaSelect.idcliente;
                            cadUsuario.emailcliente = cadUsuarioListaSelect.emailcliente;
                            cadUsuario.senhacliente = cadUsuarioListaSelect.senhacliente;
                            cadUsuario.id_cadmanager_restrito = cadUsuarioListaSelect.id_cadmanager_restrito;
                            cadUsuario.versao = cadUsuarioListaSelect.versao;
                            cadUsuario.listaMonitores = cadUsuarioListaSelect.listaMonitores;
                            cadUsuario.monitornumber = cadUsuarioListaSelect.monitornumber;
                            cadUsuario.boundScreenWidth = cadUsuarioListaSelect.boundScreenWidth;
                            cadUsuario.boundScreenHeight = cadUsuarioListaSelect.boundScreenHeight;
                            cadUsuario.statusServiceGlobal = cadUsuarioListaSelect.statusServiceGlobal;
                            cadUsuario.countPulsoServicoGlobal = cadUsuarioListaSelect.countPulsoServicoGlobal;
                            cadUsuario.statusRemoto = cadUsuarioListaSelect.statusRemoto;
                            cadUsuario.countPulsoRemoto = cadUsuarioListaSelect.countPulsoRemoto;
                            cadUsuario.statusRemotoRuning = cadUsuarioListaSelect.statusRemotoRuning;
                            cadUsuario.bancoevento_nuvem = cadUsuarioListaSelect.bancoevento_nuvem;
                            listaCadUsuario.Add(cadUsuario);
                        }
                        }
                    }
                }
                // The same list object is returned on both the normal and the error path.
                return listaCadUsuario;
            }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal Error - GetListaDispositivoEnvio: " + e.Message);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal GetListaDispositivoEnvio Error: " + e.Message + " trace: " + e.StackTrace);
                return listaCadUsuario;
            }
        }

        /// <summary>
        /// Device heartbeat: marks the device online, resets its missed-pulse counter, refreshes
        /// its callback channel and echoes the pulse back.
        /// </summary>
        void IService.SendPulso(int idcadcliente, int idcadusuario, string MiroNiaUpdateVersion)
        {
            try
            {
                if (listaClienteContrato.ContainsKey(idcadcliente))
                {
                    CadClienteContrato cadClienteContratoSelect = listaClienteContrato[idcadcliente];
                    if (cadClienteContratoSelect != null && cadClienteContratoSelect.listaUsuariosDic.ContainsKey(idcadusuario))
                    {
                        CadUsuarioLista cadUsuarioListaSelect = cadClienteContratoSelect.listaUsuariosDic[idcadusuario];
                        if (cadUsuarioListaSelect != null)
                        {
                            if (cadUsuarioListaSelect.id == idcadusuario)
                            {
                                try
                                {
                                    // Only on the change from offline to online, and only if a
                                    // remote channel is open, the remote side is told the device
                                    // came back; failures here are swallowed so the heartbeat
                                    // still completes.
                                    if(!cadUsuarioListaSelect.statusServiceGlobal && cadUsuarioListaSelect.CallbackRemotoAtivo != null
                                    && cadUsuarioListaSelect.CallbackRemotoAtivo.State != CommunicationState.Faulted)
                                    {
                                        cadUsuarioListaSelect.CallbackRemotoAtivo.ReceiveComandoRemoto(0,"server", cadUsuarioListaSelect.id, "serviceglobalOn", null, null , 0, 0);
                                    }
                                }
                                catch { }
                                // Setting the flag after the check above is what limits that
                                // notice to the first pulse after going offline.
                                cadUsuarioListaSelect.statusServiceGlobal = true;
                                cadUsuarioListaSelect.countPulsoServicoGlobal = 0;
                                cadUsuarioListaSelect.miroNiaUpdateVersion = MiroNiaUpdateVersion;
                                // The channel is replaced on every pulse, so a reconnecting device
                                // is reachable again without a new StartUser.
                                cadUsuarioListaSelect.callbackGlobal = OperationContext.Current.GetCallbackChannel<IReceiveServiceGlobal>();
                                // The echo is skipped when the channel is faulted.
                                if (cadUsuarioListaSelect.callbackGlobal != null && cadUsuarioListaSelect.callbackGlobal.State != CommunicationState.Faulted)
                                {
                                    cadUsuarioListaSelect.callbackGlobal.ReceivePulso(idcadusuario);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal Error - SendPulso: " + e.Message);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal SendPulso Error: " + e.Message + " trace: " + e.StackTrace);
            }
        }
        /// <summary>
        /// Forwards a manager's command to one device over its stored global channel; nothing is
        /// sent, and nothing is logged, when the device is offline or its channel is missing or
        /// faulted.
        /// </summary>
        public void SendComandoGlobal(int idcadcliente, string nomeUserManager , int idcadUserManager,int idcadUserDestino , string comando , string valueStr , string valueStrAux, int value2, int value3)
        {
            try
            {
                if (listaClienteContrato.ContainsKey(idcadcliente))
                {
                    CadClienteContrato cadClienteContratoSelect = listaClienteContrato[idcadcliente];
                    if (cadClienteContratoSelect != null && cadClienteContratoSelect.listaUsuariosDic.ContainsKey(idcadUserDestino))
                    {
                        CadUsuarioLista cadUsuarioListaSelect = cadClienteContratoSelect.listaUsuariosDic[idcadUserDestino];
                        // Requires the device to be marked online by StartUser or SendPulso.
                        if (cadUsuarioListaSelect != null && cadUsuarioListaSelect.statusServiceGlobal )
                        {
                            if (cadUsuarioListaSelect.id == idcadUserDestino)
                            {
                                if (cadUsuarioListaSelect.callbackGlobal != null && cadUsuarioListaSelect.callbackGlobal.State != CommunicationState.Faulted)
                                {
                                    // The call runs on the stored device channel, not the
                                    // manager's, so any exception it raises is logged here.
                                    cadUsuarioListaSelect.callbackGlobal.ReceiveComandoGlobal(nomeUserManager, idcadUserManager,comando, valueStr, valueStrAux, value2, value3);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("IServiceGlobal Error - SendComando: " + e.Message);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal SendComandoGlobal Error: " + e.Message + " trace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// When the client's version differs from versaoOne, pushes every file from the update
        /// folder to the device, flagging one file as the priority install. Matching versions
        /// return at once without touching the disk.
        /// </summary>
        void IService.CheckUpdateSistema(int idcadcliente, int idcadusuario, string versao)
        {
            try{
                // With the default versaoOne of "0", any client reporting another version gets the
                // files.
                if( !versaoOne.Equals(versao) ){
                // A missing folder makes GetFiles throw, which is caught below and logged; no
                // files are sent then.
                string path = AppDomain.CurrentDomain.BaseDirectory + "Update/MiroNia";
                DirectoryInfo di = new DirectoryInfo(path);
                FileInfo[] updateFiles = di.GetFiles();
                FileInfo fileInfoPriority = null;
                if (updateFiles != null && updateFiles.Count() > 0)
                {
                    // The priority file is the last entry of the array in whatever order GetFiles
                    // returned it.
                    fileInfoPriority = updateFiles.Last();
                }
                if (listaClienteContrato.ContainsKey(idcadcliente))
                {
                    CadClienteContrato cadClienteContratoSelect = listaClienteContrato[idcadcliente];
                    if (cadClienteContratoSelect != null && cadClienteContratoSelect.listaUsuariosDic.ContainsKey(idcadusuario))
                    {
                        CadUsuarioLista cadUsuarioListaSelect = cadClienteContratoSelect.listaUsuariosDic[idcadusuario];
                        // The device must be online and have a stored channel; the files are
                        // already listed, but none are read until this check passes.
                        if (cadUsuarioListaSelect != null && cadUsuarioListaSelect.id == idcadusuario && cadUsuarioListaSelect.callbackGlobal != null && cadUsuarioListaSelect.statusServiceGlobal)
                        {
                            // Each file is read into memory and sent whole, one callback call per
                            // file.
                            foreach (FileInfo fileInfo in updateFiles)
                            {
                                if (fileInfo.Exists)
                                {
                                    bool priorityInstall = false;
                                    // Exactly one file, the one picked above, is sent with the
                                    // priority flag set.
                                    if (fileInfoPriority != null && fileInfo.Equals(fileInfoPriority))
                                    {
                                        priorityInstall = true;
                                    }

                                    try
                                    {
                                        // A read failure for one file is logged and the loop moves
                                        // on to the next file.
                                        byte[] byteFile = UtilDiversos.ConvertFileToByte(fileInfo.Name, fileInfo.FullName);
                                        if (byteFile != null && byteFile.Length > 0)
                                        {
                                            CadFileUpdate fileUpdate = new CadFileUpdate
                                            {
                                                filename = fileInfo.Name,
                                                filelen = fileInfo.Length,
                                                filebyte = byteFile
                                            };
                                            // The channel state is checked before each file
                                            // because it can fault between sends.
                                            if (cadUsuarioListaSelect.callbackGlobal != null && cadUsuarioListaSelect.callbackGlobal.State != CommunicationState.Faulted)
                                            {
                                                cadUsuarioListaSelect.callbackGlobal.ReceiveCheckUpdateSistema(idcadusuario, fileUpdate, priorityInstall);
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal CheckUpdateSistema Error: UserId" + idcadusuario + " - " + e.StackTrace);
                                    }
                                }
                            }
                        }
                    }
                    }
                 }
             }
             catch (Exception e)
             {
                 Console.WriteLine("IServiceGlobal Error - CheckUpdateSistema: " + e.Message);
                 ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal CheckUpdateSistema Error: " + e.Message + " trace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Rebuilds the contract registry from the contract database and returns the loaded list,
        /// or null when the connection fails. It also replaces all four error lists, so earlier log
        /// entries are dropped.
        /// </summary>
        public List<CadClienteContrato> preencheListaClienteServer()
        {
            List<CadClienteContrato> listaClientes = null;
            try
            {
                // The map is replaced before connecting, so a failed connection leaves an empty
                // registry rather than the old one.
                listaClienteContrato = new Dictionary<int, CadClienteContrato>();
                listaErrosServiceGlobal = new List<string>();
                listaErroServiceRemoto = new List<string>();
                listaErrosConexaoBanco = new List<string>();
                listaErrosConexaoSqlLite = new List<string>();
                ConexaoBanco conexaocadClienteContrato = new ConexaoBanco();
                // The contract list comes from the database named see_assinatura, the same one
                // ValidaDadosCliente uses.
                bool conectado = conexaocadClienteContrato.conecta("see_assinatura");
                if (conectado)
                {
                    listaClientes = conexaocadClienteContrato.GetListaClientesServer();
                    if (listaClientes != null && listaClientes.Count > 0)
                    {
                        foreach (CadClienteContrato cadclienteContrato in listaClientes)
                        {
                            cadclienteContrato.listaUsuarioManagerDic = new ConcurrentDictionary<int, CadUsuarioManager>();
                            cadclienteContrato.listaUsuariosDic = new ConcurrentDictionary<int, CadUsuarioLista>();
                            // Dictionary.Add throws on a repeated contract id; the catch then ends
                            // loading and later contracts stay out of the map.
                            listaClienteContrato.Add(cadclienteContrato.id, cadclienteContrato);
                        }
                    }
                    if (conexaocadClienteContrato != null)
                        conexaocadClienteContrato.fechar_conexao();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal - preencheListaClienteServer: " + e.Message);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal SendListaServicesIndividual Error: " + e.Message + " trace: " + e.StackTrace);

            }
            return listaClientes;
        }

        /// <summary>
        /// Loads each client's managers from that client's database into a fresh map. Must run
        /// after preencheListaClienteServer, because it walks the registry that method builds.
        /// </summary>
        public void preencheListaUsuarioManager()
        {
            try
            {
                    foreach (KeyValuePair<int, CadClienteContrato> item in ServiceGlobal.listaClienteContrato)
                    {
                        CadClienteContrato cadclienteContrato = item.Value;
                        if (cadclienteContrato != null && !string.IsNullOrEmpty(cadclienteContrato.database))
                        {
                            // The map is replaced even if the connection then fails, which leaves
                            // that client with no managers.
                            cadclienteContrato.listaUsuarioManagerDic = new ConcurrentDictionary<int, CadUsuarioManager>();
                            ConexaoBanco conexaoBanco = new ConexaoBanco();
                            bool conectado = conexaoBanco.conecta(cadclienteContrato.database);
                            if (conectado)
                            {
                                List<CadUsuarioManager> listacadusuarioManager = conexaoBanco.GetListaUsuarioManager();
                                // Rows whose client id differs from the contract are skipped.
                                foreach (CadUsuarioManager usuarioInsert in listacadusuarioManager)
                                {
                                    if (cadclienteContrato.id == usuarioInsert.idcliente)
                                    {
                                        usuarioInsert.database = cadclienteContrato.database;
                                        // TryAdd keeps the first row for a repeated manager id.
                                        cadclienteContrato.listaUsuarioManagerDic.TryAdd(usuarioInsert.id, usuarioInsert);
                                    }
                                }
                                if (conexaoBanco != null)
                                    conexaoBanco.fechar_conexao();
                            }
                        }
                    }
                }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal - PreencheListaUsuarioServer: " + e.Message);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal - PreencheListaUsuarioServer: " + e.Message);
            }
        }

        /// <summary>
        /// Loads each client's devices from that client's database into the device map created by
        /// preencheListaClienteServer, setting each device's event database path. Devices already
        /// present are kept, because TryAdd does not overwrite.
        /// </summary>
        public void preencheListaUsuarioServer( )
        {
            try
            {
                    foreach (KeyValuePair<int, CadClienteContrato> item in ServiceGlobal.listaClienteContrato)
                    {
                        CadClienteContrato cadclienteContrato = item.Value;
                        if (cadclienteContrato != null && !string.IsNullOrEmpty(cadclienteContrato.database))
                        {
                            ConexaoBanco conexaoBanco = new ConexaoBanco();
                            bool conectado = conexaoBanco.conecta(cadclienteContrato.database);
                            if (conectado)
                            {
                                List<CadUsuarioLista> listaCadUsuario = conexaoBanco.GetListaUsuariosServer();
                                // Rows belonging to another client id are skipped.
                                foreach (CadUsuarioLista usuarioInsert in listaCadUsuario)
                                {
                                    if (cadclienteContrato.id == usuarioInsert.idcliente)
                                    {
                                        usuarioInsert.database = cadclienteContrato.database;
                                        try
                                        {
                                            //MiroNia/Cliente/cli123/301/Dados/dados.db
                                            string databaseEvento = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cliente",cadclienteContrato.database, usuarioInsert.id.ToString(),"Dados", "dados.db");
                                            // The path is assigned before the constructor runs, so
                                            // it stays set even when creating the connection
                                            // fails.
                                            usuarioInsert.databaseEvento = databaseEvento;
                                            new ConexaoBancoLite(usuarioInsert.databaseEvento, true);
                                        }
                                        catch { }
                                        // Added even when the event database step failed, since
                                        // its exception is swallowed above.
                                        cadclienteContrato.listaUsuariosDic.TryAdd(usuarioInsert.id, usuarioInsert);
                                    }
                                }
                                if (conexaoBanco != null)
                                    conexaoBanco.fechar_conexao();
                            }
                        }
                    }
                }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal - PreencheListaUsuarioServer: " + e.Message);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal - PreencheListaUsuarioServer: " + e.Message);
            }
        }

        /// <summary>
        /// Returns the error lines of the named log; for a log longer than 200 lines only its last
        /// 100 are returned. An unknown name gives an empty list, and a null name ends in the catch
        /// and also returns it empty.
        /// </summary>
        public List<string> GetListaLogErros(string serviceName)
        {
            List<string> listaLogErros = new List<string>();
            try
            {
                if (serviceName.Equals("serviceGlobal"))
                {
                    // For example, with 250 entries, Skip(150) returns entries 150 through 249,
                    // the last 100.
                    if (listaErrosServiceGlobal != null && listaErrosServiceGlobal.Count > 200)
                    {
                        foreach (string item in listaErrosServiceGlobal.Skip(listaErrosServiceGlobal.Count - 100))
                        {
                            listaLogErros.Add(item);
                        }
                    }
                    else
                    {
                        // Logs of 200 lines or fewer are returned as the shared list itself, not a
                        // copy.
                        listaLogErros = listaErrosServiceGlobal;
                    }
                }
                else if (serviceName.Equals("serviceRemoto"))
                {
                    if (listaErroServiceRemoto != null && listaErroServiceRemoto.Count > 200)
                    {
                        foreach (string item in listaErroServiceRemoto.Skip(listaErroServiceRemoto.Count - 100))
                        {
                            listaLogErros.Add(item);
                        }
                    }
                    else
                    {
                        listaLogErros = listaErroServiceRemoto;
                    }
                }
                else if (serviceName.Equals("conexaoBanco"))
                {
                    if (listaErrosConexaoBanco != null && listaErrosConexaoBanco.Count > 200)
                    {
                        foreach (string item in listaErrosConexaoBanco.Skip(listaErrosConexaoBanco.Count - 100))
                        {
                            listaLogErros.Add(item);
                        }
                    }
                    else
                    {
                        listaLogErros = listaErrosConexaoBanco;
                    }
                }
                else if (serviceName.Equals("conexaoBancoSqlLite"))
                {
                    if (listaErrosConexaoSqlLite != null && listaErrosConexaoSqlLite.Count > 200)
                    {
                        foreach (string item in listaErrosConexaoSqlLite.Skip(listaErrosConexaoSqlLite.Count - 100))
                        {
                            listaLogErros.Add(item);
                        }
                    }
                    else
                    {
                        listaLogErros = listaErrosConexaoSqlLite;
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal - GetListaLogErros: " + e.Message);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal GetListaLogErros Error: " + e.Message + " trace: " + e.StackTrace);
            }
            return listaLogErros;
        }

        /// <summary>
        /// In automatic mode, every log over 100 lines is replaced by a new list holding one marker
        /// line with the removed count and the time. In manual mode only the named log is emptied,
        /// without a marker.
        /// </summary>
        public void ClearListaLogErros(string serviceName, bool limpezaAutomatica)
        {
            try
            {
                int numeroelementosRemovidos = 0;
                if (limpezaAutomatica)
                {
                    // For example, a log of 150 lines becomes a single line reporting 150 items
                    // deleted; a log of exactly 100 lines is left alone.
                    if (listaErrosServiceGlobal.Count > 100)
                    {
                        // The count is taken before the list is replaced, so the marker reports
                        // the old size.
                        numeroelementosRemovidos = listaErrosServiceGlobal.Count;
                        listaErrosServiceGlobal = new List<string>();
                        listaErrosServiceGlobal.Add("ServiceGlobal Itens deletados: " + numeroelementosRemovidos + " - " + DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    }
                    if (listaErroServiceRemoto.Count > 100)
                    {
                        numeroelementosRemovidos = listaErroServiceRemoto.Count;
                        listaErroServiceRemoto = new List<string>();
                        listaErroServiceRemoto.Add("ServiceRemoto Itens deletados: " + numeroelementosRemovidos + " - " + DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    }
                    if (listaErrosConexaoBanco.Count > 100)
                    {
                        numeroelementosRemovidos = listaErrosConexaoBanco.Count;
                        listaErrosConexaoBanco = new List<string>();
                        listaErrosConexaoBanco.Add("ServiceBanco Itens deletados: " + numeroelementosRemovidos + " - " + DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    }
                    if (listaErrosConexaoSqlLite.Count > 100)
                    {
                        numeroelementosRemovidos = listaErrosConexaoSqlLite.Count;
                        listaErrosConexaoSqlLite = new List<string>();
                        listaErrosConexaoSqlLite.Add("ServiceBanco Itens deletados: " + numeroelementosRemovidos + " - " + DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    }
                }
                else if (!limpezaAutomatica)
                {
                    if (serviceName.Equals("serviceGlobal"))
                    {
                        // Clear empties the old list object too, so any caller still holding it
                        // through GetListaLogErros sees it empty as well.
                        listaErrosServiceGlobal.Clear();
                        listaErrosServiceGlobal = new List<string>();
                    }
                    else if (serviceName.Equals("serviceRemoto"))
                    {
                        listaErroServiceRemoto.Clear();
                        listaErroServiceRemoto = new List<string>();
                    }
                    else if (serviceName.Equals("conexaoBanco"))
                    {
                        listaErrosConexaoBanco.Clear();
                        listaErrosConexaoBanco = new List<string>();
                    }
                    else if (serviceName.Equals("conexaoBancoSqlLite"))
                    {
                        listaErrosConexaoSqlLite.Clear();
                        listaErrosConexaoSqlLite = new List<string>();
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal - ClearListaLogErros: " + e.Message);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal ClearListaLogErros Error: " + e.Message + " trace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Asks an online device to check for updates by sending it the checkUpdate$ command with
        /// this instance's versaoOne; it does nothing unless the device is online with a live
        /// channel.
        /// </summary>
        public void CheckVersao(int idcadcliente,int id_cadusuario, string versaoatual)
        {
            try
            {
                if (listaClienteContrato.ContainsKey(idcadcliente))
                {
                    CadClienteContrato cadClienteContratoSelect = listaClienteContrato[idcadcliente];
                    if (cadClienteContratoSelect != null && cadClienteContratoSelect.listaUsuariosDic.ContainsKey(id_cadusuario))
                    {
                        CadUsuarioLista cadUsuarioListaSelect = cadClienteContratoSelect.listaUsuariosDic[id_cadusuario];
                        if (cadUsuarioListaSelect != null && id_cadusuario > 0)
                        {
                            if (cadUsuarioListaSelect.idcliente == idcadcliente && cadUsuarioListaSelect.id == id_cadusuario && cadUsuarioListaSelect.callbackGlobal != null &&
                                cadUsuarioListaSelect.callbackGlobal.State != CommunicationState.Faulted && cadUsuarioListaSelect.statusServiceGlobal)
                            {
                                // Manager name and id are null and 0, since the command comes from
                                // the server rather than from a manager.
                                cadUsuarioListaSelect.callbackGlobal.ReceiveComandoGlobal(null, 0, "checkUpdate$", versaoOne, null, 0, 0);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal Error - getListClientesServer: " + e.Message + " trace: " + e.StackTrace);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal CheckVersao Error: " + e.Message + " trace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Returns the cached manager objects themselves, not copies, so their passwords and
        /// callbacks stay set; an unknown client gives an empty list.
        /// </summary>
        public List<CadUsuarioManager> getListUsuarioManager(int idcadcliente)
        {
            List<CadUsuarioManager> listausuarios = new List<CadUsuarioManager>();
            try
            {
                if (listaClienteContrato.ContainsKey(idcadcliente))
                {
                    CadClienteContrato cadClienteContratoSelect = listaClienteContrato[idcadcliente];
                    if (cadClienteContratoSelect != null)
                    {
                        foreach (KeyValuePair<int, CadUsuarioManager> item in cadClienteContratoSelect.listaUsuarioManagerDic)
                        {
                            CadUsuarioManager usuario = item.Value;
                            // A null manager entry would throw here and end the listing in the
                            // catch with a partial list.
                            if (usuario.idcliente == idcadcliente)
                                listausuarios.Add(usuario);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal Error - getListUsuarioManager: " + e.Message + " trace: " + e.StackTrace);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal getListUsuarioManager Error: " + e.Message + " trace: " + e.StackTrace);
            }
            return listausuarios;
        }

        /// <summary>
        /// Like GetListaDispositivoEnvio but returns the live cached device objects, so changes the
        /// caller makes affect the cache.
        /// </summary>
        public List<CadUsuarioLista> GetListDispositivosServer(int idcadcliente)
        {
            List<CadUsuarioLista> listausuarios = new List<CadUsuarioLista>();
            try
            {
                if (listaClienteContrato.ContainsKey(idcadcliente))
                {
                    CadClienteContrato cadClienteContratoSelect = listaClienteContrato[idcadcliente];
                    if (cadClienteContratoSelect != null)
                    {
                        foreach (KeyValuePair<int, CadUsuarioLista> item in cadClienteContratoSelect.listaUsuariosDic)
                        {
                            CadUsuarioLista usuario = item.Value;
                            if (usuario.idcliente == idcadcliente)
                                listausuarios.Add(usuario);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal Error - getListClientesServer: " + e.Message + " trace: " + e.StackTrace);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal getListClientesServerAndCheck Error: " + e.Message + " trace: " + e.StackTrace);
            }
            return listausuarios;
        }

        /// <summary>
        /// One watchdog round for a client's devices: every online flag gets its counter raised,
        /// and after two rounds with no reset the flag is cleared. SendPulso resets the global
        /// counter, so a device stays online only if it pulses between rounds.
        /// </summary>
        public void CheckUserStatusUsuario(int idcadcliente)
        {
            try
            {
                if (listaClienteContrato.ContainsKey(idcadcliente))
                {
                    CadClienteContrato cadClienteContratoSelect = listaClienteContrato[idcadcliente];
                    if (cadClienteContratoSelect != null)
                    {
                        foreach (KeyValuePair<int, CadUsuarioLista> item in cadClienteContratoSelect.listaUsuariosDic)
                        {
                            CadUsuarioLista cadusuarioUpdate = item.Value;
                            // For example, after a pulse sets the counter to 0, one round raises
                            // it to 1 and a second round with no pulse reaches 2 and marks the
                            // device offline.
                            if (cadusuarioUpdate.statusServiceGlobal)
                            {
                                // Counters are only raised for flags that are set, so an offline
                                // device does not build up a count.
                                cadusuarioUpdate.countPulsoServicoGlobal++;
                                if (cadusuarioUpdate.countPulsoServicoGlobal >= 2)
                                {
                                    cadusuarioUpdate.countPulsoServicoGlobal = 0;
                                    cadusuarioUpdate.statusServiceGlobal = false;
                                    // The remote side of the device is told it went offline; no
                                    // notice goes to the global channel.
                                    EnviaCadUsuarioUpdateParaManager(cadusuarioUpdate, "serviceglobalOff");
                                }
                            }
                            // The remote flag uses its own counter with the same two-round limit.
                            if (cadusuarioUpdate.statusRemoto)
                            {
                                cadusuarioUpdate.countPulsoRemoto++;
                                if (cadusuarioUpdate.countPulsoRemoto >= 2)
                                {
                                    cadusuarioUpdate.statusRemoto = false;
                                    cadusuarioUpdate.countPulsoRemoto = 0;
                                    EnviaCadUsuarioUpdateParaManager(cadusuarioUpdate, "serviceremotoOff");
                                }
                            }
                            // The running flag is cleared after two rounds without any notice
                            // being sent.
                            if (cadusuarioUpdate.statusRemotoRuning)
                            {
                                cadusuarioUpdate.countPulsoRemotoRuning++;
                                if (cadusuarioUpdate.countPulsoRemotoRuning >= 2)
                                {
                                    cadusuarioUpdate.countPulsoRemotoRuning = 0;
                                    cadusuarioUpdate.statusRemotoRuning = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal Error - getListClientesServer: " + e.Message + " trace: " + e.StackTrace);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal CheckUserStatusUsuario Error cod002: " + e.Message + " trace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Sends a status word to the device's active remote channel, if one is open; the global
        /// channel is not used.
        /// </summary>
        public static void EnviaCadUsuarioUpdateParaManager(CadUsuarioLista cadusuarioUpdate, string statusService)
        {
            try
            {
                // A faulted or missing channel is skipped without logging.
                if (cadusuarioUpdate.CallbackRemotoAtivo != null && cadusuarioUpdate.CallbackRemotoAtivo.State != CommunicationState.Faulted)
                {
                    cadusuarioUpdate.CallbackRemotoAtivo.ReceiveComandoRemoto(0,"server", cadusuarioUpdate.id, statusService, null, null, 0, 0);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal EnviaCadUsuarioUpdateParaManager Error: " + e.Message);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal EnviaCadUsuarioUpdateParaManager Error: " + e.Message + " trace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Looks up a contract by email and password in the contract database, returning null and
        /// logging when it is not found or there is no connection.
        /// </summary>
        private CadClienteContrato ValidaDadosCliente(string emailcliente, string senhacliente)
        {
            CadClienteContrato cadClienteContratoSelect = null;
            try
            {
                ConexaoBanco conexaoBanco = new ConexaoBanco();
                // Connects to the fixed contract database, not a client database.
                bool conectado = conexaoBanco.conecta("see_assinatura");
                if (conectado)
                {
                    cadClienteContratoSelect = conexaoBanco.ValidaClienteBanco(emailcliente, senhacliente);
                    if (cadClienteContratoSelect == null)
                    {
                        ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal ValidaDadosCliente Cliente não encontrado do Banco de Dados - " + emailcliente);
                    }
                    if (conexaoBanco != null)
                        conexaoBanco.fechar_conexao();
                }
                else
                {
                    ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal ValidaDadosCliente ValidaDadosCliente: Erro na consulta do Banco de Dados, sem conexao - " + emailcliente);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal - ValidaDadosCliente: " + e.StackTrace);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal ValidaDadosCliente Error: " + emailcliente + " - " + e.StackTrace);
            }
            return cadClienteContratoSelect;
        }

        /// <summary>
        /// Two-step login check: first the contract is validated in the contract database, then the
        /// manager in that contract's own database, and the manager must belong to that contract.
        /// Returns null when any step fails.
        /// </summary>
        private CadUsuarioManager ValidaDadosUsuarioBancoAdm(string nome_usuario,string senha, string email_cliente,string senha_cliente)
        {
            CadClienteContrato cadClienteContratoSelect = null;
            CadUsuarioManager cadUsuarioManager = null;
            try
            {
                ConexaoBanco conexaoBanco = new ConexaoBanco();
                bool conectado = conexaoBanco.conecta("see_assinatura");
                if (conectado)
                {
                    // Uses a lookup separate from ValidaDadosCliente for manager logins.
                    cadClienteContratoSelect = conexaoBanco.ValidaClienteManager(email_cliente, senha_cliente);
                    if (conexaoBanco != null)
                        conexaoBanco.fechar_conexao();
                }
                // Without a contract that names a database, the second step is skipped and the
                // result is null.
                if ( cadClienteContratoSelect!= null && !string.IsNullOrEmpty(cadClienteContratoSelect.database)){
                        ConexaoBanco conexaoBancoCliente = new ConexaoBanco();
                        bool conectando = conexaoBancoCliente.conecta(cadClienteContratoSelect.database);
                        if (conectando)
                        {
                            // The contract credentials are passed again so the client database can
                            // check them together with the manager's own.
                            cadUsuarioManager = conexaoBancoCliente.ValidaUsuarioManager(nome_usuario, senha, email_cliente,senha_cliente);
                            if (conexaoBancoCliente != null)
                                conexaoBancoCliente.fechar_conexao();
                        }
                   if( cadClienteContratoSelect != null && cadUsuarioManager != null){
                       cadUsuarioManager.database = cadClienteContratoSelect.database;
                       // A manager whose client id differs from the validated contract is
                       // rejected, even though the database step accepted it.
                       if(cadClienteContratoSelect.id != cadUsuarioManager.idcliente){
                           cadUsuarioManager = null;
                       }
                   }
                }
                else
                {
                    cadUsuarioManager = null;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal - ValidaDadosUsuarioBancoAdm: " + e.StackTrace);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal ValidaDadosUsuarioBancoAdm Error: " + e.StackTrace);
            }
            return cadUsuarioManager;
        }

        /// <summary>
        /// Copies a newly inserted device into the client's cached device map with default screen
        /// values. Skips the add when the id is already cached or the client is unknown.
        /// </summary>
        public static void AddDispositivoNovo(int idcadcliente, CadUsuarioServer cadusuario)
        {
            try
            {
                CadUsuarioLista cadUsuarioNovo = new CadUsuarioLista();
                cadUsuarioNovo.id = cadusuario.id;
                cadUsuarioNovo.assinatura = cadusuario.assinatura;
                cadUsuarioNovo.descricao = cadusuario.descricao;
                cadUsuarioNovo.nome = cadusuario.nome;
                cadUsuarioNovo.senha = cadusuario.senha;
                cadUsuarioNovo.datainstalacao = cadusuario.datainstalacao;
                cadUsuarioNovo.idcliente = cadusuario.idcliente;
                cadUsuarioNovo.emailcliente = cadusuario.emailcliente;
                cadUsuarioNovo.senhacliente = cadusuario.senhacliente;
                cadUsuarioNovo.versao = cadusuario.versao;
                // New devices start with one monitor and a 780 by 600 screen bound, whatever the
                // inserted row held.
                cadUsuarioNovo.monitornumber = 1;
                cadUsuarioNovo.boundScreenWidth = 780;
                cadUsuarioNovo.boundScreenHeight = 600;
                cadUsuarioNovo.statusServiceGlobal = cadusuario.statusServiceGlobal;
                cadUsuarioNovo.countPulsoServicoGlobal = cadusuario.countPulsoServicoGlobal;
                cadUsuarioNovo.statusRemoto = cadusuario.statusRemoto;
                cadUsuarioNovo.countPulsoRemoto = cadusuario.countPulsoRemoto;
                cadUsuarioNovo.statusRemotoRuning = cadusuario.statusRemotoRuning;
                if (listaClienteContrato.ContainsKey(idcadcliente))
                {
                    CadClienteContrato cadClienteContratoSelect = listaClienteContrato[idcadcliente];
                    if (cadClienteContratoSelect != null)
                    {
                        // An existing cached device is never replaced by this copy.
                        if (!cadClienteContratoSelect.listaUsuariosDic.ContainsKey(cadUsuarioNovo.id))
                        {
                            cadUsuarioNovo.database = cadClienteContratoSelect.database;
                            cadClienteContratoSelect.listaUsuariosDic.TryAdd(cadUsuarioNovo.id, cadUsuarioNovo);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal - AddUserInList: " + e.Message);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal AddUserInList Error: " + e.Message + " trace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Whether this session logged in (ValidaLoginUserManager) as that manager of that client.
        /// </summary>
        private bool ManagerDaSessao(int idcadcliente, int idcadUserManager)
        {
            // A fresh session, or one whose login failed, has no stored manager and is always
            // refused.
            return usuarioManagerSessao != null && usuarioManagerSessao.id == idcadUserManager && usuarioManagerSessao.idcliente == idcadcliente;
        }

        /// <summary>
        /// Sets the version string that CheckUpdateSistema compares with and CheckVersao sends, for
        /// this instance only.
        /// </summary>
        public void SetNumeroVersao(string versaoOneAux)
        {
            this.versaoOne = versaoOneAux;
        }

        /// <summary>
        /// Records the size of each device's event database for the client and, for any file of 10
        /// GiB or more, calls the size management routine on it, telling an online remote side
        /// before and after. The worker thread is joined at once, so the caller blocks until every
        /// device is handled.
        /// </summary>
        public void CheckSizeDBTH(int idcadcliente)
        {
            try {
                // Everything runs inside this lambda; errors for a single device are caught inside
                // the loop so the other devices are still checked.
                Thread threadAjusteSize = new Thread(() =>
                {
                    if (listaClienteContrato.ContainsKey(idcadcliente))
                    {
                        CadClienteContrato cadClienteContratoSelect = listaClienteContrato[idcadcliente];
                        if (cadClienteContratoSelect != null)
                        {
                            foreach (KeyValuePair<int, CadUsuarioLista> item in cadClienteContratoSelect.listaUsuariosDic)
                            {
                                try
                                {
                                    CadUsuarioLista cadUsuarioListaSelect = item.Value;
                                    // Devices without an event database path are skipped.
                                    if (cadUsuarioListaSelect.idcliente == idcadcliente && !string.IsNullOrEmpty(cadUsuarioListaSelect.databaseEvento))
                                    {
                                        FileInfo fileInfo = new FileInfo(cadUsuarioListaSelect.databaseEvento);
                                        // The recorded size is 0 when the file does not exist.
                                        cadUsuarioListaSelect.tamanhoDiscoPlaybackNuvem = fileInfo.Exists ? fileInfo.Length : 0;
                                        if (fileInfo.Exists)
                                        {
                                            long tamanhoDiscoPlayback = fileInfo.Length;
                                            // The L suffix makes the product a long: 10 * 1024 *
                                            // 1024 is 10485760 as an int, and times 1024L it gives
                                            // 10737418240 bytes, which would not fit in an int.
                                            if (tamanhoDiscoPlayback >= 10 * 1024 * 1024 * 1024L)
                                            {
                                                ServiceGlobal.listaErrosServiceGlobal.Add("MiroNia CheckSizeDBTH banco size Ajustando: " + cadUsuarioListaSelect.databaseEvento + " tamanhoDiscoPlayback: " + tamanhoDiscoPlayback + " data: " + DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                                                // The connection is opened with false here, unlike
                                                // the true used when the path is first set up.
                                                ConexaoBancoLite conexaoBancoLite = new ConexaoBancoLite(cadUsuarioListaSelect.databaseEvento, false);
                                                if (cadUsuarioListaSelect.statusRemoto && cadUsuarioListaSelect.CallbackRemoto != null && cadUsuarioListaSelect.CallbackRemoto.State != CommunicationState.Faulted)
                                                {
                                                    cadUsuarioListaSelect.CallbackRemoto.ReceiveComandoRemoto(0, "server", cadUsuarioListaSelect.id, "$ajustandoSizeDb", null, null, 0, 0);
                                                }
                                                // The same 10 GiB figure is passed as the target
                                                // size.
                                                conexaoBancoLite.ManageDatabaseSize(10 * 1024 * 1024 * 1024L);

                                                if (cadUsuarioListaSelect.statusRemoto && cadUsuarioListaSelect.CallbackRemoto != null && cadUsuarioListaSelect.CallbackRemoto.State != CommunicationState.Faulted)
                                                {
                                                    cadUsuarioListaSelect.CallbackRemoto.ReceiveComandoRemoto(0, "server", cadUsuarioListaSelect.id, "$ajustadoSizeDbNuvem", null, null, 0, 0);
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    Console.WriteLine("ServiceGlobal - CheckSizeDBTH: " + e.Message);
                                    ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal CheckSizeDBTH Forech Error: " + e.Message + " trace: " + e.StackTrace);
                                }
                            }
                        }
                    }
                });
                // Start followed at once by Join runs the work on another thread while the caller
                // waits for it to finish, so the method returns only after all devices are
                // checked.
                threadAjusteSize.Start();
                threadAjusteSize.Join();
            }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal - CheckSizeDBTH: " + e.Message);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal CheckSizeDBTH Geral Erro: " + e.Message + " trace: " + e.StackTrace);
            }
        }
    }
}
