/*
 * Three-state access outcome: none, success or failure.
 */
namespace Plugin.SailPlay.App.Wpf.Enums
{
	public enum AccessStatus
	{
		None,
		Success,
		Fail
	}
}
