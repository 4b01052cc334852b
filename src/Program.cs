using System;
using System.Windows.Forms;

namespace DorsaZa
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new ValroTroLoginForm());
        }
    }
}
