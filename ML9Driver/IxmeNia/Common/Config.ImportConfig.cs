using System.Threading.Tasks;

namespace IxmeNia.Common
{
    public partial class Config
    {
        public static bool ReadConfig(string path, string file)
        {
            var task = Task.Run(() =>
            {
                object obj = GetJson(path);
                // The imported settings are written to their profile; the active profile's
                // settings stay in memory.
                object active = user;
                user = obj;
                SaveParam(file, "");
                user = active;
                return true;
            });
            // Blocks the caller until the task finishes; any exception inside surfaces here as an
            // AggregateException.
            return task.Result;
        }
    }
}
