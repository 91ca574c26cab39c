/*
 * Stand-in for CryptoPro CSP, the Windows GOST crypto provider that Win32Ext's advapi32.dll / crypt32.dll
 * imports reach (not to be had here). Only the functions SignSoapImpl calls, with the CryptoAPI signatures:
 * GOST R 34.11-94 hashing and GOST R 34.10-2001 signing are handed on to OpenSSL's GOST engine
 * (Debian libengine-gost-openssl). The private key of a certificate is the PEM file <THUMBPRINT>.pem
 * (SHA-1 of the certificate, upper-case hex) in the folder named by the environment variable CSP_KEY_DIR.
 * Errors are left in errno, which Mono hands to Marshal.GetLastWin32Error.
 * Veldario.SoltaVel.Smev.dll.config (dllmap) points the imports here.
 */
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <openssl/engine.h>
#include <openssl/evp.h>
#include <openssl/obj_mac.h>
#include <openssl/pem.h>
#include <openssl/sha.h>
#include <openssl/x509.h>

typedef int BOOL;
typedef unsigned int DWORD;

#define CALG_GR3411 0x801E
#define HP_HASHVAL 2
#define ERROR_MORE_DATA 234
#define NTE_BAD_HASH 0x80090002
#define NTE_BAD_ALGID 0x80090008
#define NTE_BAD_HASH_STATE 0x8009000B
#define NTE_BAD_TYPE 0x8009000A
#define NTE_NO_KEY 0x8009000D
#define NTE_PROVIDER_DLL_FAIL 0x8009001D
#define CRYPT_E_NO_KEY_PROPERTY 0x8009200B
#define CRYPT_E_ASN1_BADTAG 0x8009310B
#define GOST_SIG_LEN 64

/* CERT_CONTEXT's layout; pCertInfo and hCertStore stay NULL. */
typedef struct {
    DWORD dwCertEncodingType;
    unsigned char *pbCertEncoded;
    DWORD cbCertEncoded;
    void *pCertInfo;
    void *hCertStore;
} CERT_CONTEXT;

typedef struct { EVP_PKEY *key; } PROV;

typedef struct {
    EVP_MD_CTX *md;
    PROV *prov;
    unsigned char value[EVP_MAX_MD_SIZE];
    unsigned int len;
    int done;
} HASH;

static ENGINE *gost;

static BOOL fail(DWORD code) { errno = (int)code; return 0; }

static ENGINE *engine(void)
{
    if (!gost) {
        ENGINE *e = ENGINE_by_id("gost");
        if (e && ENGINE_init(e) && ENGINE_set_default(e, ENGINE_METHOD_ALL))
            gost = e;
    }
    return gost;
}

void *CertCreateCertificateContext(DWORD dwCertEncodingType, const unsigned char *pbCertEncoded, DWORD cbCertEncoded)
{
    const unsigned char *p = pbCertEncoded;
    X509 *x = d2i_X509(NULL, &p, cbCertEncoded);
    if (!x) { errno = (int)CRYPT_E_ASN1_BADTAG; return NULL; }
    X509_free(x);
    CERT_CONTEXT *c = calloc(1, sizeof *c);
    c->dwCertEncodingType = dwCertEncodingType;
    c->pbCertEncoded = malloc(cbCertEncoded);
    memcpy(c->pbCertEncoded, pbCertEncoded, cbCertEncoded);
    c->cbCertEncoded = cbCertEncoded;
    return c;
}

BOOL CertFreeCertificateContext(CERT_CONTEXT *c)
{
    if (c) { free(c->pbCertEncoded); free(c); }
    return 1;
}

BOOL CryptAcquireCertificatePrivateKey(CERT_CONTEXT *pCert, DWORD dwFlags, void *pvReserved,
                                       PROV **phCryptProv, DWORD *pdwKeySpec, BOOL *pfCallerFreeProv)
{
    unsigned char sha[SHA_DIGEST_LENGTH];
    char path[4096];
    const char *dir = getenv("CSP_KEY_DIR");
    if (!engine()) return fail(NTE_PROVIDER_DLL_FAIL);
    if (!pCert || !dir) return fail(CRYPT_E_NO_KEY_PROPERTY);
    SHA1(pCert->pbCertEncoded, pCert->cbCertEncoded, sha);
    int n = snprintf(path, sizeof path, "%s/", dir);
    for (int i = 0; i < SHA_DIGEST_LENGTH; i++) n += snprintf(path + n, sizeof path - n, "%02X", sha[i]);
    snprintf(path + n, sizeof path - n, ".pem");

    FILE *f = fopen(path, "r");
    if (!f) return fail(CRYPT_E_NO_KEY_PROPERTY);
    EVP_PKEY *key = PEM_read_PrivateKey(f, NULL, NULL, NULL);
    fclose(f);
    const unsigned char *p = pCert->pbCertEncoded;
    X509 *x = d2i_X509(NULL, &p, pCert->cbCertEncoded);
    int match = key && x && X509_check_private_key(x, key);
    X509_free(x);
    if (!match) { EVP_PKEY_free(key); return fail(CRYPT_E_NO_KEY_PROPERTY); }

    PROV *prov = calloc(1, sizeof *prov);
    prov->key = key;
    *phCryptProv = prov;
    *pdwKeySpec = 1; /* AT_KEYEXCHANGE, as CSP keeps GOST keys */
    *pfCallerFreeProv = 1;
    return 1;
}

