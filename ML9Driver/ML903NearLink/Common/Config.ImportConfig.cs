using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace ML903NearLink.Common
{
	 public partial class Config
    {
        public static bool ReadConfig(string path, string file)
        {
            Task<bool> ssd = Task.Run(() =>
            {
                object dfds = GetJson(path);
                // The imported settings are written to their profile; the active profile's
                // settings stay in memory.
                object active = user;
                user = dfds;
                SaveParam(file, "");
                user = active;
                return true;
            });
            // Blocks the caller until the task ends; a failure surfaces as an AggregateException,
            // otherwise the result is always true.
            return ssd.Result;
            
        }
    }
}
