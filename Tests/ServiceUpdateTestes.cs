using System.IO;
using System.ServiceModel;
using SolreVo;
using Xunit;

namespace Back.Tests
{
    public class ServiceUpdateTestes : IClassFixture<Servidor>
    {
        private readonly IServiceUpdate servico;

        public ServiceUpdateTestes(Servidor servidor)
        {
            servico = Servidor.Abre(() => new ChannelFactory<IServiceUpdate>(new NetTcpBinding(SecurityMode.None), servidor.Endereco(typeof(IServiceUpdate))).CreateChannel());
        }

        private void Envia(string nome, byte[] conteudo)
        {
            servico.UploadFile(new RemoteFileInfo { FileName = nome, Length = conteudo.Length, FileByteStream = new MemoryStream(conteudo) });
        }

        private byte[] Conteudo(RemoteFileInfo arquivo)
        {
            MemoryStream conteudo = new MemoryStream();
            arquivo.FileByteStream.CopyTo(conteudo);
            return conteudo.ToArray();
        }

        [Fact]
        public void Um_arquivo_enviado_e_listado_e_baixado_com_os_mesmos_bytes()
        {
            Envia("Manager/setup.zip", new byte[] { 5, 6, 7, 8 });
            Assert.Contains("setup.zip", servico.GetListFilesManager("Manager"));
            Assert.Contains(servico.GetListFiles("Manager"), arquivo => arquivo.filename == "setup.zip" && arquivo.filelen == 4);
            RemoteFileInfo baixado = servico.DownloadUpdateFileManager(new DownloadInformacoes { FileName = "setup.zip" });
            Assert.Equal(4, baixado.Length);
            Assert.Equal(new byte[] { 5, 6, 7, 8 }, Conteudo(baixado));
        }

        [Fact]
        public void Cada_download_serve_a_sua_pasta()
        {
            Envia("Sistema/versao.bin", new byte[] { 1 });
            Envia("MiroNia/versao.bin", new byte[] { 2 });
            Assert.Equal(new byte[] { 1 }, Conteudo(servico.DownloadUpdateFile(new DownloadInformacoes { FileName = "versao.bin" })));
            Assert.Equal(new byte[] { 2 }, Conteudo(servico.DownloadUpdateMiroNia(new DownloadInformacoes { FileName = "versao.bin" })));
            Assert.Empty(servico.GetListFilesManager("Vazia"));
        }

        [Fact]
        public void As_versoes_do_sistema_e_do_manager()
        {
            Assert.Equal(0, servico.CheckUpdateSistema());
            Assert.Equal(1110, servico.CheckUpdateManager());
        }
    }
}
