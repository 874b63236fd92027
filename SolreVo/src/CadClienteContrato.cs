using System.Collections.Concurrent;
using System.Runtime.Serialization;

namespace SolreVo
{
    /// <summary>
    /// A client contract of see_assinatura; the two dictionaries are the server's memory, shared by
    /// every session, and stay out of the wire form.
    /// </summary>
    [DataContract]
    public class CadClienteContrato
    {
        [DataMember]
        public int id { get; set; }
        [DataMember]
        public string email { get; set; }
        [DataMember]
        public string senha { get; set; }
        [DataMember]
        public string database { get; set; }

        public ConcurrentDictionary<int, CadUsuarioLista> listaUsuariosDic { get; set; }
        public ConcurrentDictionary<int, CadUsuarioManager> listaUsuarioManagerDic { get; set; }
    }
}
