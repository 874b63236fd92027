using System;
using System.Drawing;
using System.Windows.Forms;
using MiroNiaManager.Class;

namespace MiroNiaManager
{
    public partial class FrmPrincipal : Form
    {
        private RegistryMiroNiaManager.DadosManager dadosManager;

        public FrmPrincipal()
        {
            InitializeComponent();
        }

        private void FrmPrincipal_Load(object sender, EventArgs e)
        {
            RegistryMiroNiaManager.registrarManagerRegedit();
            dadosManager = RegistryMiroNiaManager.GetDadosManagerRegister(true);
            this.Size = new Size(dadosManager.whidth, dadosManager.height);
            this.Location = new Point(dadosManager.locationX, dadosManager.locationY);
        }

        private void FrmPrincipal_FormClosing(object sender, FormClosingEventArgs e)
        {
            dadosManager.whidth = this.Width;
            dadosManager.height = this.Height;
            dadosManager.locationX = this.Location.X;
            dadosManager.locationY = this.Location.Y;
            RegistryMiroNiaManager.SetDadosManagerRegister(dadosManager, false, false);
        }
    }
}
