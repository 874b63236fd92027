using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SolreVo
{
    /// <summary>
    /// The update contract: the versions, and the files of the folders under Update/ (Sistema,
    /// Manager, MiroNia).
    /// </summary>
    public partial class ServiceGlobal
    {
        private static readonly string pastaUpdate = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update");

        int IServiceUpdate.CheckUpdateSistema()
        {
            return Convert.ToInt32(versaoOne);
        }

        int IServiceUpdate.CheckUpdateManager()
        {
            return versaoManager;
        }

        RemoteFileInfo IServiceUpdate.DownloadUpdateFile(DownloadInformacoes downloadInformacoes)
        {
            return DownloadUpdate("Sistema", downloadInformacoes);
        }

        RemoteFileInfo IServiceUpdate.DownloadUpdateFileManager(DownloadInformacoes downloadInformacoes)
        {
            return DownloadUpdate("Manager", downloadInformacoes);
        }

        RemoteFileInfo IServiceUpdate.DownloadUpdateMiroNia(DownloadInformacoes downloadInformacoes)
        {
            return DownloadUpdate("MiroNia", downloadInformacoes);
        }

        void IServiceUpdate.UploadFile(RemoteFileInfo request)
        {
            try
            {
                string caminho = Path.Combine(pastaUpdate, request.FileName);
                Directory.CreateDirectory(Path.GetDirectoryName(caminho));
                using (FileStream arquivo = File.Create(caminho))
                {
                    request.FileByteStream.CopyTo(arquivo);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal UploadFile Error: " + e.Message);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal UploadFile Error: " + request.FileName + " - " + e.Message + " trace: " + e.StackTrace);
                throw;
            }
        }

        List<string> IServiceUpdate.GetListFilesManager(string diretorioBase)
        {
            return ArquivosUpdate(diretorioBase).Select(arquivo => arquivo.Name).ToList();
        }

        List<CadFileUpdateMiroNia> IServiceUpdate.GetListFiles(string diretorioBase)
        {
            return ArquivosUpdate(diretorioBase).Select(arquivo => new CadFileUpdateMiroNia
            {
                filename = arquivo.Name,
                filelen = arquivo.Length,
                filedate = arquivo.LastWriteTime
            }).ToList();
        }

        private static RemoteFileInfo DownloadUpdate(string pasta, DownloadInformacoes downloadInformacoes)
        {
            try
            {
                FileInfo arquivo = new FileInfo(Path.Combine(pastaUpdate, pasta, downloadInformacoes.FileName));
                return new RemoteFileInfo
                {
                    FileName = arquivo.Name,
                    Length = arquivo.Length,
                    FileByteStream = new MemoryStream(File.ReadAllBytes(arquivo.FullName))
                };
            }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal DownloadUpdate Error: " + e.Message);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal DownloadUpdate Error: " + pasta + "/" + downloadInformacoes.FileName + " - " + e.Message + " trace: " + e.StackTrace);
                throw;
            }
        }

        private static FileInfo[] ArquivosUpdate(string diretorioBase)
        {
            try
            {
                return new DirectoryInfo(Path.Combine(pastaUpdate, diretorioBase)).GetFiles();
            }
            catch (Exception e)
            {
                Console.WriteLine("ServiceGlobal ArquivosUpdate Error: " + e.Message);
                ServiceGlobal.listaErrosServiceGlobal.Add("ServiceGlobal ArquivosUpdate Error: " + diretorioBase + " - " + e.Message + " trace: " + e.StackTrace);
                return new FileInfo[0];
            }
        }
    }
}
