// Stand-in for the maker's shared library CommonService: JSON on Newtonsoft.Json.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CommonService.Utils.Common
{
    public class JsonHelper
    {
        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// retain true keeps only the listed JSON names, false leaves them out.
        /// </summary>
        public static string ToJson(object obj, bool retain, string[] props)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new PropsResolver(retain, props) };
            return JsonConvert.SerializeObject(obj, settings);
        }

        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        private class PropsResolver : DefaultContractResolver
        {
            private readonly bool retain;
            private readonly string[] props;

            public PropsResolver(bool retain, string[] props)
            {
                this.retain = retain;
                this.props = props;
            }

            protected override IList<JsonProperty> CreateProperties(System.Type type, MemberSerialization memberSerialization)
            {
                return base.CreateProperties(type, memberSerialization).Where(p => props.Contains(p.PropertyName) == retain).ToList();
            }
        }
    }
}
