/*
 * Starts the main form only when no other process holds the named mutex, and shows a warning
 * otherwise. The mutex stays owned for the whole run and is released only after the form closes.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace MiroNiaManager
{
    static class Program
    {
        static Mutex mutex;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            if (IsSingleInstance())
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new FrmPrincipal());
                mutex.ReleaseMutex();
                mutex.Close();
            }
            else
                MessageBox.Show("Já existe uma instância deste programa em execução.", "MiroNiaManager Erro", MessageBoxButtons.OK, MessageBoxIcon.Warning);

        }

        static Boolean IsSingleInstance()
        {
            string mutID = @"{3AE5F5F8-C32E-4E85-86DE-1B5B3C50DEB9}";
            Boolean result;
            // Requests initial ownership; result is true only when this call created the mutex, so
            // a second instance gets false.
            mutex = new Mutex(true, mutID, out result);
            return result;
        }
    }
}
