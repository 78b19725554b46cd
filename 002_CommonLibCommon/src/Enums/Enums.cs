using System.ComponentModel;

namespace CommonLib.Enums
{
    public enum TokenManufacturers
    {
        unknown,
        Feitian,
        mToken
    }

    public enum PrivateKeyDeviceTypes
    {
        SmartCard = 1
    }

    /// <summary>
    /// The values are the ones the certificate grid's status column shows.
    /// </summary>
    public enum CertificateClientStatuses
    {
        InProcess = 1,
        Rejected = 2,
        Revoke = 3,
        Valid = 4,
        Pause = 5,
        InProcessForResume = 6
    }

    public enum CertificateStatuses
    {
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
        Unspecified = 0,
        KeyCompromise = 1,
        CACompromise = 2,
        AffiliationChanged = 3,
        Superseded = 4,
        CessationOfOperation = 5,
        CertificateHold = 6,
        RemoveFromCRL = 8,
        PrivilegeWithdrawn = 9,
        AACompromise = 10
    }

    public enum RevokeResumeActions
    {
        Revoke,
        Resume
    }

    public enum ReportsDocumentsTypes
    {
        [Description("Заявление на выдачу сертификата")]
        PKI_USER_WITH_REQ_1,
        [Description("Сертификат")]
        CertificateFromSR
    }
}
