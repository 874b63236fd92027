using System.ServiceModel;

namespace SolreVo
{
    /// <summary>
    /// The callback of the remote-control service, which is not part of this program: nothing here
    /// assigns a member of this type, so those members stay null.
    /// </summary>
    public interface IReceiveServiceRemoto : ICommunicationObject
    {
        [OperationContract(IsOneWay = true)]
        void ReceiveComandoRemoto(int idUserManager, string nomeUserManager, int idcadUserDestino, string comando, string valueStr, string valueStrAux, int value2, int value3);
    }
}
