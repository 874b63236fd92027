using System.Runtime.Serialization;

namespace SolreVo
{
    [DataContract]
    public class ClassResolucao
    {
    }
}
