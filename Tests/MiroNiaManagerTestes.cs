using System;
using System.Drawing;
using Microsoft.Win32;
using MiroNiaManager;
using MiroNiaManager.Class;
using Xunit;

namespace Back.Tests
{
    /// <summary>
    /// Through Mono's registry of the user who runs the tests; stubs/chaves-run.sh must have made
    /// the Run keys.
    /// </summary>
    public class MiroNiaManagerTestes
    {
        private const string chave = @"SOFTWARE\MiviTro Tecnology\MiroNiaManager";

        public MiroNiaManagerTestes()
        {
            Registry.CurrentUser.DeleteSubKeyTree(chave, false);
        }

        [Fact]
        public void O_primeiro_registro_grava_os_padroes_e_o_programa_na_chave_Run()
        {
            RegistryMiroNiaManager.registrarManagerRegedit();
            RegistryMiroNiaManager.DadosManager dados = RegistryMiroNiaManager.GetDadosManagerRegister(false);
            Assert.Equal(new[] { 375, 700, 100, 100, 1 }, new[] { dados.whidth, dados.height, dados.locationX, dados.locationY, dados.classificargrid });
            Assert.Equal("false", dados.versao);
            Assert.Equal("", dados.cliente_senha);
            // The path as registrarManagerRegedit names it; xunit's base directory has no separator at its end.
            string programa = AppDomain.CurrentDomain.BaseDirectory + "MiroNiaManager.exe";
            Assert.Equal(programa, Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run").GetValue("MiroNiaManager"));
        }

        [Fact]
        public void As_senhas_ficam_cifradas_voltam_claras_e_clearCredenciais_as_apaga()
        {
            RegistryMiroNiaManager.registrarManagerRegedit();
            RegistryMiroNiaManager.SetDadosManagerRegister(new RegistryMiroNiaManager.DadosManager
            {
                cliente_assinatura = "cliente@teste", cliente_senha = "senhaCliente", cliente_id = 1,
                usuario_nome = "gerente", usurario_senha = "senhaGerente", versao = "false"
            }, false, true);
            Assert.NotEqual("senhaCliente", Registry.CurrentUser.OpenSubKey(chave + @"\Account").GetValue("cliente_senha"));

            RegistryMiroNiaManager.DadosManager lido = RegistryMiroNiaManager.GetDadosManagerRegister(false);
            Assert.Equal(new object[] { "cliente@teste", "senhaCliente", 1, "gerente", "senhaGerente" },
                new object[] { lido.cliente_assinatura, lido.cliente_senha, lido.cliente_id, lido.usuario_nome, lido.usurario_senha });

            RegistryMiroNiaManager.SetDadosManagerRegister(lido, true, false);
            RegistryMiroNiaManager.DadosManager limpo = RegistryMiroNiaManager.GetDadosManagerRegister(false);
            Assert.Equal(new object[] { "", "", 0, "", "" },
                new object[] { limpo.cliente_assinatura, limpo.cliente_senha, limpo.cliente_id, limpo.usuario_nome, limpo.usurario_senha });
        }

        [Fact]
        public void O_computador_guardado_volta_e_um_incompleto_e_recusado()
        {
            RegistryMiroNiaManager.DadosManagerComputador computador = new RegistryMiroNiaManager.DadosManagerComputador { id = 7, assinatura = "cliente@teste", descricao = "Caixa 7", senha = "s7" };
            Assert.True(RegistryMiroNiaManager.SetDadosManagerRegisterCliente(computador, false, true));
            RegistryMiroNiaManager.DadosManagerComputador lido = RegistryMiroNiaManager.GetDadosManagerRegisterClient(7, "cliente@teste");
            Assert.Equal(new object[] { 7, "cliente@teste", "Caixa 7", "s7" }, new object[] { lido.id, lido.assinatura, lido.descricao, lido.senha });

            computador = new RegistryMiroNiaManager.DadosManagerComputador { id = 8, assinatura = "cliente@teste", descricao = "", senha = "s8" };
            Assert.False(RegistryMiroNiaManager.SetDadosManagerRegisterCliente(computador, false, true));
        }

        [Fact]
        public void A_janela_abre_com_os_padroes_e_depois_onde_e_como_foi_fechada()
        {
            using (FrmPrincipal janela = new FrmPrincipal())
            {
                janela.Show();
                Assert.Equal(new Rectangle(100, 100, 375, 700), janela.Bounds);
                janela.SetBounds(150, 120, 400, 650);
                janela.Close();
            }
            using (FrmPrincipal janela = new FrmPrincipal())
            {
                janela.Show();
                Assert.Equal(new Rectangle(150, 120, 400, 650), janela.Bounds);
                janela.Close();
            }
        }

        [Fact]
        public void ImageInfo_lista_numero_nome_e_data()
        {
            DateTime data = new DateTime(2026, 3, 4, 5, 6, 7);
            Assert.Equal("7 - Fachada - " + data, new ImageInfo(7, "Fachada", data, null).ToString());
        }
    }
}
