/*
 * Two message kinds; Default is zero, so an unset value reads as Default.
 */
namespace DebugHelper.Model {
	public enum BarMsgType {
		Default = 0,
		Error = 1
	}
}
