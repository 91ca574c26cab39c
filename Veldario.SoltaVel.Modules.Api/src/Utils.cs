/*
 * Static helpers. AdminUtil runs the admin utility from the install folder, passing a temporary
 * output path ahead of the caller's arguments, and waits for the process to exit. It then logs the
 * output file's text at Debug on exit code 0 or at Error otherwise, and deletes the file. The two
 * MD5 overloads return SHA-1 digests.
 */
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;

using NLog;

namespace Veldario.SoltaVel.Modules.Api
{
    public class Utils
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public static void AdminUtil(IApplicationRuntimeConfig runtime, string args)
        {
            // GetTempFileName creates an empty file, so Exists below is true unless the utility
            // removed it.
            string outputFilePath = Path.GetTempFileName();

            string exePath = Path.Combine(runtime.ApplicationInstallPath, @"Veldario.SoltaVel.AdminUtils.exe");

            using Process proc = Process.Start(exePath, "--output \"" + outputFilePath + "\" " + args);

            proc.WaitForExit();

            if (File.Exists(outputFilePath))
            {
                string result = File.ReadAllText(outputFilePath);
                if (proc.ExitCode == 0)
                {
                    logger.Debug(result);
                }
                else
                {
                    logger.Error(result);
                }
                File.Delete(outputFilePath);
            }
        }

        /// <summary>
        /// Returns a 20-byte SHA-1 digest of the stream, read from its current position to the end.
        /// </summary>
        public static byte[] MD5(Stream stream)
        {
            using (var sha1 = new SHA1Managed())
            {
                return sha1.ComputeHash(stream);
            }
        }

        public static byte[] MD5(byte[] bytes)
        {
            using (var sha1 = new SHA1Managed())
            {
                return sha1.ComputeHash(bytes);
            }
        }
    }

}
