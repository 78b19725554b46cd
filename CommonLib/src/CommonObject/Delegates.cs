using System.Threading.Tasks;
using CommonLib.Dto;
using CommonLib.Dto.Result;

namespace CommonLib.CommonObject
{
    /// <summary>
    /// isImportant and isClosingApp default to false, so callers may pass the message alone.
    /// </summary>
    public delegate void WriteLogAction(string msg, bool isImportant = false, bool isClosingApp = false);

    public delegate Task<AddCertificateRequestToCAResultDto> AddCertificateRequestToCA(SubjectDto subjectDto, CertificateDto certificateDto);
}
