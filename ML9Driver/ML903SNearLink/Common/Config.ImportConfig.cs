using System.Threading.Tasks;

namespace ML903SNearLink.Common
{
    public partial class Config
    {
        public static bool ReadConfig(string path, string file)
        {
            var bol = Task.Run(() =>
            {
                // The local shadows the static property, so the static is set explicitly below.
                var user = GetJson(path);
                // The imported settings are written to their profile; the active profile's
                // settings stay in memory.
                var active = Config.user;
                Config.user = user;
                SaveParam(file, "");
                Config.user = active;
                return true;
            });
            // Blocks the caller until the task finishes; an exception from GetJson or SaveParam
            // surfaces here wrapped in AggregateException.
            return bol.Result;
        }
    }
}
