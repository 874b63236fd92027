using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using MySqlConnector;

namespace SolreVo.DAO
{
    /// <summary>
    /// MariaDB access of the server: the contracts database see_assinatura and each client's own
    /// database (sql/), on the server that the connection string ConexaoBanco of App.config names.
    /// </summary>
    public class ConexaoBanco
    {
        private const string senhaDispositivoPadrao = "<DEVICE_DEFAULT_PASSWORD>";
        private const string camposCliente = "SELECT id, email, senha, `database` FROM cad_cliente_contrato";
        private const string camposUsuario = "SELECT id, idcliente, assinatura, senha, nome, descricao, emailcliente, senhacliente, datainstalacao, id_cadmanager_restrito, bancoevento_nuvem FROM cad_usuario";
        private const string camposManager = "SELECT id, idcliente, nome, senha, email_cliente, senha_cliente, habilitado, tipo_adm, acesso_configuracao, data_cadastro FROM cad_usuario_manager";
        private MySqlConnection conexao;

        public bool conecta(string database)
        {
            try
            {
                MySqlConnectionStringBuilder dadosConexao = new MySqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["ConexaoBanco"].ConnectionString);
                dadosConexao.Database = database;
                conexao = new MySqlConnection(dadosConexao.ConnectionString);
                conexao.Open();
                return true;
            }
            catch (Exception e)
            {
                RegistraErro("conecta " + database, e);
                return false;
            }
        }

        public void fechar_conexao()
        {
            try
            {
                if (conexao != null)
                    conexao.Close();
            }
            catch (Exception e)
            {
                RegistraErro("fechar_conexao", e);
            }
        }

        public List<CadClienteContrato> GetListaClientesServer()
        {
            return Consulta("GetListaClientesServer", camposCliente, LeCliente);
        }

        public CadClienteContrato ValidaClienteBanco(string email, string senha)
        {
            return Consulta("ValidaClienteBanco", camposCliente + " WHERE email = @email AND senha = @senha", LeCliente, "@email", email, "@senha", senha).FirstOrDefault();
        }

        public CadClienteContrato ValidaClienteManager(string email, string senha)
        {
            return ValidaClienteBanco(email, senha);
        }

        public List<CadUsuarioLista> GetListaUsuariosServer()
        {
            return Consulta("GetListaUsuariosServer", camposUsuario, LeUsuario<CadUsuarioLista>);
        }

        public List<CadUsuarioManager> GetListaUsuarioManager()
        {
            return Consulta("GetListaUsuarioManager", camposManager, LeManager);
        }

        public CadUsuarioManager ValidaUsuarioManager(string nome_usuario, string senha, string email_cliente, string senha_cliente)
        {
            return Consulta("ValidaUsuarioManager", camposManager + " WHERE nome = @nome AND senha = @senha AND email_cliente = @email AND senha_cliente = @senhacliente", LeManager,
                "@nome", nome_usuario, "@senha", senha, "@email", email_cliente, "@senhacliente", senha_cliente).FirstOrDefault();
        }

