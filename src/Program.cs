/*
 * Runs the Windows Forms message loop on a new main form until it closes.
 */
using System;
using System.Windows.Forms;

namespace Caffe_Kasa
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new main());
        }
    }
}
