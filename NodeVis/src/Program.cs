/*
 * Enables visual styles, then runs the message loop on a new MainWindow until that window closes.
 */
using System;
using System.Windows.Forms;

namespace NodeVis
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainWindow());
        }
    }
}
