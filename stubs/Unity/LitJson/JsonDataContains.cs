// Hand-on to NuGet LitJson 0.19.0: the game calls JsonData.Contains(key) (PKAiEngineManager), which
// 0.19.0 has only as an explicit IDictionary member.
using System.Collections;

namespace LitJson
{
    public static class JsonDataContains
    {
        public static bool Contains(this JsonData data, string key) => ((IDictionary)data).Contains(key);
    }
}
