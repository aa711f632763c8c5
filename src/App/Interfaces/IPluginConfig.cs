/*
 * Run-time plugin settings: feature switches, extended logging, a pin code, server addresses and
 * store department identifiers. Both MTS switches are forced off outside ru-RU.
 */
namespace Plugin.SailPlay.App.Interfaces
{
	public interface IPluginConfig
	{
		bool EnabledBonusWriteOff { get; set; }
		bool EnabledChequeProcessor { get; set; }
		bool EnabledMtsPremium { get; set; }
		bool EnabledMtsCashback { get; set; }
		bool IsEnabledExtendedLogging { get; set; }
		int PinCode { get; set; }
		string SailPlayServer { get; set; }
		int StoreDepartmentId { get; set; }
		int StoreDepartmentKey { get; set; }
		string UpdateServer { get; set; }
	}
}
