using System.Runtime.Serialization;

namespace SolreVo
{
    /// <summary>
    /// One update file sent whole to a device.
    /// </summary>
    [DataContract]
    public class CadFileUpdate
    {
        [DataMember]
        public string filename { get; set; }
        [DataMember]
        public long filelen { get; set; }
        [DataMember]
        public byte[] filebyte { get; set; }
    }
}
