using System;
using System.Runtime.Serialization;

namespace SolreVo
{
    /// <summary>
    /// One file of an update folder, listed without its content.
    /// </summary>
    [DataContract]
    public class CadFileUpdateMiroNia
    {
        [DataMember]
        public string filename { get; set; }
        [DataMember]
        public long filelen { get; set; }
        [DataMember]
        public DateTime filedate { get; set; }
    }
}
