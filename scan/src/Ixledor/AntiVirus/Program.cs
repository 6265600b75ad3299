/*
 * Command-line entry point that scans one file and maps the outcome to an exit code. It returns -1
 * for a wrong argument count, 0 when the check passes, 1 when a virus is reported and 2 for any
 * other failure.
 */
using System;
using System.IO;

using ZalveLix.Framework.Windows;

namespace Ixledor.AntiVirus
{
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("usage: scan.exe [FileName]");
                return -1;
            }
            try
            {
                // VirusUtils.Check rejects relative paths, so the argument is made absolute first.
                string fname = Path.GetFullPath(args[0]);
                Console.WriteLine("scanning " + fname);
                VirusUtils.Check(fname);
                return 0;
            }
            catch (VirusFoundException vf)
            {
                Console.WriteLine("VIRUS!!!!");
                Console.WriteLine(vf.Message);
                return 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return 2;
            }
        }
    }
}
