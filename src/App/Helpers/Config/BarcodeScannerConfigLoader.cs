/*
 * Points the shared config loader at the barcode scanner's base and local XML file names, and
 * supplies BarcodeScannerConfig.Default as its default config.
 */
namespace Plugin.SailPlay.App.Helpers.Config
{
    internal sealed class BarcodeScannerConfigLoader : BaseConfigLoader<BarcodeScannerConfig>
    {
        protected override string BaseConfigFileName => "base.barcode_scanner_config.xml";
        protected override string ConfigFileName => "barcode_scanner_config.xml";
        protected override BarcodeScannerConfig GetDefaultConfig() => BarcodeScannerConfig.Default;
    }
}
