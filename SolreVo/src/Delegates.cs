using System;
using System.Collections.Generic;

namespace SolreVo
{
    /// <summary>
    /// Most handlers carry both the target user id and idcadUserManager so a reply can be routed
    /// back to the console that asked.
    /// </summary>
    public delegate void ReceivedEvento(int idcadusuario, int idcadUserManager, List<SolreVo.Class.CadEventoAssociado> listaEventoHorario);

    /// <summary>
    /// pictureBoxWidth and pictureBoxHeight pass the requesting view's size, so any image can be
    /// sized to that box.
    /// </summary>
    public delegate void ReceivedGetEventoHorario(int idcadcliente, int idcadusuario, int idcadUserManager, int idEventoMatriz, DateTime dataConsulta, int pictureBoxWidth, int pictureBoxHeight);

    public delegate void ReceivedGetEventoListaHorario(int idcadcliente, int idcadusuario, int idcadUserManager, DateTime dataConsulta, List<SolreVo.Class.CadEventoMatriz> listaEventoMatrizConsulta, bool controlPlay, int monitorNumeroConsulta, int pictureBoxWidth, int pictureBoxHeight);

    public delegate void ReceivedGetListEventoAssociadoDiaSemImg(int idcadusuario, int idcadUserManager, DateTime dataConsulta, int pictureBoxWidth, int pictureBoxHeight);

    public delegate void ReceivedGetListaEventoMatrizDia(int idcadusuario, int idcadUserManager, int monitorNumero, DateTime dataConsulta);

    public delegate void ReceivedListaDispositivosGlobal(List<CadUsuarioServer> listaCadDispositivos);

    public delegate void ReceivedListaEventoMatriz(int idcadusuario, int idcadUserManager, List<SolreVo.Class.CadEventoMatriz> listaEventoHorario);

    public delegate void ReceivedListaLog(int idcadusuario, int idcadUserManager, List<string> listaLogs);

    public delegate void ReceivedListaSesseionActivas(int idcadcliente, int idcadUserManager, int idcadUserOrigem, List<CadSessionActive> listaSessionActivas);

    public delegate void ReceivedMonitorHostInfo(int idcadusuario, List<Monitores> listaMonitores);

    /// <summary>
    /// novaImagem tells the handler whether to send a new capture; selectMonitorIndex chooses which
    /// monitor.
    /// </summary>
    public delegate void ReceivedPedidoRemotoAoVivo(int idcadcliente, int idcadUserDestino, int idcadUserManager, int widthImage, int heightImage, int selectMonitorIndex, bool novaImagem);

    public delegate void ReceivedPulso(int idcadusuario);

    public delegate void ReceivedScreenRemotoGlobal(ClassResolucao classResolucao, int idcadUserOrigem);

    public delegate void ReceivedScreenRemotoSync(ClassResolucao classResolucao, int idcadUserOrigem, int idcadUserManager);

    public delegate void ReceivedSendListaEventoAssociadoDia(int idcadusuario, int idcadUserManager, List<SolreVo.Class.CadEventoAssociado> listaEventoAssociado);

    /// <summary>
    /// A long, so disk sizes beyond the int range still fit.
    /// </summary>
    public delegate void ReceivedTamanhoDiscoPlayback(int idcadcliente, int idcadusuario, int idcadUserManager, long tamanhoDiscoPlayback);

    public delegate void ReceviePulsoGlobal(int idcadusuario);

    /// <summary>
    /// Global commands name the administrator by string only, while ReceviedComandoRemoto also
    /// passes idUserManager; the two must not be swapped.
    /// </summary>
    public delegate void ReceviedComandoGlobal(string nomeUserAdm, int idcadUserDestino, string comando, string valueStr, string valueStrAux, int value2, int value3);

    public delegate void ReceviedComandoRemoto(int idUserManager, string nomeUserManager, int idcadUserDestino, string comando, string valueStr, string valueStrAux, int value2, int value3);

    public delegate void ReceviedInsertUpdateUserManagerReturn(CadUsuarioManager cadUsuarioManager);

    public delegate void ReceviedListaClientesAssinaturaGlobal(List<CadUsuarioServer> lista);

    public delegate void ReceviedListaUserManagersReturn(List<CadUsuarioManager> listaUsuarioManager);

    public delegate void ReceviedLoginGlobal(int idcadusuario, int idCadCliente);

    public delegate void ReceviedStartValidaUserAdmReturn(CadUsuarioManager cadUsuarioLocal);

    /// <summary>
    /// ListFileCount and lastFileList let a receiver handle files one by one and know when the set
    /// is complete.
    /// </summary>
    public delegate void ReceviedUpdateManager(CadFileUpdate cadFileUpdate, int ListFileCount, bool lastFileList);

    public delegate void ReceviedValidaDadosCadCliente(CadClienteContrato cadCliente);
}
