/*
 * Entry point: enables visual styles and GDI text rendering, then runs the message loop with an
 * MDIParent window as the main form.
 */
using System;
using System.Windows.Forms;

namespace RalneLio
{
    static class Program
    {
        /// <summary>
        /// Punkt wejścia głównego dla aplikacji.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MDIParent());
        }
    }
}
