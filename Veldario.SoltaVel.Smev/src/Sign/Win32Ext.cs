/*
 * Declares Win32 CryptoAPI entry points from advapi32 and crypt32, plus the flag, parameter and
 * OID constants their callers pass. A signing path starts with a provider context, either from
 * CryptAcquireContext or from a certificate context built by CertCreateCertificateContext and
 * passed to CryptAcquireCertificatePrivateKey. It then creates a hash on that context, feeds data
 * with CryptHashData, and signs or verifies. Finally it destroys the hash and key and releases the
 * context. The class keeps no state of its own: everything lives in native handles, passed either
 * as the SafeProvHandleCP, SafeKeyHandleCP and SafeHashHandleCP types or as raw IntPtr on the
 * destroy and release calls. OidGroupWillNotUseActiveDirectory is the only member with a managed
 * body.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Veldario.SoltaVel.Smev.Sign
{
    // around x509 functions
    public static class Win32Ext
    {
        // CRYPT CONSTANTS

        // Acquire Parameters Prarameters
        internal const int CGPP_PP_ADMIN_PIN = 0x1F; // 31
        /// <summary>
        /// The parameter ids are ordered by name, not by value, so a duplicate would not stand out
        /// by position; the 35 values are all distinct, so check any new entry against the whole
        /// list.
        /// </summary>
        internal const int CGPP_PP_APPLI_CERT = 0x12; // 18
        internal const int CGPP_PP_CHANGE_PASSWORD = 0x07; // 7
        internal const int CGPP_PP_CERTCHAIN = 0x09; // 9
        /// <summary>
        /// The container name comes back as a null-terminated string, which suits the StringBuilder
        /// overload of CryptGetProvParam.
        /// </summary>
        internal const int CGPP_PP_CONTAINER = 0x06; // 6
        internal const int CGPP_PP_CRYPT_COUNT_KEY_USE = 0x29; // 41
        /// <summary>
        /// Enumerating parameters like this one return one item per call: pass CGPP_CRYPT_FIRST on
        /// the first call and CGPP_CRYPT_NEXT after it until the call returns false.
        /// </summary>
        internal const int CGPP_PP_ENUMALGS = 0x01; // 1
        internal const int CGPP_PP_ENUMALGS_EX = 0x16; // 22
        /// <summary>
        /// Container enumeration follows the same FIRST then NEXT cycle. The buffer must be large
        /// enough for the longest name, or the call fails rather than truncating.
        /// </summary>
        internal const int CGPP_PP_ENUMCONTAINERS = 0x02; // 2
        internal const int CGPP_PP_ENUMELECTROOTS = 0x1A; // 26
        internal const int CGPP_PP_ENUMEX_SIGNING_PROT = 0x28; // 40
        internal const int CGPP_PP_ENUMMANDROOTS = 0x19; // 25
        internal const int CGPP_PP_IMPTYPE = 0x03; // 3
        internal const int CGPP_PP_KEY_TYPE_SUBTYPE = 0x0A; // 10
        /// <summary>
        /// PIN parameters are set with CryptSetProvParam, passing the PIN as a null-terminated ANSI
        /// string. The StringBuilder overload marshals it that way because it is declared with
        /// CharSet.Ansi.
        /// </summary>
        internal const int CGPP_PP_KEYEXCHANGE_PIN = 0x20; // 32
        internal const int CGPP_PP_KEYSET_SEC_DESCR = 0x08; // 8
        internal const int CGPP_PP_KEYSET_TYPE = 0x1B; // 27
        internal const int CGPP_PP_KEYSPEC = 0x27; // 39
        internal const int CGPP_PP_KEYSTORAGE = 0x11; // 17
        internal const int CGPP_PP_KEYX_KEYSIZE_INC = 0x23; // 35
        internal const int CGPP_PP_NAME = 0x04; // 4
        /// <summary>
        /// The provider type comes back as a 4-byte DWORD, so a 4-byte buffer through the byte[]
        /// overload of CryptGetProvParam is enough.
        /// </summary>
        internal const int CGPP_PP_PROVTYPE = 0x10; // 16
        internal const int CGPP_PP_ROOT_CERTSTORE = 0x2E; // 46
        internal const int CGPP_PP_SESSION_KEYSIZE = 0x14; // 20
        internal const int CGPP_PP_SGC_INFO = 0x25; // 37
        internal const int CGPP_PP_SIG_KEYSIZE_INC = 0x22; // 34
        /// <summary>
        /// Signature PIN follows the same rule as the key exchange PIN above: set through
        /// CryptSetProvParam as an ANSI string.
        /// </summary>
        internal const int CGPP_PP_SIGNATURE_PIN = 0x21; // 33
        internal const int CGPP_PP_SMARTCARD_GUID = 0x2D; // 45
        internal const int CGPP_PP_SMARTCARD_READER = 0x2B; // 43
        internal const int CGPP_PP_SYM_KEYSIZE = 0x13; // 19
        internal const int CGPP_PP_UI_PROMPT = 0x15; // 21
        internal const int CGPP_PP_UNIQUE_CONTAINER = 0x24; // 36
        internal const int CGPP_PP_USE_HARDWARE_RNG = 0x26; // 38
        internal const int CGPP_PP_USER_CERTSTORE = 0x2A; // 42
        internal const int CGPP_PP_VERSION = 0x05; // 5

        // Acquire Flags 
        internal const int CGPP_CRYPT_ZERO = 0;
        /// <summary>
        /// FIRST restarts the provider's enumeration cursor and NEXT advances it. Mixing up the two
        /// on a later call restarts the list instead of moving forward.
        /// </summary>
        internal const int CGPP_CRYPT_FIRST = 1;
        internal const int CGPP_CRYPT_NEXT = 2;
        /// <summary>
        /// The values 1, 2 and 4 are separate bits, so this flag can be OR'ed with CGPP_CRYPT_FIRST
        /// or CGPP_CRYPT_NEXT in one dwFlags value.
        /// </summary>
        internal const int CGPP_CRYPT_SGC_ENUM = 4;

        // Context Flags
        internal const long CAC_CRYPT_NEWKEYSET = 0x00000008;
        /// <summary>
        /// The context flags 0x08 through 0x80 are single bits and may be combined. Because some
        /// are long and one is uint, combining them or passing them to CryptAcquireContext's uint
        /// dwFlags needs an explicit cast to uint. After a delete-keyset acquire, the returned
        /// provider handle is not a usable context.
        /// </summary>
        internal const long CAC_CRYPT_DELETEKEYSET = 0x00000010;
        internal const long CAC_CRYPT_MACHINE_KEYSET= 0x00000020;
        /// <summary>
        /// With the silent flag, the provider must fail instead of showing UI, for example a PIN
        /// prompt, which matters when no user session is present.
        /// </summary>
        internal const long CRYPT_SILENT = 0x00000040;
        /// <summary>
        /// Declared uint while its neighbours are long, so it can be OR'ed directly into a uint
        /// flags argument.
        /// </summary>
        internal const uint CAC_CRYPT_DEFAULT_CONTAINER_OPTIONAL = 0x00000080;

        // Trust flag
        internal const uint CAC_CRYPT_VERIFYCONTEXT = 0xF0000000; // don't ask about the hex

        /// <summary>
        /// Passed as dwProvType to CryptAcquireContext together with a provider name, or with a
        /// null name to pick the default provider of that type.
        /// </summary>
        internal const int CAC_PROV_RSA_FULL = 1;

        #region oid

        /// <summary>
        /// Key types for CryptFindOIDInfo's dwKeyType decide what pvKey points to. The OID key
        /// takes an ANSI OID string and the name key a Unicode name. The algid key takes an ALG_ID,
        /// and the sign key takes an array of two ALG_IDs.
        /// </summary>
        internal const uint CRYPT_OID_INFO_OID_KEY = 1;
        internal const uint CRYPT_OID_INFO_NAME_KEY = 2;
        internal const uint CRYPT_OID_INFO_ALGID_KEY = 3;
        internal const uint CRYPT_OID_INFO_SIGN_KEY = 4;
        /// <summary>
        /// Group ids for CryptFindOIDInfo's dwGroupId. A value of 0 searches every group, while a
        /// specific id narrows the lookup.
        /// </summary>
        internal const uint CRYPT_HASH_ALG_OID_GROUP_ID = 1;
        internal const uint CRYPT_ENCRYPT_ALG_OID_GROUP_ID = 2;
        internal const uint CRYPT_PUBKEY_ALG_OID_GROUP_ID = 3;
        internal const uint CRYPT_SIGN_ALG_OID_GROUP_ID = 4;
        internal const uint CRYPT_RDN_ATTR_OID_GROUP_ID = 5;
        internal const uint CRYPT_EXT_OR_ATTR_OID_GROUP_ID = 6;
        internal const uint CRYPT_ENHKEY_USAGE_OID_GROUP_ID = 7;
        internal const uint CRYPT_POLICY_OID_GROUP_ID = 8;
        internal const uint CRYPT_TEMPLATE_OID_GROUP_ID = 9;
        /// <summary>
        /// Equal to the template group (9), so it marks the highest group id listed here.
        /// </summary>
        internal const uint CRYPT_LAST_OID_GROUP_ID = 9;
        /// <summary>
        /// Together with the next constant this bounds the algorithm groups: ids 1 to 4 are hash,
        /// encrypt, public key and sign. So 3 falls inside and 5, the RDN attribute group, does
        /// not.
        /// </summary>
        internal const uint CRYPT_FIRST_ALG_OID_GROUP_ID = 1;
        internal const uint CRYPT_LAST_ALG_OID_GROUP_ID = 4;

        /// <summary>
        /// A pure comparison with no native call. It returns true for exactly seven OidGroup
        /// members and false for everything else, including AllGroups, EnhancedKeyUsage, Policy and
        /// Template.
        /// </summary>
        internal static bool OidGroupWillNotUseActiveDirectory(OidGroup group)
        {

            // OidGroup members 1 to 9 have the same numbers as the CRYPT_*_OID_GROUP_ID constants
            // above, so (uint)group can be passed straight to CryptFindOIDInfo.
            // KeyDerivationFunction (10) has no matching constant here.
            return (
                (group == OidGroup.HashAlgorithm) ||
                (group == OidGroup.EncryptionAlgorithm) ||
                (group == OidGroup.PublicKeyAlgorithm) ||
                (group == OidGroup.SignatureAlgorithm) ||
                (group == OidGroup.Attribute) ||
                (group == OidGroup.ExtensionOrAttribute) ||
                (group == OidGroup.KeyDerivationFunction));
        }

        /// <summary>
        /// Returns a pointer to a CRYPT_OID_INFO owned by crypt32, or IntPtr.Zero when nothing
        /// matches; the result is read with Marshal and never freed. The memory behind pvKey, such
        /// as an HGlobal ANSI OID string, must stay allocated for the duration of the call and is
        /// freed by the caller afterwards.
        /// </summary>
        [DllImport("crypt32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [SecurityCritical]  // auto-generated
        internal static extern IntPtr CryptFindOIDInfo(
            [In] uint dwKeyType, // DWORD
            [In] IntPtr pvKey, // void *
            [In] uint dwGroupId); // DWORD


        /// <summary>
        /// The same export as the overload above, told apart by its enum parameter types and
        /// reachable only inside this class. With SetLastError = false, Marshal.GetLastWin32Error
        /// does not reflect a failure of this call.
        /// </summary>
        [DllImport("crypt32", SetLastError = false)]
        [SecurityCritical]  // auto-generated
        [SuppressUnmanagedCodeSecurity]
        private static extern IntPtr CryptFindOIDInfo(
            OidKeyType dwKeyType, // DWORD
            IntPtr pvKey, // void *
            OidGroup dwGroupId);   // DWORD

        #endregion

        // have to look at pinvoke.net every time
        [DllImport("crypt32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [SecurityCritical]  // auto-generated
        internal static extern bool CryptAcquireCertificatePrivateKey(
            [In] IntPtr pCert, // PCCERT_CONTEXT
            [In] uint dwFlags, // DWORD
            [In] IntPtr pvReserved, // void *
            [In, Out] ref IntPtr phCryptProv, // HCRYPTPROV or HCRYPTPROV_OR_NCRYPT_KEY_HANDLE
            [In, Out] ref uint pdwKeySpec, // DWORD
            [In, Out] ref bool pfCallerFreeProv); // BOOL

        // have to look at pinvoke.net every time
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Ansi, BestFitMapping = false)]
        [SecurityCritical]  // auto-generated
        [SuppressUnmanagedCodeSecurity]
        internal static extern bool CryptSignHash(
            [In] SafeHashHandleCP hHash,                                    // HCRYPTHASH
            [In] uint dwKeySpec,                                        // DWORD
            StringBuilder sDescription,
            [In] uint dwFlags,                                          // DWORD
            [In, Out] byte[] pbSignature,                               // BYTE
            [In, Out] ref uint pdwSigLen);                              // DWORD*

        // have to look at pinvoke.net every time
        [DllImport("advapi32.dll", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [SecurityCritical]  // auto-generated
        internal static extern bool CryptCreateHash(
            [In] SafeProvHandleCP hProv,                                    // HCRYPTPROV
            [In] uint Algid,                                             // ALG_ID - unsigned int
            [In] SafeKeyHandleCP hKey,                                      // HCRYPTKEY
            [In] uint dwFlags,                                          // DWORD    
            [In, Out] ref SafeHashHandleCP phHash);                         // HCRYPTHASH*

        // have to look at pinvoke.net every time
        [DllImport("advapi32.dll", SetLastError = true)]
        [SecurityCritical]  // auto-generated
        [SuppressUnmanagedCodeSecurity]
        internal static extern bool CryptGetHashParam(
            [In] SafeHashHandleCP hHash,                                     // HCRYPTHASH
            [In] uint dwParam,                                          // DWORD
            [In, Out] byte[] pbData,                                    // BYTE*
            ref uint pdwDataLen,                                        // DWORD*
            [In] uint dwFlags);                                          // DWORD

        // have to look at pinvoke.net every time
        [DllImport("advapi32.dll", SetLastError = true)]
        [SecurityCritical]  // auto-generated
        [SuppressUnmanagedCodeSecurity]
        internal static extern bool CryptSetHashParam(
            [In] SafeHashHandleCP hHash,                                     // HCRYPTHASH
            [In] uint dwParam,                                          // DWORD
            [In, Out] byte[] pbData,                                    // BYTE*
            [In] uint dwFlags);                                          // DWORD

        // have to look at pinvoke.net every time
        [DllImport("advapi32.dll", SetLastError = true)]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        [SuppressUnmanagedCodeSecurity]
        [SecurityCritical]  // auto-generated
        internal static extern bool CryptDestroyHash(
            IntPtr pHashCtx);                         // HCRYPTHASH

        // have to look at pinvoke.net every time
        [DllImport("advapi32.dll", SetLastError = true)]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        [SuppressUnmanagedCodeSecurity]
        [SecurityCritical]  // auto-generated
        internal static extern bool CryptReleaseContext(
            IntPtr hCryptProv,                                          // HCRYPTPROV
            uint dwFlags);                                              // DWORD

        // have to look at pinvoke.net every time
        [DllImport("advapi32.dll", SetLastError = true)]
        [SecurityCritical]  // auto-generated
        [SuppressUnmanagedCodeSecurity]
        internal static extern bool CryptSetKeyParam(
            [In] SafeKeyHandleCP hKey,                                      // HCRYPTKEY
            [In] uint dwParam,                                          // DWORD
            [In] byte[] pbData,                                        // const BYTE*
            [In] uint dwFlags);                                          // DWORD

        // have to look at pinvoke.net every time
        [DllImport("advapi32.dll", SetLastError = true)]
        [SecurityCritical]
        [SuppressUnmanagedCodeSecurity]
        internal static extern bool CryptSetProvParam(
            [In] SafeProvHandleCP hProv,                                    // HCRYPTPROV
            [In] uint dwParam,                                          // DWORD
            [In] byte[] pbData,                                        // const BYTE*
            [In] uint dwFlags);                                          // DWORD

        // have to look at pinvoke.net every time
        [DllImport("advapi32.dll", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [SecurityCritical]  // auto-generated
        internal static extern bool CryptSetProvParam(
            [In] SafeProvHandleCP hProv,                                    // HCRYPTPROV
            [In] uint dwParam,                                          // DWORD
            [In] IntPtr pbData,                                        // const BYTE*
            [In] uint dwFlags);                                          // DWORD

        // have to look at pinvoke.net every time
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Ansi, BestFitMapping = false)]
        [SecurityCritical]  // auto-generated
        [SuppressUnmanagedCodeSecurity]
        internal static extern bool CryptSetProvParam(
            [In] SafeProvHandleCP hProv,                                    // HCRYPTPROV
            [In] uint dwParam,                                          // DWORD
            StringBuilder pbData,                                       // const BYTE*
            uint dwFlags);                                              // DWORD

        // have to look at pinvoke.net every time
        [DllImport("advapi32.dll", EntryPoint = "CryptSetProvParam", SetLastError = true)]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        [SuppressUnmanagedCodeSecurity]
        [SecurityCritical]  // auto-generated
        internal static extern bool CryptSetProvParam2(
            IntPtr hCryptProv,                                          // HCRYPTPROV
            [In] uint dwParam,                                          // DWORD
            [In] byte[] pbData,                                        // const BYTE*
            [In] uint dwFlags);                                          // DWORD

        // have to look at pinvoke.net every time
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Ansi, BestFitMapping = false)]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        [SuppressUnmanagedCodeSecurity]
        [SecurityCritical]  // auto-generated
        internal static extern bool CryptContextAddRef(
            [In] IntPtr hProv,                                          // HCRYPTPROV
            [In] byte[] pdwReserved,                                        // DWORD*
            [In] uint dwFlags);                                          // DWORD      

        // have to look at pinvoke.net every time
        [DllImport("advapi32.dll", SetLastError = true)]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        [SuppressUnmanagedCodeSecurity]
        [SecurityCritical]  // auto-generated
        internal static extern bool CryptDestroyKey(
            IntPtr pKeyCtx);                         // HCRYPTKEY

        // have to look at pinvoke.net every time
        [DllImport("advapi32.dll", SetLastError = true)]
        [SecurityCritical]  // auto-generated
        [SuppressUnmanagedCodeSecurity]
        internal static extern bool CryptGetKeyParam(
            [In] SafeKeyHandleCP hKey,                                      // HCRYPTKEY
            [In] uint dwParam,                                          // DWORD
            [In, Out] byte[] pbData,                                    // DWORD*
            ref uint pdwDataLen,                                        // DWORD*
            [In] uint dwFlags);                                          // DWORD

        // have to look at pinvoke.net every time
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [SecurityCritical]  // auto-generated
        [SuppressUnmanagedCodeSecurity]
        [ResourceExposure(ResourceScope.None)]
        internal static extern bool CryptAcquireContext(
            [In, Out] ref SafeProvHandleCP hProv,                                        // HCRYPTPROV *
            [In] string pszContainer,                                   // LPCTSTR
            [In] string pszProvider,                                    // LPCTSTR
            [In] uint dwProvType,                                       // DWORD
            [In] uint dwFlags);                                         // DWORD

        /// <summary>
        /// pInfo points to a CERT_PUBLIC_KEY_INFO, and the encoding type is normally
        /// X509_ASN_ENCODING OR'ed with PKCS_7_ASN_ENCODING. The key comes back as a raw IntPtr
        /// rather than a SafeKeyHandleCP, so the caller must release it with CryptDestroyKey.
        /// </summary>
        [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern bool CryptImportPublicKeyInfo(
            SafeProvHandleCP hCryptProv,   // Handle of a CSP. 
            int dwCertEncodingType,      // Encoding type.
            IntPtr pInfo,                // Pointer to the key information to import.
            ref IntPtr phKey             // Address for the returned key handle.
        );

        /// <summary>
        /// Returns a PCCERT_CONTEXT, or IntPtr.Zero when the bytes do not decode, and cbCertEncoded
        /// must equal the array's length. The pointer can be passed as pCert to
        /// CryptAcquireCertificatePrivateKey. It must be released with CertFreeCertificateContext
        /// once no longer needed.
        /// </summary>
        [DllImport("crypt32.DLL", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern IntPtr CertCreateCertificateContext(
            int dwCertEncodingType,   // Encoding type.
            byte[] pbCertEncoded,   // array or ByREF
            int cbCertEncoded   // size of array
        );


        /// <summary>
        /// The upper 16 bits of dwFlags carry the key length. For a 2048-bit key that is 2048
        /// &lt;&lt; 16 = 0x08000000, OR'ed with any other flags. On success, phKey receives the new
        /// key handle.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        [SecurityCritical]  // auto-generated
        [SuppressUnmanagedCodeSecurity]
        internal static extern bool CryptGenKey(
            [In] SafeProvHandleCP hProv,                                    // HCRYPTPROV
            [In] uint Algid,                                             // ALG_ID
            [In] uint dwFlags,                                          // DWORD  
            [In, Out] ref SafeKeyHandleCP phKey);                           // HCRYPTKEY*

        // have to look at pinvoke.net every time
        [DllImport("advapi32.dll", SetLastError = true)]
        [SecurityCritical]  // auto-generated
        [SuppressUnmanagedCodeSecurity]
        internal static extern bool CryptGetUserKey(
            [In] SafeProvHandleCP hProv,                                 // HCRYPTPROV
            [In] uint dwKeySpec,                                        // DWORD
            [In, Out] ref SafeKeyHandleCP phUserKey);                    // HCRYPTKEY*
        
        // have to look at pinvoke.net every time
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        [SecurityCritical]  // auto-generated
        [SuppressUnmanagedCodeSecurity]
        [ResourceExposure(ResourceScope.None)]
        internal static extern bool CryptGetProvParam(
            [In] SafeProvHandleCP hProv,                                    // HCRYPTPROV
            [In] uint dwParam,                                          // DWORD
            [In, Out] byte[] pbData,                                      // BYTE*
            ref uint dwDataLen,                                         // DWORD*
            [In] uint dwFlags);                                          // DWORD

        // have to look at pinvoke.net every time
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Ansi, BestFitMapping = false)]
        [SecurityCritical]  // auto-generated
        [SuppressUnmanagedCodeSecurity]
        [ResourceExposure(ResourceScope.None)]
        internal static extern bool CryptGetProvParam(
            [In] SafeProvHandleCP hProv,                                    // HCRYPTPROV
            [In] uint dwParam,                                          // DWORD
            StringBuilder pbData,                                     // BYTE*
            ref uint dwDataLen,                                         // DWORD*        
            [In] uint dwFlags);                                          // DWORD

        // have to look at pinvoke.net every time
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Ansi, BestFitMapping = false)]
        [SecurityCritical]  // auto-generated
        [SuppressUnmanagedCodeSecurity]
        internal static extern bool CryptVerifySignature(
            [In] SafeHashHandleCP hHash,                                     // HCRYPTHASH
            [In, Out] byte[] pbSignature,                               // BYTE*
            uint pdwSigLen,                                             // DWORD
            [In] SafeKeyHandleCP hPubKey,                                   // HCRYPTKEY,
            StringBuilder sDescription,
            [In] uint dwFlags);                                          // DWORD

        /// <summary>
        /// Releases one reference obtained from CertCreateCertificateContext. The pointer must not
        /// be used after this call, including by a provider context acquired from it.
        /// </summary>
        [DllImport("crypt32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool CertFreeCertificateContext(
          [In] IntPtr pCertContext
        );

        /// <summary>
        /// The caller pins the buffer, for example with fixed, and passes its length in bytes.
        /// Calling it repeatedly hashes data in chunks before CryptGetHashParam or CryptSignHash.
        /// CryptSignHash is normally called twice: first with a null signature buffer to learn the
        /// length in pdwSigLen, then with an array of that size.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        [SecurityCritical]  // auto-generated
        [SuppressUnmanagedCodeSecurity]
        internal static unsafe extern bool CryptHashData(    // HCRYPTHASH
            [In] SafeHashHandleCP hHash,
            byte* pbData,                                // BYTE*
            [In] uint dwDataLen,                              // DWORD
            [In] uint dwFlags); 

        /// <summary>
        /// Enumerate by raising dwIndex from 0 until the call returns false with
        /// ERROR_NO_MORE_ITEMS (259); pdwReserved must be IntPtr.Zero and dwFlags 0. pcbProvName
        /// counts bytes, and CharSet.Auto binds the Unicode export on Windows, so 60 bytes means a
        /// StringBuilder capacity of 30 characters including the terminator. A first call with a
        /// null StringBuilder reports the size needed.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern bool CryptEnumProviders(
            int dwIndex,
            IntPtr pdwReserved,
            int dwFlags,
            ref int pdwProvType,
            StringBuilder pszProvName,
            ref int pcbProvName);

        /// <summary>
        /// Returns IntPtr.Zero when the algorithm identifier has no known OID. The ANSI string belongs
        /// to Crypt32: read it with Marshal.PtrToStringAnsi and never free it.
        /// </summary>
        [DllImport("Crypt32", CharSet = CharSet.Ansi)]
        internal static extern IntPtr CertAlgIdToOID(int dwAlgId);

        /// <summary>
        /// The inverse of CertAlgIdToOID: it returns 0 when the OID is unknown, so check for 0
        /// before passing the result on as an ALG_ID. The string is marshalled as ANSI per
        /// CharSet.Ansi.
        /// </summary>
        [DllImport("Crypt32", CharSet = CharSet.Ansi)]
        internal static extern uint CertOIDToAlgId(string pszObjId);

}
}
