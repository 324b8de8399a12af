using Newtonsoft.Json;

namespace BrataRen.Framework.Util
{
    /// <summary>
    /// The framework's JSON helper: serializes objects and reads them back, enums as numbers,
    /// constructors with parameters and null slots of arrays included.
    /// </summary>
    public static class Json
    {
        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
