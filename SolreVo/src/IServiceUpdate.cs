using System.Collections.Generic;
using System.ServiceModel;

namespace SolreVo
{
    /// <summary>
    /// WCF contract: every member must keep [OperationContract] to be exposed, and renaming an
    /// operation changes its wire name and breaks existing clients.
    /// </summary>
    [ServiceContract]
    public interface IServiceUpdate
    {

        /// <summary>
        /// Returns an int rather than a flag, so callers read the value itself, not just zero or
        /// non-zero.
        /// </summary>
        [OperationContract]
        int CheckUpdateSistema();


        [OperationContract] 
        int CheckUpdateManager();
        

        /// <summary>
        /// faz o download do arquivo
        /// </summary>
        /// <param name="downloadInformacoes"></param>
        /// <returns></returns>
        [OperationContract]
        RemoteFileInfo DownloadUpdateFile(DownloadInformacoes downloadInformacoes);

        /// <summary>
        /// faz o download do arquivo
        /// </summary>
        /// <param name="downloadInformacoes"></param>
        /// <returns></returns>
        [OperationContract]
        RemoteFileInfo DownloadUpdateFileManager(DownloadInformacoes downloadInformacoes);



        /// <summary>
        /// faz o download do arquivo
        /// </summary>
        /// <param name="downloadInformacoes"></param>
        /// <returns></returns>
        [OperationContract]
        RemoteFileInfo DownloadUpdateMiroNia(DownloadInformacoes downloadInformacoes);



        /// <summary>
        /// One-way in shape: returns nothing, so a caller learns of failure only through a fault.
        /// </summary>
        [OperationContract]
        void UploadFile(RemoteFileInfo request);

        /// <summary>
        /// Returns bare names, unlike GetListFiles, which returns CadFileUpdateMiroNia records for
        /// the same kind of base directory.
        /// </summary>
        [OperationContract]
        List<string> GetListFilesManager(string diretorioBase);


        [OperationContract]
        List<CadFileUpdateMiroNia> GetListFiles(string diretorioBase);
    }
}
