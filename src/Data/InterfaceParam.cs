/*
 * Holds one POS_INTERFACE row as filled by PosDBProc.GetInterfaceParam. Each property is a plain
 * get/set over its private field, with no checks.
 */
namespace GardeLor.Data
{
    /// <summary>
    /// 接口表实体类
    /// </summary>
    public class InterfaceParam
    {
        /// <summary>
        /// Id is set from the parsed lookup id. All other fields are read from the columns of the
        /// same name through DbUtils.GetString.
        /// </summary>
        private int id;
        private string name;
        private string url;
        private string appkey;
        private string appsecret;
        /// <summary>
        /// VAL1 to VAL4 are copied as strings with no meaning assigned to them here.
        /// </summary>
        private string val1;
        private string val2;
        private string val3;
        private string val4;
        public int Id
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public string Url
        {
            get
            {
                return url;
            }

            set
            {
                url = value;
            }
        }

        public string Appkey
        {
            get
            {
                return appkey;
            }

            set
            {
                appkey = value;
            }
        }

        public string Appsecret
        {
            get
            {
                return appsecret;
            }

            set
            {
                appsecret = value;
            }
        }

        public string Val1
        {
            get
            {
                return val1;
            }

            set
            {
                val1 = value;
            }
        }

        public string Val2
        {
            get
            {
                return val2;
            }

            set
            {
                val2 = value;
            }
        }

        public string Val3
        {
            get
            {
                return val3;
            }

            set
            {
                val3 = value;
            }
        }

        public string Val4
        {
            get
            {
                return val4;
            }

            set
            {
                val4 = value;
            }
        }
    }
}
