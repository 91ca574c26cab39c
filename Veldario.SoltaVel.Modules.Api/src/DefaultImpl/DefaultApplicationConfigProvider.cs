using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    /// <summary>
    /// Keeps one JSON settings object of type T in config/&lt;TypeName&gt;.json under the install
    /// path, loaded on first access.
    /// </summary>
    public class DefaultApplicationConfigProvider<T> : IApplicationConfigProvider<T>, IDisposable where T : class
    {
        private readonly object iogate = new object();

        private readonly String configFile;
        private readonly String configFolder;

        private T config;
        /// <summary>
        /// Set when the existing file could not be read (for example, another program holds it), so
        /// the defaults given instead are not written over it until settings are saved on purpose.
        /// </summary>
        private bool loadFailed;
        private readonly Func<T> factory;

        public DefaultApplicationConfigProvider(IApplicationRuntimeConfig application,
            Func<T> factory = null)
        {
            // Without a factory, T needs a public parameterless constructor.
            this.factory = factory ?? Activator.CreateInstance<T>;
            configFolder = Path.Combine(application.ApplicationInstallPath, "config");
            configFile = Path.Combine(configFolder, typeof (T).Name + ".json");   
        }

        public T Config
        {
            // Loads on the first read; assigning null makes the next read load from disk again.
            get { return config ?? (config = Load()); }
            set { config = value; }
        }

        /// <summary>
        /// Dispose writes the in-memory value back to the file, when it was loaded or set, and not
        /// after the existing file could not be read.
        /// </summary>
        public void Dispose()
        {
            if (config == null || loadFailed) return;
            Save(config);
        }

        public T Load()
        {
            lock (this)
            {
                T result;
                // A missing, unreadable or unparsable file, or one holding JSON null, falls back
                // to a fresh factory instance. That instance is written back so the file exists
                // next time, unless the file is there but could not be read.
                if (File.Exists(configFile))
                {
                    try
                    {
                        byte[] bytes;
                        lock (iogate)
                        {
                            bytes = File.ReadAllBytes(configFile);
                        }
                        result = JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes));
                        if (result != null)
                        {
                            return result;
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(ex);
                        loadFailed = ex is IOException;
                    }
                }
                result = factory();
                if (!loadFailed) Save(result);
                return result;
            }
        }

        public void Save(T config)
        {
            lock (this)
            {
                if (!Directory.Exists(configFolder))
                {
                    Directory.CreateDirectory(configFolder);
                }
                var json = JsonConvert.SerializeObject(config, Formatting.Indented,
                    new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None});
                File.WriteAllBytes(configFile, Encoding.UTF8.GetBytes(json));
                loadFailed = false;
            }
        }

        public void Update()
        {
            Save(config);
        }

        public void Save()
        {
            Save(Config);
        }
    }
}
