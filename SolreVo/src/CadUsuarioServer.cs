using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SolreVo
{
    /// <summary>
    /// A device as it is sent to devices and managers.
    /// </summary>
    [DataContract]
    public class CadUsuarioServer
    {
        [DataMember]
        public int id { get; set; }
        [DataMember]
        public string assinatura { get; set; }
        [DataMember]
        public string descricao { get; set; }
        [DataMember]
        public string nome { get; set; }
        [DataMember]
        public string senha { get; set; }
        [DataMember]
        public string datainstalacao { get; set; }
        [DataMember]
        public int idcliente { get; set; }
        [DataMember]
        public string emailcliente { get; set; }
        [DataMember]
        public string senhacliente { get; set; }
        [DataMember]
        public int id_cadmanager_restrito { get; set; }
        [DataMember]
        public string versao { get; set; }
        [DataMember]
        public List<Monitores> listaMonitores { get; set; }
        [DataMember]
        public int monitornumber { get; set; }
        [DataMember]
        public int boundScreenWidth { get; set; }
        [DataMember]
        public int boundScreenHeight { get; set; }
        [DataMember]
        public bool statusServiceGlobal { get; set; }
        [DataMember]
        public int countPulsoServicoGlobal { get; set; }
        [DataMember]
        public bool statusRemoto { get; set; }
        [DataMember]
        public int countPulsoRemoto { get; set; }
        [DataMember]
        public bool statusRemotoRuning { get; set; }
        [DataMember]
        public bool bancoevento_nuvem { get; set; }
    }
}
