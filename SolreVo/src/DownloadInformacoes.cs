using System.ServiceModel;

namespace SolreVo
{
    /// <summary>
    /// Names the file of an update folder that a download asks for.
    /// </summary>
    [MessageContract]
    public class DownloadInformacoes
    {
        [MessageBodyMember]
        public string FileName;
    }
}
