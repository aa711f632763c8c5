/*
 * Checks where each configuration loader takes its settings from, using real files. The plug-in
 * config is read from its own XML file, a config.json or a base XML beside the plug-in assembly,
 * or built-in defaults, and the tests assert the order in which these win. The SailPlay config is
 * built from the saved plug-in config until it has its own file. A cashback config saved without a
 * token is expected to come back with a different server. The delivery config reads its token from
 * a JSON file in the configs directory. ConfigsDirectory comes from PluginTest, and several tests
 * delete the files they rely on before loading, because those files can be left behind by other
 * tests.
 */
using Clients.MtsCashback.Models;
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Helpers.Config;
using Plugin.SailPlay.App.Models;
using System.IO;
using Xunit;

namespace Plugin.SailPlay.Tests
{
    /// <summary>
    /// The configuration files: own file, older and base files beside the plug-in, defaults.
    /// </summary>
    public class ConfigLoaderTests : PluginTest
    {
        /// <summary>
        /// The assembly's folder, where the older config.json and the base XML are looked for.
        /// </summary>
        private static readonly string PluginDirectory = Path.GetDirectoryName(typeof(PluginConfig).Assembly.Location);

        [Fact]
        public void PluginConfig_ComesFromOwnFile_ThenOldJson_ThenBaseXml_ThenDefault()
        {
            var ownFile = Path.Combine(ConfigsDirectory, "sail_play_plugin_config.xml");
            var oldJson = Path.Combine(PluginDirectory, "config.json");
            var baseXml = Path.Combine(PluginDirectory, "base.sail_play_plugin_config.xml");
            try
            {
                File.WriteAllText(oldJson, new PluginConfig { UpdateServer = "json" }.ToJson());
                File.WriteAllText(baseXml, new PluginConfig { UpdateServer = "base" }.ToXml());

                // With config.json present its value wins, even if an own file is left over from
                // earlier runs.
                Assert.Equal("json", new PluginConfigLoader().Load().UpdateServer);
                File.Delete(oldJson);
                // The value is still "json" after the JSON file is gone, so the previous Load is
                // expected to have written those values into the own file.
                Assert.Equal("json", new PluginConfigLoader().Load().UpdateServer);
                File.Delete(ownFile);
                // Once the own file is removed, the base XML comes next. This Load writes the own
                // file again, which is why the next line deletes it a second time.
                Assert.Equal("base", new PluginConfigLoader().Load().UpdateServer);
                File.Delete(ownFile);
                File.Delete(baseXml);
                // With no file left, the defaults are loaded, and the assert after this one
                // expects them to be saved as the own file.
                Assert.Equal(PluginConfig.Default.UpdateServer, new PluginConfigLoader().Load().UpdateServer);
                Assert.True(File.Exists(ownFile));
            }
            finally
            {
                // Deleting these in finally stops the json and base files from steering other
                // tests' loads. File.Delete does not throw when a file is already gone.
                File.Delete(oldJson);
                File.Delete(baseXml);
            }
        }

        [Fact]
        public void SailPlayConfig_IsMadeFromThePluginConfig_UntilItHasItsOwnFile()
        {
            // Removing the SailPlay file makes the loader build the config from the plug-in config
            // that is saved next.
            File.Delete(Path.Combine(ConfigsDirectory, "sail_play_config.xml"));
            // The numeric plug-in settings (PinCode 1234, department id 5 and key 6) are expected
            // back as the strings "1234", "5" and "6".
            new PluginConfigLoader().Save(new PluginConfig { SailPlayServer = "https://sailplay.test", PinCode = 1234, StoreDepartmentId = 5, StoreDepartmentKey = 6 });

            var config = new SailPlayConfigLoader().Load();

            Assert.Equal("https://sailplay.test", config.Server);
            Assert.Equal("1234", config.PinCode);
            Assert.Equal("5", config.StoreDepartmentId);
            Assert.Equal("6", config.StoreDepartmentKey);
            // The built config is expected to be written as the SailPlay file, so later loads read
            // that file instead.
            Assert.True(File.Exists(Path.Combine(ConfigsDirectory, "sail_play_config.xml")));
        }

        [Fact]
        public void MtsConfigs_WithoutToken_FallBack()
        {
            // This config is saved with only a server and no token, and on load it is expected to
            // be replaced by one whose server is the fixed cashback address below.
            File.Delete(Path.Combine(ConfigsDirectory, "mts_config.xml"));
            new MtsCashbackConfigLoader().Save(new MtsCashbackConfig { Server = "https://cashback.test" });

            Assert.Equal("https://freecom-app.mts.ru/i/certificateservice", new MtsCashbackConfigLoader().Load().Server);
            // The config from the MTS loader is expected to have no token either.
            Assert.True(string.IsNullOrEmpty(new MtsConfigLoader().Load().AuthorizationToken));
        }

        [Fact]
        public void DeliveryConfig_ComesFromTheCofixJsonFile_WhenTheTerminalGroupHasNoToken()
        {
            // The first load is expected to give no access token. Once cofix_config.json is
            // written to the configs directory, the token is expected to come from that file.
            Assert.Null(new CofixClientConfigLoader().Load().AccessToken);

            File.WriteAllText(Path.Combine(ConfigsDirectory, "cofix_config.json"), "{\"AccessToken\":\"token\",\"ApiUrl\":\"http://localhost:1\"}");

            Assert.Equal("token", new CofixClientConfigLoader().Load().AccessToken);
        }
    }
}
