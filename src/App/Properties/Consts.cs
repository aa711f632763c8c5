/*
 * Fixed names and keys for the SailPlay discount and payment systems, plus the pin the DI module
 * uses to obtain iiko credentials.
 */
namespace Plugin.SailPlay
{
	public static class Consts
	{
		public const string SailPlayDiscountSystemKey = "sailplay discount";
		public const string SailPlayDiscountSystemName = "SailPlay discount";
		public const string SailPlaySystemKey = "sailplaypay";
		public const string SailPlaySystemName = "SailPlay Pay";
		public const string IikoUserPin = "<IIKO_USER_PIN>";
	}
}
