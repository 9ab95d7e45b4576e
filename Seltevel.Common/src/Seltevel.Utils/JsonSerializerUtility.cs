namespace Seltevel.Utils
{
    using Newtonsoft.Json;

    public class JsonSerializerUtility : IJsonSerializerUtility
    {
        public string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
