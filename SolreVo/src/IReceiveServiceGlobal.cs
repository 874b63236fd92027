using System.Collections.Generic;
using System.ServiceModel;

namespace SolreVo
{
    /// <summary>
    /// The callback of IService; the server reads State before it calls.
    /// </summary>
    public interface IReceiveServiceGlobal : ICommunicationObject
    {
        [OperationContract(IsOneWay = true)]
        void ReturnListaDispositivos(List<CadUsuarioServer> listaCadDispositivos);

        [OperationContract(IsOneWay = true)]
        void ReturnInserUpdatetUsuarioManager(CadUsuarioManager cadUsuarioManager);

        [OperationContract(IsOneWay = true)]
        void ReturnGetListaUsuarioManager(List<CadUsuarioManager> listaUsuarioManager);

        [OperationContract(IsOneWay = true)]
        void ReceivePulso(int idcadusuario);

        [OperationContract(IsOneWay = true)]
        void ReceiveComandoGlobal(string nomeUserAdm, int idcadUserDestino, string comando, string valueStr, string valueStrAux, int value2, int value3);

        [OperationContract(IsOneWay = true)]
        void ReceiveCheckUpdateSistema(int idcadusuario, CadFileUpdate cadFileUpdate, bool prioryInstall);
    }
}
