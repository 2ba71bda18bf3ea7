using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorroBex.Common
{
    public static partial class JsonData
    {
    }
}
