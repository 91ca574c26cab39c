/*
 * Uses the container's module services one after another: a gzip round trip through a
 * MemoryStream, a serializer round trip of a File, a hash of "abc" printed as hex, and a web
 * client with a 1000 ms timeout against a fast and a slow local page server. It then sends the
 * Utils logger to an NLog memory target and runs the admin utility with a known command and an
 * unknown one.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Autofac;
using NLog;
using NLog.Config;
using NLog.Targets;
using Veldario.Example.Host;
using Veldario.SoltaVel.Modules.Api;
using File = Veldario.SoltaVel.Modules.Api.Entities.File;

namespace Veldario.Example
{
    /// <summary>004 services for modules: gzip, the data serializer, web client with timeout, SHA-1, the admin utility from the install folder.</summary>
    public static class ModulesApiServicesScenario
    {
        public static void Run()
        {
            using (var container = Client.BuildContainer(HostUsers.Anna()))
            {
                var gzip = container.Resolve<IGzipCompression>();
                var text = string.Concat(Enumerable.Repeat("case file 17; ", 50));
                var packed = new MemoryStream();
                // Disposing the writer closes the compressing stream it wraps, so the compressed
                // data is complete before packed is read; ToArray still works on a closed
                // MemoryStream.
                using (var output = new StreamWriter(gzip.OpenOutput(packed)))
                    output.Write(text);
                // Decompression reads a new stream over a copy of the packed bytes, and the text
                // read back is compared with the original.
                using (var input = new StreamReader(gzip.OpenInpuit(new MemoryStream(packed.ToArray()))))
                    Console.WriteLine("004 gzip: {0} chars -> {1} bytes -> back equal: {2}", text.Length, packed.ToArray().Length, input.ReadToEnd() == text);

                var serializer = container.Resolve<IDataSerializer>();
                var file = container.Resolve<File>();
                file.CommonInfo.Title = "Заявка 17";
                // The File goes out as bytes and is read back as a new instance whose title and
                // log count are printed.
                var bytes = serializer.SerializeObject(file, typeof(File));
                var back = (File)serializer.DeserializeObject(bytes, typeof(File));
                Console.WriteLine("004 data serializer: File as {0} bytes of encrypted JSON, read back: \"{1}\", {2} log record(s)", bytes.Length, back.CommonInfo.Title, back.GetLogs().Count());

                // The hash bytes are printed as lowercase hex with no dashes.
                Console.WriteLine("004 SHA-1 of \"abc\": " + BitConverter.ToString(Utils.MD5(Encoding.ASCII.GetBytes("abc"))).Replace("-", "").ToLowerInvariant());

                // The second server is set to answer in 3000 ms, longer than the client's 1000 ms
                // timeout, so its download ends in a WebException whose Status is printed.
                using (var fast = new LocalPageServer("<p>page</p>"))
                using (var slow = new LocalPageServer("<p>late</p>", 3000))
                using (var client = new CustomWebClient(1000))
                {
                    Console.WriteLine("004 web client fetched: " + client.DownloadString(fast.Url));
                    try { client.DownloadString(slow.Url); }
                    catch (System.Net.WebException e) { Console.WriteLine("004 web client, server slower than 1 s: " + e.Status); }
                }

                var log = new MemoryTarget { Layout = "${level}: ${message}" };
                // Any existing NLog configuration is extended rather than replaced, and the new
                // rule sends only the Utils logger at Debug to Fatal into the memory target.
                var nlog = LogManager.Configuration ?? new LoggingConfiguration();
                nlog.AddRule(LogLevel.Debug, LogLevel.Fatal, log, typeof(Utils).FullName);
                LogManager.Configuration = nlog;
                var runtime = container.Resolve<IApplicationRuntimeConfig>();
                // The admin utility runs echo successfully and writes back its arguments;
                // frobnicate is an unknown command, which it reports with exit code 1, so both
                // outcomes reach the log.
                Utils.AdminUtil(runtime, "echo reindex done");
                Utils.AdminUtil(runtime, "frobnicate");
                Console.WriteLine("004 admin utility logged: " + string.Join(" | ", log.Logs));
            }
        }
    }
}
