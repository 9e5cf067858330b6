/*
 * Empty Zigbee request class with no members; Json.NET serializes an instance as {}.
 */
using Newtonsoft.Json;

namespace ComFunction.ZigbeeCom
{
    public class BaseReq
    {
    }
}
