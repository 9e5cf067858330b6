/*
 * Empty WiFi request class with no members; Json.NET serializes an instance as {}.
 */
using Newtonsoft.Json;

namespace ComFunction.WiFiCom
{
    public class BaseReq
    {
    }
}
