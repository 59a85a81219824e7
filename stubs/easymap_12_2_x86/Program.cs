// Stand-in for the EasyMap 12.2 (x86) installer, another vendor's product that can't be had here.
// It prints each argument it received, its working directory and the files beside it,
// and exits with the number of arguments it received.
using System;
using System.IO;

namespace EasyMapStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            foreach (var argument in args)
            {
                Console.WriteLine(argument);
            }

            Console.WriteLine(Environment.CurrentDirectory);

            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
            {
                Console.WriteLine(Path.GetFileName(file));
            }

            return args.Length;
        }
    }
}
