using System;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;

namespace SeeUpUpdate
{
    static class Program
    {
        /// <summary>
        ///  Punto de entrada principal de la aplicación.
        /// </summary>
        [STAThread]
        static void Main(string[] parametros)
        {
            
            try
            {

                // A null array, an empty array or a null or empty first argument all end the
                // program before any window opens.
                if (string.IsNullOrEmpty((parametros != null && parametros.Count() > 0) ? parametros[0] : null) || string.IsNullOrEmpty(parametros?.FirstOrDefault()))
                {
                    Application.Exit();
                    return;
                }


                // The list includes this process, so more than one means another copy with the
                // same name is running.
                string processName = Process.GetCurrentProcess().ProcessName;

                // Retrieve all the processes with the required name
                Process[] processes = Process.GetProcessesByName(processName);

                // If there is more than ONE instance
                if (processes.Length > 1)
                    Application.Exit();
                else
                {
                    // Otherwise, start the application as usual
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new FrmSeeUpUpdate());
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("OneVieUpdate Main error: " + ex.StackTrace);
                Application.Exit();
            }
        }
    }
}
