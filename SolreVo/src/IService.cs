using System.Collections.Generic;
using System.ServiceModel;

namespace SolreVo
{
    /// <summary>
    /// The contract that devices and managers call; each session keeps its caller's callback.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IReceiveServiceGlobal))]
    public interface IService
    {
        [OperationContract]
        void StartUser(int idcadcliente, int idcadusuario, string assinatura, string versao, bool registroGlobalRegedit);

        [OperationContract]
        void StartUserManager(int idcadcliente, int idcadusuario, string versao);

        [OperationContract]
        CadClienteContrato ValidaDadosCliente(string emailcliente, string senhacliente);

        [OperationContract]
        CadUsuarioManager ValidaLoginUserManager(string nome_usuario, string senha, string email_cliente, string senha_cliente);

        [OperationContract]
        CadUsuarioServer InsertUsuario(string email_cliente, string senha_cliente, string descricao_dispositivo, string nome_dispositivo);

        [OperationContract]
        List<int> UpdateCadUsuarioIdRestrito(int idcadcliente, string nomeUserManager, int idcadUserManager, List<CadUsuarioServer> listaCadUsuario);

        [OperationContract]
        void GetListDispositivosServer(int idcadcliente, int idcadusuarioManager);

        [OperationContract]
        void SendListaSessionActivas(int idcadcliente, int idcadUserOrigem, List<CadSessionActive> listaSessionActivas);

        [OperationContract]
        void InserUpdatetUsuarioManager(int idcadcliente, int idcadUserManager, CadUsuarioManager cadUsuarioManager);

        [OperationContract]
        void GetListaUsuarioManager(int idcadcliente, int idcadusuarioManager);

        [OperationContract]
        void SendPulso(int idcadcliente, int idcadusuario, string MiroNiaUpdateVersion);

        [OperationContract]
        void SendComandoGlobal(int idcadcliente, string nomeUserManager, int idcadUserManager, int idcadUserDestino, string comando, string valueStr, string valueStrAux, int value2, int value3);

        [OperationContract]
        void CheckUpdateSistema(int idcadcliente, int idcadusuario, string versao);

        [OperationContract]
        void CheckVersao(int idcadcliente, int id_cadusuario, string versaoatual);
    }
}
