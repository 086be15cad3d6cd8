namespace CYInterface_DZFP_LANVOVIO.Data
{
    /// <summary>
    /// 应答基类
    /// </summary>
    public class BaseResponse
    {
        /// <summary>
        /// 通信状态码
        /// </summary>
        public int return_code;

        /// <summary>
        /// 通信返回信息
        /// </summary>
        public string return_msg;

        /// <summary>
        /// 错误代码
        /// </summary>
        private string error_code;

        /// <summary>
        /// Error_code and Error_msg are properties while the other members are fields. Both are
        /// serialized, and the JSON names follow the property names.
        /// </summary>
        public string Error_code
        {
            get { return error_code; }
            set { error_code = value; }
        }

        /// <summary>
        /// 错误代码描述
        /// </summary>
        private string error_msg;

        public string Error_msg
        {
            get { return error_msg; }
            set { error_msg = value; }
        }



        /// <summary>
        /// 签名数据
        /// </summary>
        public string sign;
    }
}
