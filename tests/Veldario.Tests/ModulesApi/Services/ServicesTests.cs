/*
 * Checks the services that modules resolve from the container or call statically. The data
 * serializer round-trips a file through the container's cryptography, and the gzip streams shrink
 * and restore text. The hash helper gives one digest for bytes and for streams, the web client
 * downloads from a local page server or times out, and the admin utility's output is logged at a
 * level chosen by its exit code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Autofac;
using NLog;
using NLog.Config;
using NLog.Targets;
using Veldario.Example;
using Veldario.Example.Host;
using Veldario.SoltaVel.Modules.Api;
using File = Veldario.SoltaVel.Modules.Api.Entities.File;
using Xunit;

namespace Veldario.Tests.ModulesApi.Services
{
    /// <summary>Job 17: gzip, the data serializer, the web client, SHA-1 and the admin utility as modules get them.</summary>
    public class ServicesTests
    {
        [Fact]
        public void ServicesCompressSerializeHashAndFetch()
        {
            using (var container = Client.BuildContainer(HostUsers.Anna()))
            {
                var file = container.Resolve<File>();
                file.CommonInfo.Title = "Заявка 17";
                var serializer = container.Resolve<IDataSerializer>();
                var back = (File)serializer.DeserializeObject(serializer.SerializeObject(file, typeof(File)), typeof(File));
                Assert.Equal("Заявка 17", back.CommonInfo.Title);
                // The new file already has exactly one log entry, and that entry's id survives the
                // round trip.
                Assert.Equal(file.GetLogs().Single().RecId, back.GetLogs().Single().RecId);

                var gzip = container.Resolve<IGzipCompression>();
                // Forty repeats of an eleven-character phrase make 440 characters, so the packed
                // data must stay under 110 bytes.
                var text = string.Concat(Enumerable.Repeat("case file; ", 40));
                var packed = new MemoryStream();
                // The writer is disposed before the buffer is read so that the compressed stream
                // is complete; ToArray still works on a closed MemoryStream.
                using (var output = new StreamWriter(gzip.OpenOutput(packed)))
                    output.Write(text);
                Assert.True(packed.ToArray().Length < text.Length / 4);
                using (var input = new StreamReader(gzip.OpenInpuit(new MemoryStream(packed.ToArray()))))
                    Assert.Equal(text, input.ReadToEnd());
            }

            // The digest of a byte array and the digest of a stream over the same bytes must both
            // equal the same expected hex string.
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", Hex(Utils.MD5(Encoding.ASCII.GetBytes("abc"))));
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", Hex(Utils.MD5(new MemoryStream(Encoding.ASCII.GetBytes("abc")))));

            using (var server = new LocalPageServer("<p>page</p>"))
            using (var client = new CustomWebClient())
                Assert.Equal("<p>page</p>", client.DownloadString(server.Url));
        }

        [Fact]
        public void DataSerializerUsesTheCallersCryptographyAndBuildsTypesWithoutAFactory()
        {
            using (var container = Client.BuildContainer(HostUsers.Anna()))
            {
                var cryptography = container.Resolve<ICryptography>();
                var serializer = container.Resolve<IDataSerializer>();
                var bytes = serializer.SerializeObject(new List<int> { 1, 7 }, typeof(List<int>));
                // The serialized bytes are encrypted with the cryptography the container hands out
                // and decrypt to JSON; whitespace is stripped because the formatting may vary.
                Assert.Equal("[1,7]", Regex.Replace(Encoding.UTF8.GetString(cryptography.Decrypt(bytes)), @"\s", ""));
                // List<int> is rebuilt directly from its type, with no factory registered for it.
                Assert.Equal(new[] { 1, 7 }, (List<int>)serializer.DeserializeObject(bytes, typeof(List<int>)));
            }
        }

        [Fact]
        public void WebClientGivesUpOnAServerSlowerThanItsTimeout()
        {
            // The server waits longer before answering than the client's timeout allows.
            using (var server = new LocalPageServer("late", 3000))
            using (var client = new CustomWebClient(500))
                Assert.Equal(WebExceptionStatus.Timeout, Assert.Throws<WebException>(() => client.DownloadString(server.Url)).Status);
        }

        [Theory]
        [InlineData("echo index rebuilt", "Debug: index rebuilt")]
        [InlineData("frobnicate now", "Error: unknown command: frobnicate now")]
        public void AdminUtilLogsTheUtilitysOutputByExitCode(string args, string expected)
        {
            var log = new MemoryTarget { Layout = "${level}: ${message}" };
            var nlog = LogManager.Configuration ?? new LoggingConfiguration();
            // The rule catches only the logger named after Utils, from Debug upward; assigning the
            // configuration back makes NLog apply the new rule.
            nlog.AddRule(LogLevel.Debug, LogLevel.Fatal, log, typeof(Utils).FullName);
            LogManager.Configuration = nlog;

            // The utility's stand-in sits beside the tests, as beside the client in its install folder; the test host
            // is no entry assembly, so the install path is set here.
            var runtime = new ApplicationRuntimeConfig();
            typeof(ApplicationRuntimeConfig).GetProperty("ApplicationInstallPath").SetValue(runtime, Path.GetDirectoryName(typeof(ServicesTests).Assembly.Location));
            Utils.AdminUtil(runtime, args);

            // The echo command succeeds and its output is logged at Debug; an unknown command
            // fails and its output is logged at Error.
            Assert.Contains(expected, log.Logs);
        }

        /// <summary>
        /// Lowercase hex with no separators, the form in which the expected digests are written.
        /// </summary>
        private static string Hex(byte[] bytes) => BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
    }
}
