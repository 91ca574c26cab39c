// Stand-in for the product's admin utility (a separate program, not part of this code), which Utils.AdminUtil
// starts from the install path as "Veldario.SoltaVel.AdminUtils.exe --output <file> <command> [args]".
// It knows one command, echo: writes its arguments into the --output file and exits 0. Any other command is
// written there as unknown and the exit code is 1.
using System;
using System.IO;
using System.Linq;

namespace Veldario.SoltaVel.AdminUtils
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var outputAt = Array.IndexOf(args, "--output");
            if (outputAt < 0 || outputAt + 1 >= args.Length)
            {
                Console.Error.WriteLine("usage: --output <file> <command> [args]");
                return 2;
            }
            var output = args[outputAt + 1];
            var request = args.Where((a, i) => i != outputAt && i != outputAt + 1).ToArray();
            if (request.Length > 0 && request[0] == "echo")
            {
                File.WriteAllText(output, string.Join(" ", request.Skip(1)));
                return 0;
            }
            File.WriteAllText(output, "unknown command: " + string.Join(" ", request));
            return 1;
        }
    }
}
