/*
 * Empty base for request types: a public parameterless constructor and no data.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DebugHelper.Common.Model
{
    public class BaseReq
    {
        public BaseReq()
        {

        }
    }
}
