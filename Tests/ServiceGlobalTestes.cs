using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;
using SolreVo;
using Xunit;

namespace Back.Tests
{
    public class ServiceGlobalTestes : IClassFixture<Servidor>
    {
        private readonly Servidor servidor;

        public ServiceGlobalTestes(Servidor servidor)
        {
            this.servidor = servidor;
            servidor.RecarregaDados();
        }

        private CadUsuarioLista Dispositivo(int id)
        {
            return ServiceGlobal.listaClienteContrato[1].listaUsuariosDic[id];
        }

        [Fact]
        public void Carrega_o_cliente_o_gerente_e_os_dois_dispositivos()
        {
            Assert.Equal("cliente_teste", ServiceGlobal.listaClienteContrato[1].database);
            Assert.Equal("gerente", ServiceGlobal.listaClienteContrato[1].listaUsuarioManagerDic[1].nome);
            Assert.Equal(new[] { 1, 2 }, servidor.serviceGlobal.GetListDispositivosServer(1).Select(d => d.id).OrderBy(id => id));
            Assert.True(File.Exists(Dispositivo(2).databaseEvento));
        }

        [Fact]
        public void InsertUsuario_registra_o_dispositivo_so_com_a_senha_do_cliente()
        {
            using (Cliente dispositivo = new Cliente(servidor))
            using (IEnumerator<KeyValuePair<int, CadUsuarioLista>> percurso = ServiceGlobal.listaClienteContrato[1].listaUsuariosDic.GetEnumerator())
            {
                // Another session's call goes through the devices while this one inserts.
                Assert.True(percurso.MoveNext());
                CadUsuarioServer novo = dispositivo.servico.InsertUsuario(Servidor.email, Servidor.senha, "Caixa 3", "caixa3");
                percurso.MoveNext();
                Assert.Equal("caixa3", novo.nome);
                Assert.Equal(Servidor.email, Dispositivo(novo.id).assinatura);
                Assert.Null(dispositivo.servico.InsertUsuario(Servidor.email, "errada", "Caixa 4", "caixa4"));
                Assert.Equal(3, servidor.serviceGlobal.GetListDispositivosServer(1).Count);
            }
        }

        [Fact]
        public void ValidaDadosCliente_aceita_so_a_senha_certa()
        {
            using (Cliente gerente = new Cliente(servidor))
            {
                CadClienteContrato cliente = gerente.servico.ValidaDadosCliente(Servidor.email, Servidor.senha);
                Assert.Equal(1, cliente.id);
                Assert.Equal("cliente_teste", cliente.database);
                Assert.Null(gerente.servico.ValidaDadosCliente(Servidor.email, "errada"));
            }
        }

        [Fact]
        public void ValidaLoginUserManager_aceita_so_o_gerente_habilitado_com_as_senhas_certas()
        {
            using (Cliente gerente = new Cliente(servidor))
            {
                CadUsuarioManager login = gerente.servico.ValidaLoginUserManager("gerente", "senhaGerente", Servidor.email, Servidor.senha);
                Assert.Equal(1, login.id);
                Assert.Equal("cliente_teste", login.database);
                Assert.Null(gerente.servico.ValidaLoginUserManager("gerente", "errada", Servidor.email, Servidor.senha));
                Assert.Null(gerente.servico.ValidaLoginUserManager("gerente", "senhaGerente", Servidor.email, "errada"));
                ServiceGlobal.listaClienteContrato[1].listaUsuarioManagerDic[1].habilitado = false;
                Assert.Null(gerente.servico.ValidaLoginUserManager("gerente", "senhaGerente", Servidor.email, Servidor.senha));
            }
        }

        [Fact]
        public void StartUser_cria_o_arquivo_de_eventos_do_dispositivo_novo()
        {
            using (Cliente dispositivo = new Cliente(servidor))
            {
                CadUsuarioServer novo = dispositivo.servico.InsertUsuario(Servidor.email, Servidor.senha, "Caixa 3", "caixa3");
                dispositivo.servico.StartUser(1, novo.id, "outra@assinatura", "1", false);
                Assert.Null(Dispositivo(novo.id).databaseEvento);
                dispositivo.servico.StartUser(1, novo.id, Servidor.email, "1", true);
                string arquivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cliente", "cliente_teste", novo.id.ToString(), "Dados", "dados.db");
                Assert.Equal(arquivo, Dispositivo(novo.id).databaseEvento);
                using (SqliteConnection conexao = new SqliteConnection("Data Source=" + arquivo + ";Enlist=N"))
                {
                    conexao.Open();
                    Assert.Equal(0L, new SqliteCommand("SELECT COUNT(*) FROM evento", conexao).ExecuteScalar());
                }
                Assert.True(Dispositivo(novo.id).statusServiceGlobal);
            }
        }

