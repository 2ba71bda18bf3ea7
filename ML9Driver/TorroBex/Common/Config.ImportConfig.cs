using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json;

namespace TorroBex.Common
{
    public partial class Config
    {
        /// <summary>
        /// Runs the load on a worker task but blocks the caller until it finishes, so the settings
        /// are set before this returns.
        /// </summary>
        public static bool ReadConfig(string path,string file)
        {
            Task<bool> task = Task.Run(() =>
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
            // Result rethrows any failure from the task wrapped in an AggregateException.
            return task.Result;
        }
    }
}
