/*
 * Wraps three CryptoAPI handle kinds (provider, hash, key) in SafeHandle subclasses, so each is
 * released through its matching Win32Ext call when it is disposed or finalized. The file also
 * declares the key types for CryptFindOIDInfo. For all three wrappers a zero handle counts as
 * invalid, so a wrapper that was never filled is never released.
 */
using System;
using System.Runtime.InteropServices;

namespace Veldario.SoltaVel.Smev.Sign
{
    /// <summary>HCRYPTPROV, released through CryptReleaseContext.</summary>
    public sealed class SafeProvHandleCP : SafeHandle
    {
        /// <summary>
        /// The handle is owned and starts at zero; this is the form interop marshaling creates
        /// before it fills in a returned handle.
        /// </summary>
        public SafeProvHandleCP() : base(IntPtr.Zero, true) { }

        /// <summary>Wraps a provider handle that CryptAcquireCertificatePrivateKey returns; released when owned.</summary>
        internal SafeProvHandleCP(IntPtr handle, bool ownsHandle) : base(IntPtr.Zero, ownsHandle) { SetHandle(handle); }

        public override bool IsInvalid { get { return handle == IntPtr.Zero; } }

        protected override bool ReleaseHandle()
        {
            // The reserved flags argument is 0, and the result reports whether the release
            // succeeded.
            return Win32Ext.CryptReleaseContext(handle, 0);
        }
    }

    /// <summary>HCRYPTHASH, released through CryptDestroyHash.</summary>
    public sealed class SafeHashHandleCP : SafeHandle
    {
        public SafeHashHandleCP() : base(IntPtr.Zero, true) { }

        public override bool IsInvalid { get { return handle == IntPtr.Zero; } }

        protected override bool ReleaseHandle()
        {
            return Win32Ext.CryptDestroyHash(handle);
        }
    }

    /// <summary>HCRYPTKEY, released through CryptDestroyKey.</summary>
    public sealed class SafeKeyHandleCP : SafeHandle
    {
        public SafeKeyHandleCP() : base(IntPtr.Zero, true) { }

        public override bool IsInvalid { get { return handle == IntPtr.Zero; } }

        protected override bool ReleaseHandle()
        {
            return Win32Ext.CryptDestroyKey(handle);
        }
    }

    /// <summary>dwKeyType of CryptFindOIDInfo (the framework's own is internal).</summary>
    public enum OidKeyType : uint
    {
        /// <summary>
        /// These values go unchanged into the native key-type argument, so they must keep these
        /// numbers.
        /// </summary>
        Oid = 1,
        Name = 2,
        AlgorithmID = 3,
        SignatureID = 4
    }
}