        [Fact]
        public void SendPulso_responde_ReceivePulso()
        {
            using (Cliente dispositivo = new Cliente(servidor))
            {
                dispositivo.servico.SendPulso(1, 2, "7");
                Assert.Equal(2, dispositivo.Espera("ReceivePulso")[1]);
                Assert.Equal("7", Dispositivo(2).miroNiaUpdateVersion);
            }
        }

        [Fact]
        public void A_verificacao_do_servidor_desliga_o_dispositivo_depois_de_duas_sem_pulso()
        {
            using (Cliente dispositivo = new Cliente(servidor))
            {
                dispositivo.servico.StartUser(1, 1, Servidor.email, "1", false);
                Program.Verifica(servidor.serviceGlobal);
                Assert.True(Dispositivo(1).statusServiceGlobal);
                dispositivo.servico.SendPulso(1, 1, "1");
                Program.Verifica(servidor.serviceGlobal);
                Assert.True(Dispositivo(1).statusServiceGlobal);
                Program.Verifica(servidor.serviceGlobal);
                Assert.False(Dispositivo(1).statusServiceGlobal);
            }
        }

        [Fact]
        public void GetListDispositivosServer_manda_os_dispositivos_so_a_um_gerente_do_cliente()
        {
            using (Cliente gerente = new Cliente(servidor))
            {
                gerente.servico.GetListDispositivosServer(1, 99);
                gerente.servico.GetListDispositivosServer(1, 1);
                List<CadUsuarioServer> lista = (List<CadUsuarioServer>)gerente.Espera("ReturnListaDispositivos")[1];
                Assert.Equal(new[] { "caixa1", "caixa2" }, lista.Select(d => d.nome).OrderBy(n => n));
                Assert.False(gerente.Recebeu("ReturnListaDispositivos"));
            }
        }

        [Fact]
        public void GetListaUsuarioManager_manda_os_gerentes_do_cliente_sem_as_senhas()
        {
            using (Cliente gerente = new Cliente(servidor))
            {
                gerente.servico.GetListaUsuarioManager(1, 1);
                List<CadUsuarioManager> lista = (List<CadUsuarioManager>)gerente.Espera("ReturnGetListaUsuarioManager")[1];
                Assert.Equal("gerente", lista.Single().nome);
                Assert.Null(lista.Single().senha);
                Assert.Null(lista.Single().senha_cliente);
            }
        }

        [Fact]
        public void InserUpdatetUsuarioManager_insere_e_depois_atualiza_o_gerente_so_depois_do_login()
        {
            using (Cliente gerente = new Cliente(servidor))
            {
                CadUsuarioManager novo = new CadUsuarioManager { nome = "auxiliar", senha = "s1", idcliente = 1, email_cliente = Servidor.email, senha_cliente = Servidor.senha, habilitado = true };
                gerente.servico.InserUpdatetUsuarioManager(1, 1, novo);
                Assert.False(gerente.Recebeu("ReturnInserUpdatetUsuarioManager"));
                Assert.Null(gerente.servico.ValidaLoginUserManager("auxiliar", "s1", Servidor.email, Servidor.senha));

                gerente.servico.ValidaLoginUserManager("gerente", "senhaGerente", Servidor.email, Servidor.senha);
                gerente.servico.InserUpdatetUsuarioManager(1, 1, novo);
                CadUsuarioManager inserido = (CadUsuarioManager)gerente.Espera("ReturnInserUpdatetUsuarioManager")[1];
                Assert.True(inserido.id > 1);
                Assert.Null(inserido.senha);

                inserido.senha = "s2";
                gerente.servico.InserUpdatetUsuarioManager(1, 1, inserido);
                gerente.Espera("ReturnInserUpdatetUsuarioManager");
                // As GetListaUsuarioManager sends it: no password, which stays as it is.
                inserido.senha = null;
                inserido.acesso_configuracao = true;
                gerente.servico.InserUpdatetUsuarioManager(1, 1, inserido);
                gerente.Espera("ReturnInserUpdatetUsuarioManager");
                Assert.True(ServiceGlobal.listaClienteContrato[1].listaUsuarioManagerDic[inserido.id].acesso_configuracao);
                Assert.Null(gerente.servico.ValidaLoginUserManager("auxiliar", "s1", Servidor.email, Servidor.senha));
                Assert.NotNull(gerente.servico.ValidaLoginUserManager("auxiliar", "s2", Servidor.email, Servidor.senha));
            }
        }

        [Fact]
        public void SendComandoGlobal_chega_ao_dispositivo_ligado()
        {
            using (Cliente dispositivo = new Cliente(servidor))
            using (Cliente gerente = new Cliente(servidor))
            {
                gerente.servico.SendComandoGlobal(1, "gerente", 1, 2, "antes", null, null, 0, 0);
                dispositivo.servico.StartUser(1, 2, Servidor.email, "1", false);
                gerente.servico.SendComandoGlobal(1, "gerente", 1, 2, "reiniciar", "a", "b", 2, 3);
                Assert.Equal(new object[] { "ReceiveComandoGlobal", "gerente", 1, "reiniciar", "a", "b", 2, 3 }, dispositivo.Espera("ReceiveComandoGlobal"));
            }
        }

