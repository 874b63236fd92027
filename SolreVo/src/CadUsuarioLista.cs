using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SolreVo
{
    /// <summary>
    /// The server's record of a device: the device with its callbacks, its database and the state
    /// that only the server keeps.
    /// </summary>
    [DataContract]
    public class CadUsuarioLista : CadUsuarioServer
    {
        [DataMember]
        public string database { get; set; }
        [DataMember]
        public string databaseEvento { get; set; }
        [DataMember]
        public bool registroGlobalRegedit { get; set; }
        [DataMember]
        public string miroNiaUpdateVersion { get; set; }
        [DataMember]
        public int countPulsoRemotoRuning { get; set; }
        [DataMember]
        public long tamanhoDiscoPlaybackNuvem { get; set; }
        [DataMember]
        public List<CadSessionActive> listaSessionActivas { get; set; }

        public IReceiveServiceGlobal callbackGlobal { get; set; }
        public IReceiveServiceRemoto CallbackRemoto { get; set; }
        public IReceiveServiceRemoto CallbackRemotoAtivo { get; set; }
    }
}