        /// <summary>
        /// Adds a device of the client, signed with the client's email and the device default password.
        /// </summary>
        public CadUsuarioServer insertCadUsuario(int idcliente, string email, string senha, string descricao, string nome)
        {
            try
            {
                using (MySqlCommand comando = Comando("INSERT INTO cad_usuario (idcliente, assinatura, senha, nome, descricao, emailcliente, senhacliente) VALUES (@idcliente, @email, @senhaDispositivo, @nome, @descricao, @email, @senha)",
                    "@idcliente", idcliente, "@email", email, "@senhaDispositivo", senhaDispositivoPadrao, "@nome", nome, "@descricao", descricao, "@senha", senha))
                {
                    comando.ExecuteNonQuery();
                    return Consulta("insertCadUsuario", camposUsuario + " WHERE id = @id", LeUsuario<CadUsuarioServer>, "@id", comando.LastInsertedId).FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                RegistraErro("insertCadUsuario " + email, e);
                return null;
            }
        }

        public bool updateCadUsuarioIdRestritoDb(string nomeUserManager, CadUsuarioServer cadUsuario)
        {
            try
            {
                using (MySqlCommand comando = Comando("UPDATE cad_usuario SET id_cadmanager_restrito = @restrito WHERE id = @id AND idcliente = @idcliente",
                    "@restrito", cadUsuario.id_cadmanager_restrito, "@id", cadUsuario.id, "@idcliente", cadUsuario.idcliente))
                {
                    return comando.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception e)
            {
                RegistraErro("updateCadUsuarioIdRestritoDb " + nomeUserManager, e);
                return false;
            }
        }

        /// <summary>
        /// Inserts a manager whose id is 0, else updates its password (kept where none is sent), access
        /// and state; returns it as stored.
        /// </summary>
        public CadUsuarioManager InsertUpdateCadUsuarioManager(CadUsuarioManager cadUsuarioManager)
        {
            try
            {
                long id = cadUsuarioManager.id;
                string sql = id == 0
                    ? "INSERT INTO cad_usuario_manager (idcliente, nome, senha, email_cliente, senha_cliente, habilitado, tipo_adm, acesso_configuracao) VALUES (@idcliente, @nome, @senha, @email, @senhacliente, @habilitado, @tipo_adm, @acesso)"
                    : "UPDATE cad_usuario_manager SET senha = COALESCE(@senha, senha), habilitado = @habilitado, tipo_adm = @tipo_adm, acesso_configuracao = @acesso WHERE id = @id";
                using (MySqlCommand comando = Comando(sql, "@id", id, "@idcliente", cadUsuarioManager.idcliente, "@nome", cadUsuarioManager.nome, "@senha", cadUsuarioManager.senha,
                    "@email", cadUsuarioManager.email_cliente, "@senhacliente", cadUsuarioManager.senha_cliente, "@habilitado", cadUsuarioManager.habilitado,
                    "@tipo_adm", cadUsuarioManager.tipo_adm, "@acesso", cadUsuarioManager.acesso_configuracao))
                {
                    comando.ExecuteNonQuery();
                    if (id == 0)
                        id = comando.LastInsertedId;
                }
                return Consulta("InsertUpdateCadUsuarioManager", camposManager + " WHERE id = @id", LeManager, "@id", id).FirstOrDefault();
            }
            catch (Exception e)
            {
                RegistraErro("InsertUpdateCadUsuarioManager " + cadUsuarioManager.nome, e);
                return null;
            }
        }

        private MySqlCommand Comando(string sql, params object[] nomesValores)
        {
            MySqlCommand comando = new MySqlCommand(sql, conexao);
            for (int i = 0; i < nomesValores.Length; i += 2)
                comando.Parameters.AddWithValue((string)nomesValores[i], nomesValores[i + 1]);
            return comando;
        }

        private List<T> Consulta<T>(string metodo, string sql, Func<MySqlDataReader, T> le, params object[] nomesValores)
        {
            List<T> lista = new List<T>();
            try
            {
                using (MySqlCommand comando = Comando(sql, nomesValores))
                using (MySqlDataReader leitor = comando.ExecuteReader())
                {
                    while (leitor.Read())
                        lista.Add(le(leitor));
                }
            }
            catch (Exception e)
            {
                RegistraErro(metodo, e);
            }
            return lista;
        }

        private static CadClienteContrato LeCliente(MySqlDataReader leitor)
        {
            return new CadClienteContrato
            {
                id = leitor.GetInt32("id"),
                email = leitor.GetString("email"),
                senha = leitor.GetString("senha"),
                database = leitor.GetString("database")
            };
        }

        private static T LeUsuario<T>(MySqlDataReader leitor) where T : CadUsuarioServer, new()
        {
            return new T
            {
                id = leitor.GetInt32("id"),
                idcliente = leitor.GetInt32("idcliente"),
                assinatura = leitor.GetString("assinatura"),
                senha = leitor.GetString("senha"),
                nome = leitor["nome"] as string,
                descricao = leitor["descricao"] as string,
                emailcliente = leitor["emailcliente"] as string,
                senhacliente = leitor["senhacliente"] as string,
                datainstalacao = leitor.GetDateTime("datainstalacao").ToString("MM/dd/yyyy HH:mm:ss"),
                id_cadmanager_restrito = leitor.GetInt32("id_cadmanager_restrito"),
                bancoevento_nuvem = leitor.GetBoolean("bancoevento_nuvem")
            };
        }

        private static CadUsuarioManager LeManager(MySqlDataReader leitor)
        {
            return new CadUsuarioManager
            {
                id = leitor.GetInt32("id"),
                idcliente = leitor.GetInt32("idcliente"),
                nome = leitor.GetString("nome"),
                senha = leitor.GetString("senha"),
                email_cliente = leitor["email_cliente"] as string,
                senha_cliente = leitor["senha_cliente"] as string,
                habilitado = leitor.GetBoolean("habilitado"),
                tipo_adm = leitor.GetInt32("tipo_adm"),
                acesso_configuracao = leitor.GetBoolean("acesso_configuracao"),
                data_cadastro = leitor.GetDateTime("data_cadastro").ToString("MM/dd/yyyy HH:mm:ss")
            };
        }

        private static void RegistraErro(string metodo, Exception e)
        {
            Console.WriteLine("ConexaoBanco " + metodo + " Error: " + e.Message);
            ServiceGlobal.listaErrosConexaoBanco.Add("ConexaoBanco " + metodo + " Error: " + e.Message + " trace: " + e.StackTrace);
        }
    }
}
