using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;


namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Представление сервиса-реализации PKCS #7 (RFC 2315) для SoltaVel.
    /// </summary>
    public interface ICryptography
    {
        /// <summary>
        /// Личный сертефикат открытого-закрытого ключа RSA для расшифрфки и подписи данных,
        /// а также обмена сообщениями с другими участниками.
        /// </summary>
        X509Certificate2 Certificate { get; }

        /// <summary>
        /// Проверка доступа к расширению сертификата
        /// </summary>
        /// <param name="certificate">Сертификат из конш=текста</param>
        /// <returns>Возвращает истину если закрытый ключ доступен для чтения</returns>
        bool CheckPrivateKeyAccessibility(X509Certificate2 certificate);

        /// <summary>
        /// Расшифровывает данные
        /// </summary>
        /// <param name="bytes">Зашифрованный массив байт</param>
        /// <returns>Расшифрованный массив байт</returns>
        byte[] Decrypt(byte[] bytes);

        /// <summary>
        /// Зашифровывает данные
        /// </summary>
        /// <param name="bytes">Массив байт</param>
        /// <returns>Зашифрованный массив байт</returns>
        byte[] Encrypt(byte[] bytes);

        /// <summary>
        /// Зашифровывает данные для другого пользователя или группы
        /// </summary>
        /// <param name="bytes">Массив байт</param>
        /// <param name="user">Пользователь или группа</param>
        /// <returns>Зашифрованный массив байт</returns>
        byte[] EncryptFor(byte[] bytes, Entities.Roles.UserInfo user);

    }

}