BOOL CryptReleaseContext(PROV *hProv, DWORD dwFlags)
{
    if (hProv) { EVP_PKEY_free(hProv->key); free(hProv); }
    return 1;
}

BOOL CryptCreateHash(PROV *hProv, DWORD Algid, void *hKey, DWORD dwFlags, HASH **phHash)
{
    if (Algid != CALG_GR3411) return fail(NTE_BAD_ALGID);
    const EVP_MD *md = engine() ? ENGINE_get_digest(gost, NID_id_GostR3411_94) : NULL;
    if (!md) return fail(NTE_PROVIDER_DLL_FAIL);
    HASH *h = calloc(1, sizeof *h);
    h->md = EVP_MD_CTX_new();
    h->prov = hProv;
    if (!EVP_DigestInit_ex(h->md, md, gost)) { EVP_MD_CTX_free(h->md); free(h); return fail(NTE_BAD_ALGID); }
    *phHash = h;
    return 1;
}

BOOL CryptHashData(HASH *hHash, const unsigned char *pbData, DWORD dwDataLen, DWORD dwFlags)
{
    if (!hHash) return fail(NTE_BAD_HASH);
    if (hHash->done) return fail(NTE_BAD_HASH_STATE);
    return EVP_DigestUpdate(hHash->md, pbData, dwDataLen) ? 1 : fail(NTE_BAD_HASH);
}

/* The value is final once read or signed: later CryptHashData fails, as in CryptoAPI. */
static int finish(HASH *h)
{
    if (!h->done && !EVP_DigestFinal_ex(h->md, h->value, &h->len)) return 0;
    h->done = 1;
    return 1;
}

BOOL CryptGetHashParam(HASH *hHash, DWORD dwParam, unsigned char *pbData, DWORD *pdwDataLen, DWORD dwFlags)
{
    if (!hHash) return fail(NTE_BAD_HASH);
    if (dwParam != HP_HASHVAL) return fail(NTE_BAD_TYPE);
    DWORD size = (DWORD)EVP_MD_CTX_size(hHash->md), given = *pdwDataLen;
    *pdwDataLen = size;
    if (!pbData) return 1;
    if (given < size) return fail(ERROR_MORE_DATA);
    if (!finish(hHash)) return fail(NTE_BAD_HASH);
    memcpy(pbData, hHash->value, size);
    return 1;
}

/* The signature comes back little-endian, as CryptoAPI gives it: OpenSSL's big-endian s||r reversed. */
BOOL CryptSignHashA(HASH *hHash, DWORD dwKeySpec, const char *sDescription, DWORD dwFlags,
                    unsigned char *pbSignature, DWORD *pdwSigLen)
{
    unsigned char sig[GOST_SIG_LEN];
    size_t len = sizeof sig;
    if (!hHash) return fail(NTE_BAD_HASH);
    if (!hHash->prov || !hHash->prov->key) return fail(NTE_NO_KEY);
    DWORD given = *pdwSigLen;
    *pdwSigLen = GOST_SIG_LEN;
    if (!pbSignature) return 1;
    if (given < GOST_SIG_LEN) return fail(ERROR_MORE_DATA);
    if (!finish(hHash)) return fail(NTE_BAD_HASH);
    EVP_PKEY_CTX *ctx = EVP_PKEY_CTX_new(hHash->prov->key, gost);
    int ok = ctx && EVP_PKEY_sign_init(ctx) > 0 && EVP_PKEY_sign(ctx, sig, &len, hHash->value, hHash->len) > 0;
    EVP_PKEY_CTX_free(ctx);
    if (!ok || len != GOST_SIG_LEN) return fail(NTE_BAD_HASH);
    for (size_t i = 0; i < len; i++) pbSignature[i] = sig[len - 1 - i];
    *pdwSigLen = (DWORD)len;
    return 1;
}

BOOL CryptDestroyHash(HASH *hHash)
{
    if (hHash) { EVP_MD_CTX_free(hHash->md); free(hHash); }
    return 1;
}
