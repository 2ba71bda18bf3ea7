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
                user = obj;
                SaveParam(file, "");
                return true;
            });
            // Blocks the caller until the task finishes; any exception inside surfaces here as an
            // AggregateException.
            return task.Result;
        }
    }
}
