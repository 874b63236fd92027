using System.Runtime.Serialization;

namespace SolreVo
{
    /// <summary>
    /// A manager of a client's database; the callbacks stay out of the wire form.
    /// </summary>
    [DataContract]
    public class CadUsuarioManager
    {
        [DataMember]
        public int id { get; set; }
        [DataMember]
        public string nome { get; set; }
        [DataMember]
        public string senha { get; set; }
        [DataMember]
        public int idcliente { get; set; }
        [DataMember]
        public string email_cliente { get; set; }
        [DataMember]
        public string senha_cliente { get; set; }
        [DataMember]
        public bool habilitado { get; set; }
        [DataMember]
        public int tipo_adm { get; set; }
        [DataMember]
        public bool acesso_configuracao { get; set; }
        [DataMember]
        public string data_cadastro { get; set; }
        [DataMember]
        public string database { get; set; }

        public IReceiveServiceGlobal callbackGlobal { get; set; }
        public IReceiveServiceGlobal CallbackGlobalManager { get; set; }
        public IReceiveServiceRemoto CallbackRemoto { get; set; }
        public IReceiveServiceRemoto CallbackRemotoManager { get; set; }
    }
}
