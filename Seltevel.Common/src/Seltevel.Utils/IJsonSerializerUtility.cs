namespace Seltevel.Utils
{
    /// <summary>
    /// Reads and writes the JSON of the program's services.
    /// </summary>
    public interface IJsonSerializerUtility
    {
        string SerializeObject(object value);

        T DeserializeObject<T>(string json);
    }
}
