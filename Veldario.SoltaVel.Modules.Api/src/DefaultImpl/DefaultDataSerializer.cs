/*
 * Turns objects into bytes and back. The non-generic DefaultDataSerializer uses the runtime Type
 * it is given to pick the IDataSerializer<> registered in the container, and calls it through
 * IDataSerializerGeneric. DefaultDataSerializer<T> writes indented UTF-8 JSON, then compresses,
 * then encrypts, each step only when that service was supplied. It reads by undoing the steps in
 * reverse order.
 */
using System;
using System.Text;
using Autofac;
using Veldario.AttributeSource.Json;
using Veldario.SoltaVel.Modules.Api.Entities;
using Newtonsoft.Json;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    // ReSharper disable once InconsistentNaming
    public class DefaultDataSerializer : IDataSerializer
    {
        private readonly IComponentContext context;

        public DefaultDataSerializer(IComponentContext context)
        {
            this.context = context.Resolve<IComponentContext>();
        }

        public byte[] SerializeObject(object instance, Type type)
        {
            // The registered IDataSerializer<> for the type must also implement
            // IDataSerializerGeneric, or this cast throws InvalidCastException.
            var serializerGeneric =
                (IDataSerializerGeneric)
                    context.Resolve(typeof (IDataSerializer<>).MakeGenericType(type));
            return serializerGeneric.SerializeObject(instance);
        }

        public object DeserializeObject(byte[] bytes, Type type)
        {
            var serializerGeneric =
                (IDataSerializerGeneric)
                    context.Resolve(typeof (IDataSerializer<>).MakeGenericType(type));
            return serializerGeneric.DeserializeObject(bytes);
        }
    }

    public class DefaultDataSerializer<T> : IDataSerializer<T>, IDataSerializerGeneric
    {
        /// <summary>
        /// When set, deserialization fills an instance from this factory instead of letting
        /// Json.NET create one; the factory is called with ExistingMarker.Instance.
        /// </summary>
        private readonly Func<ExistingMarker, T> factory;
        private readonly ICryptography cryptography;
        private readonly ICompression compression;

        public DefaultDataSerializer(
            Func<ExistingMarker, T> factory = null,
            ICryptography cryptography = null,
            ICompression compression = null)
        {
            this.factory = factory;
            this.cryptography = cryptography;
            this.compression = compression;
        }

        byte[] IDataSerializerGeneric.SerializeObject(object instance)
        {
            // Throws InvalidCastException if the instance is not a T.
            return SerializeObject((T) instance);
        }

        object IDataSerializerGeneric.DeserializeObject(byte[] bytes)
        {
            return DeserializeObject(bytes);
        }

        public T DeserializeObject(byte[] bytes)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            // Decryption comes before decompression because serialization compresses first and
            // encrypts last; bytes written with a different set of services will not read back.
            if (cryptography != null) bytes = cryptography.Decrypt(bytes);
            if (compression != null) bytes = compression.Decompress(bytes);
            var json = Encoding.UTF8.GetString(bytes);
            if (factory != null)
            {
                T resultmodel = factory(ExistingMarker.Instance);                
                JsonSerializerExt.PopulateViaConverter(resultmodel, json, settings);
                return resultmodel;
            }
            else
                return JsonConvert.DeserializeObject<T>(json);
        }

        public byte[] SerializeObject(T instance)
        {
            var json = JsonConvert.SerializeObject(instance, Formatting.Indented);
            var bytes = Encoding.UTF8.GetBytes(json);
            if (compression != null) bytes = compression.Compress(bytes);
            if (cryptography != null) bytes = cryptography.Encrypt(bytes);
            return bytes;
        }
    }
}
