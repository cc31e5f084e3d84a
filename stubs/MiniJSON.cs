// Stand-in for MiniJSON (outside code): only Json.Encode, which WebBattle.cs calls.
// It hands the work on to System.Text.Json.
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        public static string Encode(object obj)
        {
            return JsonSerializer.Serialize(obj, obj == null ? typeof(object) : obj.GetType());
        }
    }
}
