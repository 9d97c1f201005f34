/*
 * Certificate reply adding a return code; CertificateInfo holds one certificate string.
 */
namespace GardeLor.Data
{
    public class R_GetCertificate:BaseResponse
    {
        public int code;// 返回码
    }

    public class CertificateInfo
    {
        public string certificate;//授权证书的序列号(连连序列号)
    }
}
