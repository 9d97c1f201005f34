namespace GardeLor.Data
{
    /// <summary>
    /// Carries the API secret, so instances should be kept out of logs.
    /// </summary>
    public class P_GetCertificate
    {
        public string merchant_id;//商户ID
        public string secret;//API密钥
        public string sign;//签名
        public string url;//授权网站URL
    }
}
