using System.IO;
using System.ServiceModel;

namespace SolreVo
{
    /// <summary>
    /// A file of the update folder: its name and length in the headers, its content as the body.
    /// </summary>
    [MessageContract]
    public class RemoteFileInfo
    {
        [MessageHeader(MustUnderstand = true)]
        public string FileName;

        [MessageHeader(MustUnderstand = true)]
        public long Length;

        [MessageBodyMember(Order = 1)]
        public Stream FileByteStream;
    }
}
