using System.ComponentModel;

namespace CommonLib.Enums
{
    public enum TokenManufacturers
    {
        /// <summary>
        /// First member, so a default or unset value reads unknown.
        /// </summary>
        unknown,
        Feitian,
        mToken
    }

    public enum PrivateKeyDeviceTypes
    {
        /// <summary>
        /// Starts at 1, so the default 0 names no device type.
        /// </summary>
        SmartCard = 1
    }

    /// <summary>
    /// The values are the ones the certificate grid's status column shows.
    /// </summary>
    public enum CertificateClientStatuses
    {
        /// <summary>
        /// Starts at 1, so the default 0 names no status.
        /// </summary>
        InProcess = 1,
        Rejected = 2,
        Revoke = 3,
        Valid = 4,
        Pause = 5,
        InProcessForResume = 6
    }

    public enum CertificateStatuses
    {
        /// <summary>
        /// Value 0, so an empty response from CheckIsValidCertificate reads NotDetermined.
        /// </summary>
        NotDetermined,
        Error,
        Revoked,
        Valid,
        Expired,
        Pending
    }

    /// <summary>
    /// The reason codes of RFC 5280.
    /// </summary>
    public enum RevocationReasons
    {
        [Description("Причина не указана")]
        Unspecified = 0,
        [Description("Компрометация ключа")]
        KeyCompromise = 1,
        /// <summary>
        /// The numbers are fixed codes, not an order: 2 has no member, so AffiliationChanged stays
        /// 3.
        /// </summary>
        [Description("Изменение сведений о владельце")]
        AffiliationChanged = 3,
        [Description("Сертификат заменён")]
        Superseded = 4,
        [Description("Прекращение деятельности")]
        CessationOfOperation = 5,
        [Description("Приостановление действия")]
        CertificateHold = 6
    }

    public enum RevokeResumeActions
    {
        Revoke,
        Resume
    }

    public enum ReportsDocumentsTypes
    {
        /// <summary>
        /// The declared order sets the values 0 and 1 that the JSON carries; reordering changes the
        /// meaning of received data.
        /// </summary>
        [Description("Заявление на выдачу сертификата")]
        PKI_USER_WITH_REQ_1,
        [Description("Сертификат")]
        CertificateFromSR
    }
}