        [Fact]
        public void UpdateCadUsuarioIdRestrito_guarda_o_gerente_restrito_no_banco()
        {
            using (Cliente gerente = new Cliente(servidor))
            {
                List<CadUsuarioServer> dispositivos = new List<CadUsuarioServer>
                {
                    new CadUsuarioServer { id = 2, idcliente = 1, id_cadmanager_restrito = 1 },
                    new CadUsuarioServer { id = 99, idcliente = 1, id_cadmanager_restrito = 1 }
                };
                Assert.Empty(gerente.servico.UpdateCadUsuarioIdRestrito(1, "gerente", 1, dispositivos));
                gerente.servico.ValidaLoginUserManager("gerente", "senhaGerente", Servidor.email, Servidor.senha);
                Assert.Equal(new[] { 2 }, gerente.servico.UpdateCadUsuarioIdRestrito(1, "gerente", 1, dispositivos));
                servidor.Recarrega();
                Assert.Equal(1, Dispositivo(2).id_cadmanager_restrito);
                Assert.Equal(0, Dispositivo(1).id_cadmanager_restrito);
            }
        }

        [Fact]
        public void SendListaSessionActivas_guarda_as_sessoes_do_dispositivo()
        {
            using (Cliente dispositivo = new Cliente(servidor))
            {
                dispositivo.servico.SendListaSessionActivas(1, 1, new List<CadSessionActive> { new CadSessionActive(), new CadSessionActive() });
                Assert.Equal(2, Dispositivo(1).listaSessionActivas.Count);
            }
        }

        [Fact]
        public void CheckVersao_manda_a_versao_do_sistema_ao_dispositivo()
        {
            using (Cliente dispositivo = new Cliente(servidor))
            {
                dispositivo.servico.StartUser(1, 1, Servidor.email, "1", false);
                dispositivo.servico.CheckVersao(1, 1, "1");
                object[] comando = dispositivo.Espera("ReceiveComandoGlobal");
                Assert.Equal("checkUpdate$", comando[3]);
                Assert.Equal("0", comando[4]);
            }
        }

        [Fact]
        public void CheckUpdateSistema_manda_os_arquivos_de_Update_MiroNia_so_a_outra_versao()
        {
            // The folder as ServiceGlobal names it; xunit's base directory has no separator at its end.
            string pasta = AppDomain.CurrentDomain.BaseDirectory + "Update/MiroNia";
            Directory.CreateDirectory(pasta);
            File.WriteAllBytes(Path.Combine(pasta, "instalador.zip"), new byte[] { 1, 2, 3 });
            using (Cliente dispositivo = new Cliente(servidor))
            {
                dispositivo.servico.StartUser(1, 1, Servidor.email, "1", false);
                dispositivo.servico.CheckUpdateSistema(1, 1, "0");
                Assert.False(dispositivo.Recebeu("ReceiveCheckUpdateSistema"));
                dispositivo.servico.CheckUpdateSistema(1, 1, "1");
                object[] recebido = dispositivo.Espera("ReceiveCheckUpdateSistema");
                CadFileUpdate arquivo = (CadFileUpdate)recebido[2];
                Assert.Equal("instalador.zip", arquivo.filename);
                Assert.Equal(new byte[] { 1, 2, 3 }, arquivo.filebyte);
                Assert.Equal(true, recebido[3]);
            }
        }

        [Fact]
        public void Os_comandos_do_console_mostram_e_limpam_o_log()
        {
            ServiceGlobal.listaErrosConexaoBanco.Add("erro de teste");
            StringWriter saida = new StringWriter();
            Console.SetOut(saida);
            try
            {
                Assert.True(Program.ExecutaComando(servidor.serviceGlobal, "conexaoBanco"));
                Assert.True(Program.ExecutaComando(servidor.serviceGlobal, "limpar conexaoBanco"));
                Assert.False(Program.ExecutaComando(servidor.serviceGlobal, "sair"));
            }
            finally
            {
                Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
            }
            Assert.Contains("erro de teste", saida.ToString());
            Assert.Empty(servidor.serviceGlobal.GetListaLogErros("conexaoBanco"));
        }

        [Fact]
        public void O_log_mostra_os_ultimos_cem_de_mais_de_duzentos_e_a_limpeza_automatica_passa_de_cem()
        {
            for (int i = 0; i < 201; i++)
                ServiceGlobal.listaErrosConexaoSqlLite.Add("erro " + i);
            List<string> log = servidor.serviceGlobal.GetListaLogErros("conexaoBancoSqlLite");
            Assert.Equal(100, log.Count);
            Assert.Equal("erro 200", log.Last());
            servidor.serviceGlobal.ClearListaLogErros(null, true);
            Assert.StartsWith("ServiceBanco Itens deletados: 201", ServiceGlobal.listaErrosConexaoSqlLite.Single());
        }
    }
}
