using System;
using System.IO;
using Mono.Data.Sqlite;

namespace SolreVo.DAO
{
    /// <summary>
    /// A device's SQLite events file, at the path that ServiceGlobal builds for it.
    /// </summary>
    public class ConexaoBancoLite
    {
        private readonly string caminho;

        /// <summary>
        /// With criar, makes the folder and the file with its events table where they don't exist;
        /// else uses the file that is there.
        /// </summary>
        public ConexaoBancoLite(string caminho, bool criar)
        {
            this.caminho = caminho;
            if (criar)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(caminho));
                    using (SqliteConnection conexao = Abre())
                    {
                        Executa(conexao, "CREATE TABLE IF NOT EXISTS evento (id INTEGER PRIMARY KEY AUTOINCREMENT, data DATETIME NOT NULL, dados BLOB)");
                    }
                }
                catch (Exception e)
                {
                    RegistraErro("ConexaoBancoLite " + caminho, e);
                }
            }
        }

        /// <summary>
        /// While the file is larger than tamanhoMaximo, deletes its oldest tenth of events and
        /// compacts it; the newest event stays.
        /// </summary>
        public void ManageDatabaseSize(long tamanhoMaximo)
        {
            try
            {
                using (SqliteConnection conexao = Abre())
                {
                    while (new FileInfo(caminho).Length > tamanhoMaximo)
                    {
                        long total;
                        using (SqliteCommand comando = new SqliteCommand("SELECT COUNT(*) FROM evento", conexao))
                            total = (long)comando.ExecuteScalar();
                        if (total <= 1)
                            break;
                        using (SqliteCommand comando = new SqliteCommand("DELETE FROM evento WHERE id IN (SELECT id FROM evento ORDER BY data, id LIMIT @quantidade)", conexao))
                        {
                            comando.Parameters.AddWithValue("@quantidade", Math.Max(1, total / 10));
                            comando.ExecuteNonQuery();
                        }
                        Executa(conexao, "VACUUM");
                    }
                }
            }
            catch (Exception e)
            {
                RegistraErro("ManageDatabaseSize " + caminho, e);
            }
        }

        private SqliteConnection Abre()
        {
            // Enlist=N: Mono's WCF leaves an ambient transaction on its threads, which this must not join.
            SqliteConnection conexao = new SqliteConnection("Data Source=" + caminho + ";Enlist=N");
            conexao.Open();
            return conexao;
        }

        private static void Executa(SqliteConnection conexao, string sql)
        {
            using (SqliteCommand comando = new SqliteCommand(sql, conexao))
                comando.ExecuteNonQuery();
        }

        private static void RegistraErro(string metodo, Exception e)
        {
            Console.WriteLine("ConexaoBancoLite " + metodo + " Error: " + e.Message);
            ServiceGlobal.listaErrosConexaoSqlLite.Add("ConexaoBancoLite " + metodo + " Error: " + e.Message + " trace: " + e.StackTrace);
        }
    }
}
