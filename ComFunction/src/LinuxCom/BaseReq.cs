/*
 * Empty request body type, used when a command sends no data.
 */
namespace ComFunction.LinuxCom
{
    public class BaseReq
    {
    }
}
