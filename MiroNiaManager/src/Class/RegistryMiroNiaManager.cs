using System;
using System.Windows.Forms;
using Microsoft.Win32;
namespace MiroNiaManager.Class
{
    public class RegistryMiroNiaManager
    {
        public static void registrarManagerRegedit()
        {
            var name = "MiroNiaManager";
            var path = AppDomain.CurrentDomain.BaseDirectory + "MiroNiaManager.exe";
            try
            {
                using (RegistryKey rkManager = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\MiviTro Tecnology\MiroNiaManager", writable: true))
                {
                    if (rkManager == null)
                    {
                        Registry.CurrentUser.CreateSubKey(@"SOFTWARE\MiviTro Tecnology\MiroNiaManager");
                    }
                }
                using (RegistryKey rkManagerAccount = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\MiviTro Tecnology\MiroNiaManager\Account"))
                {
                    if (rkManagerAccount != null)
                    {
                        object cliente_assinatura = rkManagerAccount.GetValue("cliente_assinatura");
                        if (cliente_assinatura == null)
                            rkManagerAccount.SetValue("cliente_assinatura", "", RegistryValueKind.String);

                        object cliente_senha = rkManagerAccount.GetValue("cliente_senha");
                        if (cliente_senha == null)
                            rkManagerAccount.SetValue("cliente_senha", "", RegistryValueKind.String);

                        object cliente_id = rkManagerAccount.GetValue("cliente_id");
                        if (cliente_id == null)
                            rkManagerAccount.SetValue("cliente_id", "", RegistryValueKind.String);
                        
                        object usuario_nome = rkManagerAccount.GetValue("usuario_nome");
                        if (usuario_nome == null)
                            rkManagerAccount.SetValue("usuario_nome", "", RegistryValueKind.String);
                        
                        object usurario_senha = rkManagerAccount.GetValue("usurario_senha");
                        if (usurario_senha == null)
                            rkManagerAccount.SetValue("usurario_senha", "", RegistryValueKind.String);

                        rkManagerAccount.Close();
                    }
                }
                using (RegistryKey rkManagerConfigura = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\MiviTro Tecnology\MiroNiaManager\Configura"))
                {
                    if (rkManagerConfigura != null)
                    {
                        object whidth = rkManagerConfigura.GetValue("whidth");
                        if (whidth == null)
                            rkManagerConfigura.SetValue("whidth", "375", RegistryValueKind.String);
                        
                        object height = rkManagerConfigura.GetValue("height");
                        if (height == null)
                            rkManagerConfigura.SetValue("height", "700", RegistryValueKind.String);
                        
                        object locationX = rkManagerConfigura.GetValue("locationX");
                        if (locationX == null)
                            rkManagerConfigura.SetValue("locationX", "100", RegistryValueKind.String);
                        
                        object locationY = rkManagerConfigura.GetValue("locationY");
                        if (locationY == null)
                            rkManagerConfigura.SetValue("locationY", "100", RegistryValueKind.String);

                        object classificargrid = rkManagerConfigura.GetValue("classificargrid");
                        if (classificargrid == null)
                            rkManagerConfigura.SetValue("classificargrid", "1", RegistryValueKind.String);

                        object versao = rkManagerConfigura.GetValue("versao");
                        if (versao == null)
                            rkManagerConfigura.SetValue("versao", "false", RegistryValueKind.String);

                        object disco = rkManagerConfigura.GetValue("disco");
                        if (disco == null)
                            rkManagerConfigura.SetValue("disco", "false", RegistryValueKind.String);
                        
                        object ti = rkManagerConfigura.GetValue("ti");
                        if (ti == null)
                            rkManagerConfigura.SetValue("ti", "false", RegistryValueKind.String);


                        rkManagerConfigura.Close();
                    }
                }
                registrarRegedit(name, path);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("MiroNiaManager RegistryMiroNiaManager registrarManagerRegedit Erro - " + ex.StackTrace);
            }
        }
        public class DadosManager
        {
            //Account
            public string cliente_assinatura { get; set; }
            public string cliente_senha { get; set; }
            public int cliente_id { get; set; }
            public string usuario_nome { get; set; }
            public string usurario_senha { get; set; }
            //configura
            public int whidth { get; set; }
            public int height { get; set; }
            public int locationX { get; set; }
            public int locationY { get; set; }
            public int classificargrid { get; set; }
            public int classificargrupo { get; set; }
            public string versao { get; set; }
        }
        public class DadosManagerComputador
        {
            //Account
            public int id { get; set; }
            public string assinatura { get; set; }
            public string descricao { get; set; }
            public string senha { get; set; }
        }
        public static DadosManager GetDadosManagerRegister(bool somenteConfigura)
        {
            DadosManager dadosManager = new DadosManager();
            try
            {
                if (!somenteConfigura)
                {
                    using (RegistryKey rkManagerAccount = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\MiviTro Tecnology\MiroNiaManager\Account", writable: false))
                    {
                        if (rkManagerAccount != null)
                        {
                            object cliente_assinatura = rkManagerAccount.GetValue("cliente_assinatura");
                            if (cliente_assinatura != null)
                                dadosManager.cliente_assinatura = cliente_assinatura.ToString();

                            object cliente_senha = rkManagerAccount.GetValue("cliente_senha");
                            if (cliente_senha != null)
                            {
                                dadosManager.cliente_senha = SolreVo.UtilDiversos.DecryptOne(cliente_senha.ToString());
                            }

                            object cliente_id = rkManagerAccount.GetValue("cliente_id");
                            if (cliente_id != null)
                            {
                                if (!String.IsNullOrEmpty(cliente_id.ToString()))
                                {
                                    dadosManager.cliente_id = Convert.ToInt32(rkManagerAccount.GetValue("cliente_id"));
                                }
                            }

                            object usuario_nome = rkManagerAccount.GetValue("usuario_nome");
                            if (usuario_nome != null)
                                dadosManager.usuario_nome = usuario_nome.ToString();

                            object usurario_senha = rkManagerAccount.GetValue("usurario_senha");
                            if (usurario_senha != null)
                            {
                                dadosManager.usurario_senha = SolreVo.UtilDiversos.DecryptOne(usurario_senha.ToString());
                            }
                            rkManagerAccount.Close();
                        }
                    }
                }
                
                using (RegistryKey rkManagerConfigura = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\MiviTro Tecnology\MiroNiaManager\Configura"))
                {
                    if (rkManagerConfigura != null)
                    {
                        object whidth = rkManagerConfigura.GetValue("whidth");
                        if (whidth != null)
                        {
                            if (!String.IsNullOrEmpty(whidth.ToString()))
                            {
                                dadosManager.whidth = Convert.ToInt32(rkManagerConfigura.GetValue("whidth"));
                            }
                        }
                        
                        object height = rkManagerConfigura.GetValue("height");
                        if (height != null)
                        {
                            if (!String.IsNullOrEmpty(height.ToString()))
                            {
                                dadosManager.height = Convert.ToInt32(rkManagerConfigura.GetValue("height"));
                            }
                        }

                        object locationX = rkManagerConfigura.GetValue("locationX");
                        if (locationX != null)
                        {
                            if (!String.IsNullOrEmpty(locationX.ToString()))
                            {
                                int valorout;
                                if (int.TryParse(locationX.ToString(), out valorout))
                                {
                                    dadosManager.locationX = valorout;
                                }
                                else
                                {
                                    dadosManager.locationX = 10;
                                }
                            }
                        }
                        
                        object locationY = rkManagerConfigura.GetValue("locationY");
                        if (locationY != null)
                        {
                            if (!String.IsNullOrEmpty(locationY.ToString()))
                            {
                                int valorout;
                                if (int.TryParse(locationY.ToString(), out valorout))
                                {
                                    dadosManager.locationY = valorout;
                                }
                                else
                                {
                                    dadosManager.locationY = 10;
                                }
                            }
                        }

                        object classificargrid = rkManagerConfigura.GetValue("classificargrid");
                        if (classificargrid != null)
                        {
                            if (!String.IsNullOrEmpty(classificargrid.ToString()))
                            {
                                dadosManager.classificargrid = Convert.ToInt32(rkManagerConfigura.GetValue("classificargrid"));
                            }
                        }

                        object classificargrupo = rkManagerConfigura.GetValue("classificargrupo");
                        if (classificargrupo != null)
                        {
                            if (!String.IsNullOrEmpty(classificargrupo.ToString()))
                            {
                                dadosManager.classificargrupo = Convert.ToInt32(rkManagerConfigura.GetValue("classificargrupo"));
                            }
                        }

                        object versao = rkManagerConfigura.GetValue("versao");
                        if (versao != null)
                            dadosManager.versao = versao.ToString();

                        rkManagerConfigura.Close();
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("MiroNiaManager RegistryMiroNiaManager GetDadosManagerRegister Erro - " + ex.StackTrace);
            }
            return dadosManager;
        }
        public static void SetDadosManagerRegister(DadosManager dadosManager, bool clearCredenciais, bool crypSenha)
        {
            try
            {
                if (dadosManager != null)
                {
                    //Account
                    using (RegistryKey rkManagerAccount = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\MiviTro Tecnology\MiroNiaManager\Account", writable: true))
                    {
                        if (rkManagerAccount == null)
                        {
                            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\MiviTro Tecnology\MiroNiaManager\Account");
                        }

                        if (rkManagerAccount != null)
                        {
                            if(clearCredenciais)
                            {
                                rkManagerAccount.SetValue("cliente_assinatura", "", RegistryValueKind.String);
                                rkManagerAccount.SetValue("cliente_senha", "", RegistryValueKind.String);
                                rkManagerAccount.SetValue("cliente_id", "", RegistryValueKind.String);
                                rkManagerAccount.SetValue("usuario_nome", "", RegistryValueKind.String);
                                rkManagerAccount.SetValue("usurario_senha", "", RegistryValueKind.String);
                                rkManagerAccount.Close();
                            }
                            else
                            {
                                if(crypSenha)
                                {
                                    if (!String.IsNullOrEmpty(dadosManager.cliente_senha))
                                    {
                                        dadosManager.cliente_senha = SolreVo.UtilDiversos.CryptOne(dadosManager.cliente_senha);
                                    }
                                    if (!String.IsNullOrEmpty(dadosManager.usurario_senha))
                                    {
                                        dadosManager.usurario_senha = SolreVo.UtilDiversos.CryptOne(dadosManager.usurario_senha);
                                    }
                                }

                                if (!String.IsNullOrEmpty(dadosManager.cliente_assinatura))
                                    rkManagerAccount.SetValue("cliente_assinatura", dadosManager.cliente_assinatura, RegistryValueKind.String);
                                if (!String.IsNullOrEmpty(dadosManager.cliente_senha))
                                    rkManagerAccount.SetValue("cliente_senha", dadosManager.cliente_senha, RegistryValueKind.String);
                                if (dadosManager.cliente_id > 0)
                                    rkManagerAccount.SetValue("cliente_id", dadosManager.cliente_id.ToString(), RegistryValueKind.String);
                                if (!String.IsNullOrEmpty(dadosManager.usuario_nome))
                                    rkManagerAccount.SetValue("usuario_nome", dadosManager.usuario_nome, RegistryValueKind.String);
                                if (!String.IsNullOrEmpty(dadosManager.usurario_senha))
                                    rkManagerAccount.SetValue("usurario_senha", dadosManager.usurario_senha, RegistryValueKind.String);
                            }
                            rkManagerAccount.Close();
                        }
                    }

                    //configura
                    using (RegistryKey rkManagerConfigura = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\MiviTro Tecnology\MiroNiaManager\Configura", writable: true))
                    {
                        if (rkManagerConfigura == null)
                        {
                            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\MiviTro Tecnology\MiroNiaManager\Configura");
                        }

                        if (rkManagerConfigura != null)
                        {
                            //size
                            if (dadosManager.whidth > 0)
                                rkManagerConfigura.SetValue("whidth", dadosManager.whidth.ToString(), RegistryValueKind.String);
                            if (dadosManager.height > 0)
                                rkManagerConfigura.SetValue("height", dadosManager.height.ToString(), RegistryValueKind.String);
                            rkManagerConfigura.SetValue("locationX", dadosManager.locationX.ToString(), RegistryValueKind.String);
                            rkManagerConfigura.SetValue("locationY", dadosManager.locationY.ToString(), RegistryValueKind.String);
                            if (dadosManager.classificargrid >= 0)
                                rkManagerConfigura.SetValue("classificargrid", dadosManager.classificargrid.ToString(), RegistryValueKind.String);
                            if (dadosManager.classificargrupo >= 0)
                                rkManagerConfigura.SetValue("classificargrupo", dadosManager.classificargrupo.ToString(), RegistryValueKind.String);

                            rkManagerConfigura.SetValue("versao", dadosManager.versao, RegistryValueKind.String);
                     
                            rkManagerConfigura.Close();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("MiroNiaManager RegistryMiroNiaManager SetDadosManagerRegister Erro - " + ex.StackTrace);
            }
        }
        /// <summary>
        /// Configura o MiroNia
        /// </summary>
        public static bool SetDadosManagerRegisterCliente(DadosManagerComputador dadosManagerComputador, bool clearCredenciais, bool crypSenha)
        {
            bool sucesso = false;
            try
            {
                string senha = null;
                if (dadosManagerComputador != null && dadosManagerComputador.id > 0 && !String.IsNullOrEmpty(dadosManagerComputador.assinatura) && !String.IsNullOrEmpty(dadosManagerComputador.descricao) && !String.IsNullOrEmpty(dadosManagerComputador.senha))
                {
                    //Account
                    RegistryKey rkManagerAccount = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\MiviTro Tecnology\MiroNiaManager\Client\" + dadosManagerComputador.id, writable: true);
                    if (rkManagerAccount == null)
                    {
                        Registry.CurrentUser.CreateSubKey(@"SOFTWARE\MiviTro Tecnology\MiroNiaManager\Client\" + dadosManagerComputador.id);
                    }

                    rkManagerAccount = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\MiviTro Tecnology\MiroNiaManager\Client\" + dadosManagerComputador.id, writable: true);

                    if (rkManagerAccount != null)
                    {
                        if (clearCredenciais)
                        {
                            rkManagerAccount.SetValue("id", "", RegistryValueKind.String);
                            rkManagerAccount.SetValue("assinatura", "", RegistryValueKind.String);
                            rkManagerAccount.SetValue("descricao", "", RegistryValueKind.String);
                            rkManagerAccount.SetValue("senha", "", RegistryValueKind.String);
                            rkManagerAccount.Close();
                        }
                        else
                        {
                            if (crypSenha)
                            {
                                if (!String.IsNullOrEmpty(dadosManagerComputador.senha))
                                {
                                    senha = SolreVo.UtilDiversos.CryptOne(dadosManagerComputador.senha);
                                }
                            }

                            if (dadosManagerComputador.id > 0)
                                rkManagerAccount.SetValue("id", dadosManagerComputador.id.ToString(), RegistryValueKind.String);
                            if (!String.IsNullOrEmpty(dadosManagerComputador.assinatura))
                                rkManagerAccount.SetValue("assinatura", dadosManagerComputador.assinatura, RegistryValueKind.String);
                            if (!String.IsNullOrEmpty(dadosManagerComputador.descricao))
                                rkManagerAccount.SetValue("descricao", dadosManagerComputador.descricao, RegistryValueKind.String);
                            if (!String.IsNullOrEmpty(senha))
                                rkManagerAccount.SetValue("senha", senha, RegistryValueKind.String);
                            rkManagerAccount.Close();
                        }
                        sucesso = true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("MiroNiaManager SetDadosManagerRegisterCliente SetDadosManagerRegister Erro - " + ex.StackTrace);
            }
            return sucesso;
        }
        public static DadosManagerComputador GetDadosManagerRegisterClient(int id, string assinatura)
        {
            DadosManagerComputador dadosManagerComputador = new DadosManagerComputador();
            try
            {
                using (RegistryKey rkManagerAccount = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\MiviTro Tecnology\MiroNiaManager\Client\" + id, writable: false))
                {
                    if (rkManagerAccount != null)
                    {
                        object cliente_id = rkManagerAccount.GetValue("id");
                        if (cliente_id != null)
                        {
                            if (!String.IsNullOrEmpty(cliente_id.ToString()))
                            {
                                dadosManagerComputador.id = Convert.ToInt32(rkManagerAccount.GetValue("id"));
                            }
                        }

                        object cliente_assinatura = rkManagerAccount.GetValue("assinatura");
                        if (cliente_assinatura != null)
                            dadosManagerComputador.assinatura = cliente_assinatura.ToString();

                        object computador_descricao = rkManagerAccount.GetValue("descricao");
                        if (computador_descricao != null)
                            dadosManagerComputador.descricao = computador_descricao.ToString();

                        object senha = rkManagerAccount.GetValue("senha");
                        if (senha != null)
                        {
                            dadosManagerComputador.senha = SolreVo.UtilDiversos.DecryptOne(senha.ToString());
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("MiroNiaManager RegistryMiroNiaManager GetDadosManagerRegister Erro - " + ex.StackTrace);
            }
            return dadosManagerComputador;
        }

        public static void registrarRegedit(string name, string path)
        {

            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
            key.SetValue(name, path);
            key.Close();
            if (IsUserAdministrator())
            {
                RegistryKey key1 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                key1.SetValue(name, path);
                key1.Close();

                if (Environment.Is64BitOperatingSystem)
                {
                    RegistryKey rkkey64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                    try
                    {
                        rkkey64 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                        if (rkkey64 != null)
                        {
                            rkkey64.SetValue(name, path);
                            rkkey64.Close();
                        }
                    }
                    catch (System.Exception ex)
                    {
                        MessageBox.Show("Registry Key64 Erro - " + ex.Message);
                    }
                }
                else
                {
                    RegistryKey rkkey32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                    try
                    {
                        rkkey32 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                        if (rkkey32 != null)
                        {
                            rkkey32.SetValue(name, path);
                            rkkey32.Close();
                        }
                    }
                    catch (System.Exception ex)
                    {
                        MessageBox.Show("Registry Key32 Erro - " + ex.Message);
                    }
                }


            }

        }
        public static Boolean IsUserAdministrator()
        {
            bool isAdmin;

            try
            {
                System.Security.Principal.WindowsIdentity user = System.Security.Principal.WindowsIdentity.GetCurrent();
                System.Security.Principal.WindowsPrincipal principal = new System.Security.Principal.WindowsPrincipal(user);
                isAdmin = principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
            }

            catch (UnauthorizedAccessException)
            {
                isAdmin = false;
            }

            catch (Exception)
            {
                isAdmin = false;
            }
            return isAdmin;
        }
    }
}
