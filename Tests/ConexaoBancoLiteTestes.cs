using System;
using System.IO;
using Mono.Data.Sqlite;
using SolreVo.DAO;
using Xunit;

namespace Back.Tests
{
    public class ConexaoBancoLiteTestes
    {
        [Fact]
        public void ManageDatabaseSize_deixa_o_arquivo_no_limite_com_o_evento_mais_novo()
        {
            string caminho = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "Dados", "dados.db");
            new ConexaoBancoLite(caminho, true);
            using (SqliteConnection conexao = new SqliteConnection("Data Source=" + caminho + ";Enlist=N"))
            {
                conexao.Open();
                for (int i = 0; i < 200; i++)
                {
                    SqliteCommand comando = new SqliteCommand("INSERT INTO evento (data, dados) VALUES (@data, @dados)", conexao);
                    comando.Parameters.AddWithValue("@data", new DateTime(2026, 1, 1).AddMinutes(i));
                    comando.Parameters.AddWithValue("@dados", new byte[1000]);
                    comando.ExecuteNonQuery();
                }
            }
            Assert.True(new FileInfo(caminho).Length > 64 * 1024);

            new ConexaoBancoLite(caminho, false).ManageDatabaseSize(64 * 1024);

            Assert.True(new FileInfo(caminho).Length <= 64 * 1024);
            using (SqliteConnection conexao = new SqliteConnection("Data Source=" + caminho + ";Enlist=N"))
            {
                conexao.Open();
                Assert.Equal(new DateTime(2026, 1, 1).AddMinutes(199), DateTime.Parse(new SqliteCommand("SELECT MAX(data) FROM evento", conexao).ExecuteScalar().ToString()));
            }
        }
    }
}
