namespace GardeLor.Data
{
    /// <summary>
    /// Common card-service reply. Callers read data as the payload.
    /// </summary>
    public class BaseResponse
    {
        public int errcode;//错误码
        public string errmsg;//处理失败原因
        public object data;//数据
        public string msg;//微服务处理结果描述
    }
}
