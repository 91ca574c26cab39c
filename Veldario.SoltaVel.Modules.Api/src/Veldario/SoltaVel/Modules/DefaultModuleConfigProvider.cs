/*
 * Keeps one module configuration of type T in memory and in a JSON file named after the type, in
 * the config folder under the home folder; the file is encrypted when a cryptography service is
 * given. Config loads the file on first read. Load fills a factory-made instance from the file or
 * falls back to defaults, Populate overlays the file onto an instance the caller supplies, and
 * Save, Update and Dispose write back. File reads and writes hold iogate.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Veldario.SoltaVel.Modules.Api;

namespace Veldario.SoltaVel.Modules
{
    public class DefaultModuleConfigProvider<T> : IModuleConfigProvider<T>, IDisposable
        where T : class
    {
        private readonly object iogate = new object();

        private string configFile;
        private string configFolder = "config";

        private T config;
        /// <summary>
        /// Set when the existing file could not be read (for example, another program holds it), so
        /// the defaults given instead are not written over it until settings are saved on purpose.
        /// </summary>
        private bool loadFailed;
        private ICryptography cryptography;
        private Func<T> factory;
        private IHomeFolderProvider homeFolder;

        public DefaultModuleConfigProvider(IHomeFolderProvider homeFolder,
            ICryptography cryptography,
            Func<T> factory = null)
        {
            this.homeFolder = homeFolder;
            this.cryptography = cryptography;
            this.factory = factory ?? Activator.CreateInstance<T>;

            InitPath();
        }

        private void InitPath()
        {
            configFolder = Path.Combine(homeFolder.HomeFolder, "config");
            // For a type named MailSettings, this gives <home>/config/MailSettings.json.
            configFile = Path.Combine(configFolder, typeof (T).Name) + ".json";
        }

        public T Config
        {
            // A null Config triggers Load on first read; assigning null makes the next read load
            // again.
            get { return config ?? (config = Load()); }
            set { config = value; }
        }

        public void Dispose()
        {
            // Writes back on dispose only what was loaded or assigned, and nothing while
            // loadFailed is set; assigning Config does not clear that flag, only Save does.
            if (config == null || loadFailed) return;
            Save(config);
        }

        public T Load()
        {
            var result = default(T);
            if (File.Exists(configFile))
            {
                try
                {
                    byte[] bytes;
                    lock (iogate)
                    {
                        bytes = File.ReadAllBytes(configFile);
                    }
                    var json = Decrypt(bytes);
                    // A file holding just the JSON literal null, in any letter case, leaves result
                    // null and falls through to the defaults.
                    if (string.Compare("null", json, StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        result = factory();
                        // Replace makes the file's objects and collections replace the ones the
                        // factory set, so a default list [1,2] and a file value [3] give [3].
                        JsonConvert.PopulateObject(json, result,
                            new JsonSerializerSettings
                            {
                                ObjectCreationHandling =
                                    ObjectCreationHandling.Replace
                            });
                    }
                    if (result != null)
                    {
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                    // Only an IOException marks the load as failed; a decryption or JSON error
                    // leaves the flag clear, so the defaults then overwrite the file.
                    loadFailed = ex is IOException;
                }
            }
            // Reached when the file is missing, unreadable, undecryptable or null; the new default
            // is written back unless the file is there but could not be read.
            result = factory();
            if (!loadFailed) Save(result);
            return result;
        }

        public void Populate(T config)
        {
            if (File.Exists(configFile))
            {
                byte[] bytes;
                lock (iogate)
                {
                    bytes = File.ReadAllBytes(configFile);
                }
                // Default settings reuse existing collections and add to them, so a list [1,2] on
                // the given instance and [3] in the file give [1,2,3]; a missing file leaves the
                // instance untouched.
                JsonConvert.PopulateObject(Decrypt(bytes), config);
            }
        }

        public void Save(T config)
        {
            if (!Directory.Exists(configFolder))
            {
                Directory.CreateDirectory(configFolder);
            }
            var json = JsonConvert.SerializeObject(config, typeof (T), Formatting.Indented,
                new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None});
            var encrypted = Encrypt(json);
            if (encrypted != null)
            {
                lock (iogate)
                {
                    File.WriteAllBytes(configFile, encrypted);
                }
                // A successful write clears loadFailed, so later Dispose calls write again.
                loadFailed = false;
            }
        }

        public void Update()
        {
            Save(Config);
        }

        private string Decrypt(byte[] bytes)
        {
            if (cryptography != null)
            {
                var stopwatch = Stopwatch.StartNew();
                bytes = cryptography.Decrypt(bytes);
                stopwatch.Stop();
                // The decryption time in milliseconds goes to debug output.
                Debug.WriteLine(stopwatch.ElapsedMilliseconds);
            }
            return Encoding.UTF8.GetString(bytes);
        }

        private byte[] Encrypt(string json)
        {
            if (json == null)
            {
                return null;
            }
            var bytes = Encoding.UTF8.GetBytes(json);
            if (bytes == null)
            {
                return null;
            }
            if (cryptography != null)
            {
                bytes = cryptography.Encrypt(bytes);
            }
            return bytes;
        }
    }
}
