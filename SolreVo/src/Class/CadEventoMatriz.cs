using System.Runtime.Serialization;

namespace SolreVo.Class
{
    [DataContract]
    public class CadEventoMatriz
    {
    }
}
