/*
 * Wraps Windows CryptoAPI smart-card calls and PKCS#11 token calls in static methods for a
 * card-management program. The enrolment path starts in CreateKeyPairAndCSR. It makes a 2048-bit
 * exchange key in a new container on the named reader, signs a PEM request with CreateCSR, and
 * hands the request to a caller-supplied delegate that submits it to a CA. Later,
 * WriteCertificateToSmartCard finds the matching container by comparing public keys and stores the
 * issued certificate beside that key. The token-management methods all start from
 * GetCardSerialNumber, which picks one of two PKCS#11 modules and a serial number; each method
 * then opens that module, finds the slot with that serial and acts in a session.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;

using System.Security.Cryptography;

using CommonLib.Dto.Result;
using CommonLib.Dto;
using CommonLib.Common;
using CommonLib;
using System.Security.Cryptography.X509Certificates;
using CommonLib.CommonObject;
using CommonLib.Enums;
using static CommonLib.Common.CommonObject;

namespace SmartCardLib
{
    /// <summary>
    /// Holds no instance state; the only shared values are the constants below, so each method
    /// opens and releases its own provider handles, certificate store and PKCS#11 module.
    /// </summary>
    public static class CryptoAPI
    {
        /// <summary>
        /// The Windows smart card CSP, used with PROV_RSA_FULL both through raw CryptoAPI calls and
        /// through CspParameters, so both paths see the same containers on the card.
        /// </summary>
        private const string PROVIDER_NAME = "Microsoft Base Smart Card Crypto Provider";
        /// <summary>
        /// File name of the PKCS#11 module that GetCardSerialNumber tries first; it is loaded by
        /// bare file name, not by a full path.
        /// </summary>
        private const string FEITIAN_LIBRARY_PATH = "eps2003csp11.dll";
        /// <summary>
        /// File name of the PKCS#11 module used when the first module reports no serial number for
        /// the reader.
        /// </summary>
        private const string LONGMAY_LIBRARY_PATH = "cryptoide_pkcs11.dll";

        /// <summary>
        /// Default security-officer PIN constant exposed to callers of this class.
        /// </summary>
        public const string DEFAULT_SOPIN = "entersafe";

        /// <summary>
        /// Runs enrolment in two phases. First, native CryptoAPI calls create a new container and
        /// an exchange key pair on the card. Then a .NET RSA provider reopens that container by
        /// name to sign the request, which the addCertificateRequestToCA delegate submits.
        /// First-phase failures are logged, the handles are released and an exception is thrown.
        /// Second-phase failures are logged, shown in a message box and answered by deleting the
        /// new container; the method then returns whatever resultDto holds.
        /// </summary>
        public static async Task<AddCertificateRequestToCAResultDto> CreateKeyPairAndCSR(string cardReader, SubjectDto subjectDto, CertificateDto certificateDto, WriteLogAction writeLog, AddCertificateRequestToCA addCertificateRequestToCA)
        {
            // Stays null unless the CA delegate returns, so a failure before submission completes
            // gives the caller a null result.
            AddCertificateRequestToCAResultDto resultDto = null;

            writeLog("Производится генерация ключей на смарт-карте...");

            IntPtr hProv = IntPtr.Zero;
            IntPtr hKey = IntPtr.Zero;

            // Names only the reader with a trailing backslash and no container part, e.g.
            // \\.\Reader 0\ for reader "Reader 0"; with CRYPT_NEWKEYSET the provider then chooses
            // the container name, which is read back below.
            string containerName = "\\\\.\\" + cardReader + "\\";

            try
            {
                if (!NativeMethods.CryptAcquireContext(ref hProv, containerName, PROVIDER_NAME, NativeMethods.ProviderType.PROV_RSA_FULL, NativeMethods.ContextFlags.CRYPT_NEWKEYSET))
                {
                    Win32Exception ex = new Win32Exception();

                    // The native error code is printed as eight hex digits, e.g. code 5 becomes
                    // 0x00000005; every native failure in this method uses the same format.
                    string error = $"CryptAcquireContext завершен с ошибкой 0x{ex.NativeErrorCode:X8}{"\n\tОписание : "}{ex.Message}";
                    writeLog(error);

                    throw ex;
                }

                // Room for a 1024-character container name; bufferSize passes that capacity in and
                // receives the length the provider actually wrote.
                StringBuilder sharedStringBuf = new StringBuilder(1024);

                uint bufferSize = (uint)sharedStringBuf.Capacity;

                if (!NativeMethods.CryptGetProvParam(hProv, NativeMethods.ProviderParamType.PP_CONTAINER, sharedStringBuf, ref bufferSize, 0))
                {
                    Win32Exception ex = new Win32Exception();

                    string error = $"CryptGetProvParam завершен с ошибкой 0x{ex.NativeErrorCode:X8}{"\n\tОписание : "}{ex.Message}";
                    writeLog(error);

                    throw ex;
                }

                // From here containerName holds the name the provider assigned rather than the
                // reader prefix; the CspParameters below and the container deletion in the second
                // catch both depend on it. The key requested next carries its length in the high
                // 16 bits of the flags argument: 2048 << 0x10 is 0x08000000, i.e. a 2048-bit RSA
                // exchange key.
                containerName = sharedStringBuf.ToString();

                // Создаем ключи для обмена
                // размер 2048 бит
                if (!NativeMethods.CryptGenKey(hProv, NativeMethods.KeySpec.AT_KEYEXCHANGE, 2048 << 0x10, ref hKey))
                {
                    Win32Exception ex = new Win32Exception();

                    string error = $"CryptGenKey завершен с ошибкой 0x{ex.NativeErrorCode:X8}{"\n\tОписание : "}{ex.Message}";
                    writeLog(error);

                    throw ex;
                }

                writeLog("Ключи успешно сгенерированы.");
            }
            catch (Exception ex)
            {
                // The key is destroyed before the context is released because the key handle
                // belongs to that provider context; a failed release is logged before an exception
                // is thrown.
                if (hKey != IntPtr.Zero)
                    if (!NativeMethods.CryptDestroyKey(hKey))
                    {
                        Win32Exception exKey = new Win32Exception();

                        string error = $"CryptDestroyKey завершен с ошибкой 0x{exKey.NativeErrorCode:X8}{"\n\tОписание : "}{exKey.Message}";
                        writeLog(error);

                        throw ex;
                    }

                if (hProv != IntPtr.Zero)
                    if (!NativeMethods.CryptReleaseContext(hProv, 0))
                    {
                        Win32Exception exCont = new Win32Exception();

                        string error = $"CryptReleaseContext завершен с ошибкой 0x{exCont.NativeErrorCode:X8}{"\n\tОписание : "}{exCont.Message}";
                        writeLog(error);

                        throw exCont;
                    }

                throw ex;
            }

            // Параметры доступа к смарт карте
            CspParameters param = new CspParameters((int)NativeMethods.ProviderType.PROV_RSA_FULL, PROVIDER_NAME, containerName);

            // UseExistingKey makes the RSA provider open the key just generated and fail, rather
            // than silently create a fresh key, if the container holds none.
            param.Flags = CspProviderFlags.UseExistingKey;

            // The provider object holds the card's private key; it is disposed at the end of this
            // block, after any container deletion in the catch below.
            using (RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider(param))
            {
                // Создаем запрос на сертификат
                // и отправляем запрос на CA
                try
                {
                    writeLog("Создание запроса на сертификат...");

                    // The request is signed on the card with the new private key, and the PEM text
                    // is stored on certificateDto so the delegate can send it.
                    certificateDto.CSR = CreateCSR(rsaProvider, subjectDto.SubjectName);

                    writeLog("Запрос на сертификат успешно создан.");

                    writeLog("Отправка запроса на сертификат на сервер CA...");

                    // The delegate receives both DTOs and returns the CA's result; its RequestId
                    // is copied back onto certificateDto.
                    resultDto = await addCertificateRequestToCA(subjectDto, certificateDto);

                    certificateDto.RequestId = resultDto.RequestId;

                    // A RequestId of zero or below counts as a failed submission, so it takes the
                    // same catch path as a thrown error, including deletion of the new container.
                    if (certificateDto.RequestId > 0)
                        writeLog($"Запрос на сертификат успешно добавлен в CA, ID запроса = {certificateDto.RequestId}");
                    else
                        throw new Exception("Получено значение RequestId = 0");
                }
                catch (Exception ex)
                {
                    // The error is logged and shown to the user but not rethrown, so the caller
                    // sees either a null result or one whose RequestId is not positive.
                    string error = "Ошибка при отправке запроса на сертификат на сервер CA: " + ex.GetAllErrorMessages();

                    writeLog(error);
                    Utils.MessageBoxError(error);

                    // Deletion is attempted only for a non-empty name; CRYPT_DELETEKEYSET removes
                    // the whole container with its key pair, undoing the generation step so no key
                    // without a request stays on the card.
                    if (containerName.Length > 0)
                    {
                        writeLog("Отмена записи пары ключей на смарт-карту ...");

                        NativeMethods.CryptAcquireContext(ref hProv, containerName, PROVIDER_NAME, NativeMethods.ProviderType.PROV_RSA_FULL, NativeMethods.ContextFlags.CRYPT_DELETEKEYSET);

                        writeLog("Отмена записи пары ключей на смарт-карту выполнена.");

                        NativeMethods.CryptReleaseContext(hProv, 0);
                    }
                }
            }

            return resultDto;
        }
        /// <summary>
        /// Builds a PKCS#10 request for subjectName, a distinguished-name string such as "CN=Test,
        /// O=Org", signed with rsaProvider's key using SHA-512 and PKCS#1 v1.5 padding. Returns it
        /// as PEM text: the DER bytes are Base64-encoded and cut into 64-character lines between
        /// BEGIN and END CERTIFICATE REQUEST markers, each line ended by AppendLine.
        /// </summary>
        public static string CreateCSR(RSACryptoServiceProvider rsaProvider, string subjectName)
        {
            string CSR;

            // Создаем запрос
            CertificateRequest certRequest = new CertificateRequest(subjectName, rsaProvider, HashAlgorithmName.SHA512, RSASignaturePadding.Pkcs1);

            // CreateSigningRequest returns DER bytes; the request carries no extensions because
            // none are added to certRequest.
            byte[] reqBytes = certRequest.CreateSigningRequest();

            StringBuilder builder = new StringBuilder();

            builder.AppendLine("-----BEGIN CERTIFICATE REQUEST-----");

            string base64 = Convert.ToBase64String(reqBytes);
            for (int offset = 0; offset < base64.Length; offset += 64)
            {
                // Min keeps the last line short instead of reading past the end: a 1000-character
                // Base64 string gives 15 lines of 64 (960 characters) and a final line of 40.
                int length = Math.Min(64, base64.Length - offset);
                builder.AppendLine(base64.Substring(offset, length));
            }

            builder.AppendLine("-----END CERTIFICATE REQUEST-----");

            CSR = builder.ToString();

            return CSR;
        }
        /// <summary>
        /// Maps each key container on cardReader to the certificate in the CurrentUser My store
        /// that has a private key and whose RSA public key matches the container's key. The result
        /// therefore holds at most one certificate per container, and nothing for containers
        /// without a match. With writeLog given, a failure in the store or in container enumeration
        /// is logged and the certificates found so far are returned. With writeLog null, the
        /// failure is thrown as a new Exception carrying the same text.
        /// </summary>
        public static List<X509Certificate2> GetCertificates(string cardReader, WriteLogAction writeLog = null)
        {
            List<X509Certificate2> lstCert = new List<X509Certificate2>();

            X509Store storeUser = null;

            try
            {
                // Хранилище сертфикатов "Моё"
                storeUser = new X509Store(StoreName.My, StoreLocation.CurrentUser);

                // OpenExistingOnly makes Open fail rather than create the store if it does not
                // exist; that failure reaches the outer catch.
                storeUser.Open(OpenFlags.OpenExistingOnly);

                // На каждой смарт-карте, считывателе (кроме пустых) хранится один ключевой контейнер, но быть может несколько
                // поэтому при перечислении ключей, вначале находим все ключевые контейнеры на карте, например:
                // \\.\Aktiv Rutoken ECP 0\{bc9b5dee-671b-45ad-9d21-fae0420754d7}
                // \\.\Aktiv Rutoken ECP 0\{bc9b5dee-671b-45ad-9d21-fae0420754d8}
                foreach (string containerName in GetKeyContainers(cardReader))
                {
                    // Container names from GetKeyContainers are passed to the provider as they
                    // were enumerated.
                    CspParameters param = new CspParameters((int)NativeMethods.ProviderType.PROV_RSA_FULL, PROVIDER_NAME, containerName);

                    param.Flags = CspProviderFlags.UseExistingKey;

                    string publicKeyXml = null;

                    // A container whose key cannot be opened is skipped silently, and a certificate
                    // without an RSA key is passed over, so that one bad entry does not abort the
                    // whole listing.
                    try
                    {
                        // определить публичный ключ, связанный с контейнером
                        using (RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider(param))
                        {
                            // ToXmlString(false) exports only the modulus and exponent, so two
                            // keys compare equal as strings exactly when their public parts match;
                            // the provider is disposed before the store is scanned.
                            publicKeyXml = rsaProvider.ToXmlString(false);
                        }

                        // Найти сертификат, соответствующий публичному ключу
                        foreach (X509Certificate2 cert in storeUser.Certificates)
                        {
                            // если публичные ключи совпадают и у сертификата есть секретный ключ
                            if (cert.GetRSAPublicKey()?.ToXmlString(false) == publicKeyXml && cert.HasPrivateKey)
                            {
                                // Only the first matching certificate is kept for each container;
                                // break stops the scan even if the store holds other certificates
                                // with the same key.
                                lstCert.Add(cert);

                                break;
                            }
                        }
                    }
                    catch (Exception) // публичный ключ не соответствуют ни одному сертификату в «личном» хранилище текущего пользователя
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures outside a single container, such as opening the store or enumerating
                // containers, land here; the message appends a hint about reader drivers.
                string error = "Ошибка чтения списка сертификатов смарт-карты(токена): " + ex.GetAllErrorMessages() + ". Возможно, отсутствуют драйвера устройства чтения смарт-карты(токена).";
                if (writeLog != null)
                {
                    writeLog(error);
                }
                else
                {
                    throw new Exception(error);
                }
            }
            finally
            {
                // The store is closed whether listing succeeded, failed and was logged, or failed
                // and was rethrown.
                if (storeUser != null)
                {
                    storeUser.Close();
                }
            }

            return lstCert;
        }
        /// <summary>
        /// Returns the first container name on cardReader whose exported RSA public key XML equals
        /// certPublicKeyXml, or null when none matches. The name is in the form PP_ENUMCONTAINERS
        /// yields, which WriteCertificateToSmartCard prefixes with the reader path. Containers
        /// whose key cannot be opened are skipped, but errors from enumerating containers or
        /// opening the store reach the caller.
        /// </summary>
        public static string FindContainerByPublicKey(string cardReader, string certPublicKeyXml)
        {
            X509Store storeUser = null;

            try
            {
                storeUser = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                storeUser.Open(OpenFlags.OpenExistingOnly);

                // На каждой смарт-карте, считывателе (кроме пустых) хранится один ключевой контейнер, но быть может несколько
                // поэтому при перечислении ключей, вначале находим все ключевые контейнеры на карте, например:
                // \\.\Aktiv Rutoken ECP 0\{bc9b5dee-671b-45ad-9d21-fae0420754d7}
                // \\.\Aktiv Rutoken ECP 0\{bc9b5dee-671b-45ad-9d21-fae0420754d8}
                foreach (string containerName in GetKeyContainers(cardReader))
                {
                    CspParameters param = new CspParameters((int)NativeMethods.ProviderType.PROV_RSA_FULL, PROVIDER_NAME, containerName);

                    param.Flags = CspProviderFlags.UseExistingKey;

                    try
                    {
                        using (RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider(param))
                        {
                            // если публичные ключи совпадают то возвращаем containerName
                            if (rsaProvider.ToXmlString(false) == certPublicKeyXml)
                            {
                                // Returning inside using disposes the provider, and the finally
                                // below closes the store before the name reaches the caller.
                                return containerName;
                            }
                        }
                    }
                    catch (Exception) // ключ контейнера недоступен
                    {
                    }
                }
            }
            finally
            {
                if (storeUser != null)
                    storeUser.Close();
            }

            // Reached when no container's public key matches, including when the reader has no
            // containers.
            return null;
        }
        /// <summary>
        /// Lists the key-container names on cardReader through PP_ENUMCONTAINERS on a verify-only
        /// context, which needs no access to a private key. Any CryptoAPI failure other than the
        /// normal end-of-list code is thrown as a Win32Exception built from the last Win32 error.
        /// </summary>
        private static List<string> GetKeyContainers(string cardReader)
        {
            List<string> lstKeys = new List<string>();

            IntPtr hProv = IntPtr.Zero;

            try
            {
                //  Считываемый контейнер (ключа) описан как \\.\Считыватель\Идентификатор_ключа
                //  напрмер \\.\Aktiv Rutoken ECP 0\bc9b5dee-671b-45ad-9d21-fae0420754d7

                string containerName = "\\\\.\\" + cardReader + "\\";

                //  Получаем хендл провайдера Microsoft Base Smart Card Crypto Provider с указанием ридера
                if (!NativeMethods.CryptAcquireContext(ref hProv, containerName, PROVIDER_NAME, NativeMethods.ProviderType.PROV_RSA_FULL, NativeMethods.ContextFlags.CRYPT_VERIFYCONTEXT))
                    throw new Win32Exception(Marshal.GetLastWin32Error());

                // With a null buffer and CRYPT_FIRST, the provider writes the buffer size needed
                // for container names into save instead of returning a name.
                uint save = 0;

                // Получем размер буфера для названия очередного контейнера из списка контейнеров на считывателе (вызов CryptGetProvParam без буфера вернет размер)
                if (!NativeMethods.CryptGetProvParam(hProv, NativeMethods.ProviderParamType.PP_ENUMCONTAINERS, null, ref save, (uint)(NativeMethods.ContextFlags.CRYPT_FIRST)))
                    throw new Win32Exception(Marshal.GetLastWin32Error());

                // One extra character is reserved beyond the reported size; save is passed by
                // reference again below, so each enumeration call can update it with the length of
                // the name just returned.
                StringBuilder sbContainer = new StringBuilder((int)save + 1);

                // The first call in the loop must use CRYPT_FIRST to start enumeration; later
                // calls switch to CRYPT_NEXT, which is set only after a name has been added.
                NativeMethods.ContextFlags dwFlags = NativeMethods.ContextFlags.CRYPT_FIRST;

                //  Проходим по списку контейнеров - идентификаторов ключей
                while (NativeMethods.CryptGetProvParam(hProv, NativeMethods.ProviderParamType.PP_ENUMCONTAINERS, sbContainer, ref save, (uint)dwFlags))
                {
                    // The text is copied on each pass because the next call overwrites the same
                    // buffer.
                    string strContainer = sbContainer.ToString();

                    lstKeys.Add(strContainer);

                    dwFlags = NativeMethods.ContextFlags.CRYPT_NEXT;
                }

                // The loop ends when CryptGetProvParam returns false; only ERROR_NO_MORE_ITEMS
                // means the list was exhausted, and any other code is thrown.
                uint res = (uint)Marshal.GetLastWin32Error();
                if (res != NativeMethods.ERROR_NO_MORE_ITEMS)
                    throw new Win32Exception((int)res);
            }
            finally //  Освобождаем хендл провайдера
            {
                // Release runs on normal exit and on error alike; a failed release throws from
                // finally, and that exception replaces any error already in flight.
                if (hProv != IntPtr.Zero)
                {
                    if (!NativeMethods.CryptReleaseContext(hProv, 0))
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    hProv = IntPtr.Zero;
                }
            }

            return lstKeys;
        }
        /// <summary>
        /// Stores an issued certificate on the card next to its private key. It parses
        /// certificateBytes, finds the container whose public key matches the certificate, opens
        /// that container and sets KP_CERTIFICATE on its exchange key. Parse failures are only
        /// logged. A missing container is logged and shown as a warning. Native failures are thrown
        /// as Win32Exception after the finally block runs.
        /// </summary>
        public static void WriteCertificateToSmartCard(string cardReader, byte[] certificateBytes, WriteLogAction writeLog)
        {
            X509Certificate2 cert = null;
            // создаем объект сертификата из массива байт
            try
            {
                cert = new X509Certificate2(certificateBytes);
            }
            catch (Exception ex)
            {
                writeLog("Ошибка создания объекта сертификата из массива байт. Ошибка: " + ex.GetAllErrorMessages());
                // Bytes that cannot be parsed end the method quietly after logging; the caller
                // gets no exception.
                return;
            }

            // The certificate's public key is exported in the same modulus/exponent XML form that
            // FindContainerByPublicKey compares with each container's key.
            string publicKeyXml = cert.PublicKey.Key.ToXmlString(false);
            string containerName = FindContainerByPublicKey(cardReader, publicKeyXml);

            // если контейнер найден, то записываем в него сертификат
            if (!string.IsNullOrEmpty(containerName))
            {
                IntPtr hProv = IntPtr.Zero;
                IntPtr hKey = IntPtr.Zero;

                try
                {
                    // The enumerated name is short, so it is rebuilt into the fully qualified
                    // form; e.g. reader "R 0" and container "abc" give \\.\R 0\abc.
                    string container = "\\\\.\\" + cardReader + "\\" + containerName;

                    //  Получаем хендл провайдера Microsoft Base Smart Card Crypto Provider с указанием ридера и контейнера
                    if (!NativeMethods.CryptAcquireContext(ref hProv, container, PROVIDER_NAME, NativeMethods.ProviderType.PROV_RSA_FULL, NativeMethods.ContextFlags.CRYPT_DEFAULT_CONTAINER_OPTIONAL))
                        throw new Win32Exception(Marshal.GetLastWin32Error());

                    // AT_KEYEXCHANGE is the key spec CreateKeyPairAndCSR generates, so the
                    // certificate is attached to a key made by that method.
                    if (!NativeMethods.CryptGetUserKey(hProv, NativeMethods.KeySpec.AT_KEYEXCHANGE, ref hKey))
                        throw new Win32Exception(Marshal.GetLastWin32Error());

                    // KP_CERTIFICATE writes the DER bytes from cert.RawData to the card and binds
                    // them to this key.
                    if (!NativeMethods.CryptSetKeyParam(hKey, NativeMethods.KeyParameter.KP_CERTIFICATE, cert.RawData, 0))
                        throw new Win32Exception(Marshal.GetLastWin32Error());

                    writeLog("Сертификат успешно загружен на смарт-карту.");

                    Utils.MessageBoxInformation("Сертификат успешно загружен на смарт-карту.");
                }
                finally
                //  Освобождаем хендлы
                {
                    // Both handles are released in finally, so the key and context are closed even
                    // when a step above threw.
                    NativeMethods.CryptDestroyKey(hKey);
                    NativeMethods.CryptReleaseContext(hProv, 0);
                }
            }
            else
            {
                string error = "На смарт-карте не найден публичный ключ для данного сертификата.";
                writeLog(error);
                Utils.MessageBoxWarning(error);
            }
        }
        /// <summary>
        /// Builds the chain for certificateBytes and checks revocation online for every chain
        /// element except the root, at the current local time. Returns true when no chain-status
        /// text was collected. On failure, error receives each status message, trimmed, ended with
        /// a period and joined by newlines. Malformed bytes make the X509Certificate2 constructor
        /// throw to the caller, since nothing here catches that.
        /// </summary>
        public static bool IsCertificateValid(byte[] certificateBytes, out string error)
        {
            // создаем объект сертификата из массива байт
            X509Certificate2 cert = new X509Certificate2(certificateBytes);

            // Строим цепочку сертификатов, общий алгоритм:
            // - сертификат считается недействительным если не проверяется цепочка
            // - сертификат считается недействительным если хотя бы один из сертификатов цепочки отозван
            // (необходимо Интернет-соединение)
            // - сертификат считается недействительным если он не трастовый
            // - сертификат считается недействительным если срок действия сертификата меньше текущего времени

            X509Chain x509Chain = new X509Chain();

            // Включаем режим проверки сертификата
            // - X509RevocationFlag.ExcludeRoot проверяем все сертификаты в цепочке кроме корневого
            // - X509RevocationMode.Online проверка сертификата подразумевает скачку CRL
            // - Проверяем на текущую дату

            // Если цепочка не является действительной, в коллекции есть информация об ошибке.
            x509Chain.ChainPolicy.RevocationFlag = X509RevocationFlag.ExcludeRoot;

            x509Chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;

            x509Chain.ChainPolicy.VerificationTime = DateTime.Now;

            x509Chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 0, 0);

            // NoFlag means no class of chain problem is ignored, so any reported chain error makes
            // Build fail.
            x509Chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;

            // error starts empty so that a successful build returns true with an empty string
            // rather than null.
            error = string.Empty;
            StringBuilder strBld = new StringBuilder();
            if (x509Chain.Build(cert) == false)
            {
                // Проверка не пройдена

                foreach (X509ChainStatus x509ChainStatus in x509Chain.ChainStatus)
                {
                    string str = x509ChainStatus.StatusInformation.Trim();

                    // A period is added only to non-empty text that lacks one; e.g. "The
                    // certificate is revoked" becomes "The certificate is revoked.", while text
                    // already ending in a period stays as it is.
                    if (!string.IsNullOrEmpty(str) && !str.EndsWith("."))
                        str = str + ".";

                    strBld.Append(Environment.NewLine + str);
                }

                // Each message was prefixed with a newline and this Trim drops the leading one, so
                // two statuses give "A." newline "B.".
                error = strBld.ToString().Trim();
            }

            // The result follows from the collected text rather than directly from Build's return
            // value.
            return string.IsNullOrEmpty(error);
        }
        /// <summary>
        /// Identifies the token on cardReader by asking the first PKCS#11 module, then the second,
        /// for a serial number, and reports through tokenManufacturer which module to use. Every
        /// token-management method below calls this first to choose both its module and the slot
        /// serial it looks for.
        /// </summary>
        public static string GetCardSerialNumber(string cardReader, out TokenManufacturers tokenManufacturer)
        {
            // unknown remains only for a null or empty reader name; every other call ends with one
            // of the two manufacturers set.
            tokenManufacturer = TokenManufacturers.unknown;

            if (string.IsNullOrEmpty(cardReader))
                return null;

            string serialNumber = GetCardSerialNumberFeitian(cardReader);

            if (string.IsNullOrWhiteSpace(serialNumber))
            {
                // The second manufacturer is recorded whenever the first module gives no answer,
                // even if this call also returns null; callers then find no slot with that serial.
                serialNumber = GetCardSerialNumberMToken(cardReader);

                tokenManufacturer = TokenManufacturers.mToken;
            }
            else
                tokenManufacturer = TokenManufacturers.Feitian;

            return serialNumber;
        }
        /// <summary>
        /// Loads the first PKCS#11 module and returns the serial number of the token in the slot
        /// whose description equals cardReader, or null when no slot matches. Any exception,
        /// including failure to load the module, is logged through the static WriteLog delegate and
        /// turned into null, which GetCardSerialNumber reads as a cue to try the other module.
        /// </summary>
        public static string GetCardSerialNumberFeitian(string cardReader)
        {
            try
            {
                string moduleName = FEITIAN_LIBRARY_PATH;

                Net.Pkcs11Interop.HighLevelAPI.Pkcs11InteropFactories pkcs11InteropFactories = new Net.Pkcs11Interop.HighLevelAPI.Pkcs11InteropFactories();

                // The using block unloads the module on every exit, including the early return
                // from inside the loop.
                using (Net.Pkcs11Interop.HighLevelAPI.IPkcs11Library pkcs11Library = pkcs11InteropFactories.Pkcs11LibraryFactory.LoadPkcs11Library(pkcs11InteropFactories, moduleName, Net.Pkcs11Interop.Common.AppType.SingleThreaded))
                {
                    Net.Pkcs11Interop.HighLevelAPI.ILibraryInfo libraryInfo = pkcs11Library.GetInfo();

                    foreach (Net.Pkcs11Interop.HighLevelAPI.ISlot slot in pkcs11Library.GetSlotList(Net.Pkcs11Interop.Common.SlotsType.WithTokenPresent))
                    {
                        Net.Pkcs11Interop.HighLevelAPI.ISlotInfo slotInfo = slot.GetSlotInfo();

                        // Check if token is present in the slot
                        if (slotInfo.SlotFlags.TokenPresent)
                        {
                            Net.Pkcs11Interop.HighLevelAPI.ITokenInfo tokenInfo = slot.GetTokenInfo();

                            // Matching is an exact, case-sensitive comparison between the reader
                            // name and the slot description.
                            if (cardReader.Equals(slotInfo.SlotDescription))
                            {
                                return tokenInfo.SerialNumber;
                            }
                        }
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                WriteLog.Invoke("GetCardSerialNumberFeitian: " + ex.GetAllErrorMessages());
                return null;
            }
        }
        /// <summary>
        /// Loads the second PKCS#11 module and pairs a token with cardReader by the number at the
        /// end of both names, not by comparing the slot description directly. Errors are logged and
        /// give null, the same way as in the first-module lookup.
        /// </summary>
        public static string GetCardSerialNumberMToken(string cardReader)
        {
            try
            {
                string moduleName = LONGMAY_LIBRARY_PATH;

                Net.Pkcs11Interop.HighLevelAPI.Pkcs11InteropFactories pkcs11InteropFactories = new Net.Pkcs11Interop.HighLevelAPI.Pkcs11InteropFactories();

                using (Net.Pkcs11Interop.HighLevelAPI.IPkcs11Library pkcs11Library = pkcs11InteropFactories.Pkcs11LibraryFactory.LoadPkcs11Library(pkcs11InteropFactories, moduleName, Net.Pkcs11Interop.Common.AppType.SingleThreaded))
                {
                    Net.Pkcs11Interop.HighLevelAPI.ILibraryInfo libraryInfo = pkcs11Library.GetInfo();

                    foreach (Net.Pkcs11Interop.HighLevelAPI.ISlot slot in pkcs11Library.GetSlotList(Net.Pkcs11Interop.Common.SlotsType.WithTokenPresent))
                    {
                        Net.Pkcs11Interop.HighLevelAPI.ISlotInfo slotInfo = slot.GetSlotInfo();

                        // Check if token is present in the slot
                        if (slotInfo.SlotFlags.TokenPresent)
                        {
                            Net.Pkcs11Interop.HighLevelAPI.ITokenInfo tokenInfo = slot.GetTokenInfo();

                            // The description is rebuilt from the manufacturer ID, a fixed product
                            // text and the slot ID, with NUL padding removed, so that the same
                            // pattern can parse it; e.g. slot ID 1 makes it end in " 1".
                            string slotDescription = $"{tokenInfo.ManufacturerId} mToken CryptoIDE {tokenInfo.SlotId}".Replace("\0", "");

                            // The pattern must match the whole string: a fixed leading word, a
                            // fixed inner text somewhere after it, and a final run of digits after
                            // whitespace, which is captured as group 1.
                            var m1 = System.Text.RegularExpressions.Regex.Match(cardReader, @"\ALongmai\s.*CryptoID.*\s(\d+)\Z");
                            var m2 = System.Text.RegularExpressions.Regex.Match(slotDescription, @"\ALongmai\s.*CryptoID.*\s(\d+)\Z");
                            // Both names must match the pattern and their captured numbers must be
                            // equal as strings, so "... 0" pairs with "... 0", while "01" and "1"
                            // do not pair.
                            if (m1.Success && m2.Success && m1.Groups[1].Value == m2.Groups[1].Value)
                            {
                                return tokenInfo.SerialNumber;
                            }
                        }
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                WriteLog.Invoke("GetCardSerialNumberMToken: " + ex.GetAllErrorMessages());
                return null;
            }
        }
        /// <summary>
        /// Finds the reader whose card holds a certificate with the same serial number as cert. It
        /// runs GetCertificates on each reader in the order ListReaders returns them and returns
        /// the first hit. Returns null when no readers are listed, when none matches, and on any
        /// error, which is logged only if writeLog is given.
        /// </summary>
        public static string GetCertificateCardReaderName(X509Certificate2 cert, WriteLogAction writeLog)
        {
            try
            {
                string[] readerList = new CardNative().ListReaders();

                if (readerList == null)
                    return null;

                // With writeLog null, GetCertificates throws on a reader it cannot read and the
                // catch below ends the whole search; with writeLog set, that reader just
                // contributes no certificates and the loop goes on.
                foreach (string cardReader in readerList)
                    if (GetCertificates(cardReader, writeLog).FirstOrDefault(x => x.SerialNumber == cert.SerialNumber) != null)
                        return cardReader;

                return null;
            }
            catch (Exception ex)
            {
                if (writeLog != null)
                    writeLog($"Ошибка получения названия кард-ридера, содержащего сертификат SerialNumber={cert.SerialNumber}: {ex.GetAllErrorMessages()}");

                return null;
            }
        }
        /// <summary>
        /// Changes the normal user's PIN from oldPin to newPin on each present token whose serial
        /// number equals the one found for cardReader. The session is opened read-write without a
        /// login; under PKCS#11, C_SetPIN in such a public session acts on the normal user's PIN. A
        /// rejected PIN surfaces as an exception from Pkcs11Interop, and if no slot matches, the
        /// method returns having done nothing.
        /// </summary>
        public static void SetTokenPin(string cardReader, string oldPin, string newPin)
        {
            string serialNumber = GetCardSerialNumber(cardReader, out TokenManufacturers tokenManufacturer);

            string moduleName;

            // The manufacturer decides which PKCS#11 module is loaded; this switch repeats in each
            // token method below, and its default case is reached only for a null or empty
            // cardReader.
            switch (tokenManufacturer)
            {
                case TokenManufacturers.Feitian:
                    moduleName = FEITIAN_LIBRARY_PATH;
                    break;
                case TokenManufacturers.mToken:
                    moduleName = LONGMAY_LIBRARY_PATH;
                    break;
                default:
                    throw new Exception("Не удалось определить производителя токена. Операция смены PIN-кода не поддерживается.");
            }

            Net.Pkcs11Interop.HighLevelAPI.Pkcs11InteropFactories pkcs11InteropFactories = new Net.Pkcs11Interop.HighLevelAPI.Pkcs11InteropFactories();

            using (Net.Pkcs11Interop.HighLevelAPI.IPkcs11Library pkcs11Library = pkcs11InteropFactories.Pkcs11LibraryFactory.LoadPkcs11Library(pkcs11InteropFactories, moduleName, Net.Pkcs11Interop.Common.AppType.SingleThreaded))
            {
                Net.Pkcs11Interop.HighLevelAPI.ILibraryInfo libraryInfo = pkcs11Library.GetInfo();

                foreach (Net.Pkcs11Interop.HighLevelAPI.ISlot slot in pkcs11Library.GetSlotList(Net.Pkcs11Interop.Common.SlotsType.WithTokenPresent))
                {
                    // Check if token is present in the slot
                    if (slot.GetTokenInfo().SerialNumber == serialNumber)
                    {
                        // Open RW session
                        Net.Pkcs11Interop.HighLevelAPI.ISession session = slot.OpenSession(Net.Pkcs11Interop.Common.SessionType.ReadWrite);

                        try
                        {
                            session.SetPin(oldPin, newPin);
                        }
                        finally
                        {
                            // The session is closed in finally so that a rejected PIN does not
                            // leave it open; the module itself is unloaded by the using block.
                            session.CloseSession();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the label of the first present token whose serial matches the one found for
        /// cardReader, with NUL characters removed, or null when no slot matches.
        /// </summary>
        public static string GetTokenName(string cardReader)
        {
            string serialNumber = GetCardSerialNumber(cardReader, out TokenManufacturers tokenManufacturer);

            string moduleName;

            switch (tokenManufacturer)
            {
                case TokenManufacturers.Feitian:
                    moduleName = FEITIAN_LIBRARY_PATH;
                    break;
                case TokenManufacturers.mToken:
                    moduleName = LONGMAY_LIBRARY_PATH;
                    break;
                default:
                    throw new Exception("Не удалось определить производителя токена. Операция смены PIN-кода не поддерживается.");
            }

            Net.Pkcs11Interop.HighLevelAPI.Pkcs11InteropFactories pkcs11InteropFactories = new Net.Pkcs11Interop.HighLevelAPI.Pkcs11InteropFactories();

            using (Net.Pkcs11Interop.HighLevelAPI.IPkcs11Library pkcs11Library = pkcs11InteropFactories.Pkcs11LibraryFactory.LoadPkcs11Library(pkcs11InteropFactories, moduleName, Net.Pkcs11Interop.Common.AppType.SingleThreaded))
            {
                Net.Pkcs11Interop.HighLevelAPI.ILibraryInfo libraryInfo = pkcs11Library.GetInfo();

                foreach (Net.Pkcs11Interop.HighLevelAPI.ISlot slot in pkcs11Library.GetSlotList(Net.Pkcs11Interop.Common.SlotsType.WithTokenPresent))
                {
                    Net.Pkcs11Interop.HighLevelAPI.ITokenInfo tokenInfo = slot.GetTokenInfo();

                    // Check if token is present in the slot
                    if (tokenInfo.SerialNumber == serialNumber)
                    {
                        return tokenInfo.Label.Replace("\0", "");
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Writes tokenName as the CKA_LABEL of data objects on the matching token; it does not
        /// change the token label that GetTokenName reads. It opens a read-write session without a
        /// login and works from a fixed template of class, token, modifiable, application and value
        /// attributes.
        /// </summary>
        public static void SetTokenName(string cardReader, string tokenName)
        {
            string serialNumber = GetCardSerialNumber(cardReader, out TokenManufacturers tokenManufacturer);

            string moduleName;

            switch (tokenManufacturer)
            {
                case TokenManufacturers.Feitian:
                    moduleName = FEITIAN_LIBRARY_PATH;
                    break;
                case TokenManufacturers.mToken:
                    moduleName = LONGMAY_LIBRARY_PATH;
                    break;
                default:
                    throw new Exception("Не удалось определить производителя токена. Операция смены названия токена не поддерживается.");
            }

            Net.Pkcs11Interop.HighLevelAPI.Pkcs11InteropFactories pkcs11InteropFactories = new Net.Pkcs11Interop.HighLevelAPI.Pkcs11InteropFactories();

            using (Net.Pkcs11Interop.HighLevelAPI.IPkcs11Library pkcs11Library = pkcs11InteropFactories.Pkcs11LibraryFactory.LoadPkcs11Library(pkcs11InteropFactories, moduleName, Net.Pkcs11Interop.Common.AppType.SingleThreaded))
            {
                Net.Pkcs11Interop.HighLevelAPI.ILibraryInfo libraryInfo = pkcs11Library.GetInfo();

                foreach (Net.Pkcs11Interop.HighLevelAPI.ISlot slot in pkcs11Library.GetSlotList(Net.Pkcs11Interop.Common.SlotsType.WithTokenPresent))
                {
                    // Check if token is present in the slot
                    if (slot.GetTokenInfo().SerialNumber == serialNumber)
                    {
                        // Open RW session
                        Net.Pkcs11Interop.HighLevelAPI.ISession session = slot.OpenSession(Net.Pkcs11Interop.Common.SessionType.ReadWrite);

                        try
                        {
                            // Пытаемся найти уже записанный лейбл в данных объектах

                            List<Net.Pkcs11Interop.HighLevelAPI.IObjectAttribute> objectAttributes = new List<Net.Pkcs11Interop.HighLevelAPI.IObjectAttribute>();

                            // Attributes specific to data object
                            objectAttributes.Add(session.Factories.ObjectAttributeFactory.Create(Net.Pkcs11Interop.Common.CKA.CKA_CLASS, Net.Pkcs11Interop.Common.CKO.CKO_DATA));  // Setup CKA_CLASS attribute - Class of data object
                            objectAttributes.Add(session.Factories.ObjectAttributeFactory.Create(Net.Pkcs11Interop.Common.CKA.CKA_TOKEN, true));                // Setup CKA_TOKEN attribute - Defined on token
                            objectAttributes.Add(session.Factories.ObjectAttributeFactory.Create(Net.Pkcs11Interop.Common.CKA.CKA_MODIFIABLE, true));           // Setup CKA_MODIFIABLE attribute - Object can be modified

                            // Attributes of data object
                            objectAttributes.Add(session.Factories.ObjectAttributeFactory.Create(Net.Pkcs11Interop.Common.CKA.CKA_APPLICATION, "TokenApplication")); // Setup CKA_APPLICATION attribute - Description of the managing application

                            // Default data object content
                            objectAttributes.Add(session.Factories.ObjectAttributeFactory.Create(Net.Pkcs11Interop.Common.CKA.CKA_VALUE, "Data object content"));    // Setup CKA_VALUE attribute - Value of the object (default empty)

                            // A data object is created from the template first, so the search
                            // below always finds at least this object.
                            Net.Pkcs11Interop.HighLevelAPI.IObjectHandle createdObject = session.CreateObject(objectAttributes);

                            // The search uses every template attribute, value included, so it
                            // returns the new object plus any older object that still holds the
                            // template's value.
                            List<Net.Pkcs11Interop.HighLevelAPI.IObjectHandle> foundObjects = session.FindAllObjects(objectAttributes);

                            if (foundObjects != null && foundObjects.Count > 0)
                            {
                                foreach (Net.Pkcs11Interop.HighLevelAPI.IObjectHandle foundObject in foundObjects)
                                {
                                    List<Net.Pkcs11Interop.HighLevelAPI.IObjectAttribute> objectLabelAttributes = new List<Net.Pkcs11Interop.HighLevelAPI.IObjectAttribute>();

                                    // Attributes common to storage objects
                                    objectLabelAttributes.Add(session.Factories.ObjectAttributeFactory.Create(Net.Pkcs11Interop.Common.CKA.CKA_LABEL, tokenName));       // Setup CKA_LABEL attribute - Description of the object (default empty)

                                    // Each found object gets the label and a replaced CKA_VALUE,
                                    // so an object updated here no longer has the template value
                                    // and is not found by later searches with this template.
                                    objectLabelAttributes.Add(session.Factories.ObjectAttributeFactory.Create(Net.Pkcs11Interop.Common.CKA.CKA_VALUE, "New data object content"));    // Setup CKA_VALUE attribute - Value of the object (default empty)

                                    session.SetAttributeValue(foundObject, objectLabelAttributes);
                                }
                            }

                            // The temporary object, which also received the label, is destroyed,
                            // so only objects that existed before this call keep the new label.
                            session.DestroyObject(createdObject);
                        }
                        finally
                        {
                            // CloseSession runs even when creating, searching or updating objects
                            // fails.
                            session.CloseSession();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reinitialises the matching token and then sets its PINs. The steps are InitToken with
        /// the current SO PIN and label, an SO login, a change of the SO PIN to newSoPIN, and a
        /// fresh user PIN through InitPin. Under PKCS#11, token initialisation destroys the objects
        /// on the token, so keys and certificates stored there are lost. The order matters: InitPin
        /// works only in an SO session, and SetPin acts on the SO PIN here because the SO is the
        /// one logged in.
        /// </summary>
        public static void ChangeTokenPINs(string cardReader, string oldSoPIN, string newSoPIN, string newUserPIN, string label)
        {
            // Получение серийного номера токена
            string serialNumber = GetCardSerialNumber(cardReader, out TokenManufacturers tokenManufacturer);

            // Same module selection as in SetTokenPin; an unidentified token stops the method
            // before anything on it is changed.
            string moduleName;

            switch (tokenManufacturer)
            {
                case TokenManufacturers.Feitian:
                    moduleName = FEITIAN_LIBRARY_PATH;
                    break;
                case TokenManufacturers.mToken:
                    moduleName = LONGMAY_LIBRARY_PATH;
                    break;
                default:
                    throw new Exception("Не удалось определить производителя токена. Операция не поддерживается.");
            }

            // Инициализация интерфейса
            Net.Pkcs11Interop.HighLevelAPI.Pkcs11InteropFactories pkcs11InteropFactories = new Net.Pkcs11Interop.HighLevelAPI.Pkcs11InteropFactories();

            // Открываем Pkcs11 библиотеку
            using (Net.Pkcs11Interop.HighLevelAPI.IPkcs11Library pkcs11Library = pkcs11InteropFactories.Pkcs11LibraryFactory.LoadPkcs11Library(pkcs11InteropFactories, moduleName, Net.Pkcs11Interop.Common.AppType.SingleThreaded))
            {
                // Only the library information call is made here; its result is not kept.
                pkcs11Library.GetInfo();

                // Получаем слоты токена
                foreach (Net.Pkcs11Interop.HighLevelAPI.ISlot slot in pkcs11Library.GetSlotList(Net.Pkcs11Interop.Common.SlotsType.WithTokenPresent))
                {
                    // Check if token is present in the slot
                    if (slot.GetTokenInfo().SerialNumber == serialNumber)
                    {
                        // Инициализируем токен по серийному номеру
                        slot.InitToken(oldSoPIN, label);

                        // The session is disposed by using after the finally block has logged out.
                        using (Net.Pkcs11Interop.HighLevelAPI.ISession session = slot.OpenSession(Net.Pkcs11Interop.Common.SessionType.ReadWrite))
                        {
                            try
                            {
                                // A logout is done first so that the SO login does not fail
                                // because a session is already logged in. The error that a module
                                // may raise when nobody is logged in is ignored.
                                try { session.Logout(); } catch (Net.Pkcs11Interop.Common.Pkcs11Exception e) when (e.RV == Net.Pkcs11Interop.Common.CKR.CKR_USER_NOT_LOGGED_IN) { }

                                // Входим в сесиию с PIN для СО
                                session.Login(Net.Pkcs11Interop.Common.CKU.CKU_SO, oldSoPIN);

                                // Меняем PIN для СО
                                session.SetPin(oldSoPIN, newSoPIN);

                                // Инициализируем PIN для пользователя
                                session.InitPin(newUserPIN);
                            }
                            finally
                            {
                                // Logging out in finally ends the SO session even when SetPin or
                                // InitPin fails; if Login itself failed, this call finds nobody
                                // logged in and may throw instead.
                                session.Logout();
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Verifies a PIN by logging in to the matching token, as SO when isSO is true and
        /// otherwise as the normal user, then logging out again. Success is signalled by returning
        /// normally; a wrong or blocked PIN shows up as the exception Login throws. If no slot
        /// matches, the method returns without checking anything.
        /// </summary>
        public static void CheckLogin(string cardReader, string PIN, bool isSO)
        {
            // Получение серийного номера токена
            string serialNumber = GetCardSerialNumber(cardReader, out TokenManufacturers tokenManufacturer);

            string moduleName;

            switch (tokenManufacturer)
            {
                case TokenManufacturers.Feitian:
                    moduleName = FEITIAN_LIBRARY_PATH;
                    break;
                case TokenManufacturers.mToken:
                    moduleName = LONGMAY_LIBRARY_PATH;
                    break;
                default:
                    throw new Exception("Не удалось определить производителя токена. Операция не поддерживается.");
            }

            // Инициализация интерфейса
            Net.Pkcs11Interop.HighLevelAPI.Pkcs11InteropFactories pkcs11InteropFactories = new Net.Pkcs11Interop.HighLevelAPI.Pkcs11InteropFactories();

            // Открываем Pkcs11 библиотеку
            using (Net.Pkcs11Interop.HighLevelAPI.IPkcs11Library pkcs11Library = pkcs11InteropFactories.Pkcs11LibraryFactory.LoadPkcs11Library(pkcs11InteropFactories, moduleName, Net.Pkcs11Interop.Common.AppType.SingleThreaded))
            {
                pkcs11Library.GetInfo();

                // Получаем слоты токена
                foreach (Net.Pkcs11Interop.HighLevelAPI.ISlot slot in pkcs11Library.GetSlotList(Net.Pkcs11Interop.Common.SlotsType.WithTokenPresent))
                {
                    // Check if token is present in the slot
                    if (slot.GetTokenInfo().SerialNumber == serialNumber)
                    {
                        using (Net.Pkcs11Interop.HighLevelAPI.ISession session = slot.OpenSession(Net.Pkcs11Interop.Common.SessionType.ReadWrite))
                        {
                            // isSO selects the PKCS#11 user type, so the same PIN string is
                            // checked against the SO PIN or the user PIN.
                            Net.Pkcs11Interop.Common.CKU cku = isSO ? Net.Pkcs11Interop.Common.CKU.CKU_SO : Net.Pkcs11Interop.Common.CKU.CKU_USER;

                            // Входим в сессию с указанным PIN
                            session.Login(cku, PIN);

                            // Logout follows only a successful Login; a failed Login throws past
                            // it, and the using block still closes the session.
                            session.Logout();
                        }
                    }
                }
            }
        }
    }
}
