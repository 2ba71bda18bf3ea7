using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace ML9MiniNearLink.Common
{
    public partial class Config
    {
        public static bool ReadConfig(string path, string file)
        {
            // Result blocks the calling thread until the task finishes.
            var result = Task.Run(() =>
            {
                object js = GetJson(path);
                // The imported settings are written to their profile; the active profile's
                // settings stay in memory.
                object active = user;
                user = js;
                SaveParam(file , "");
                user = active;
                return true;
            }).Result;
            // Only true can be returned; exceptions from GetJson or SaveParam surface as
            // AggregateException from Result.
            return result;
        }

    }
}
