/*
 * Tests the custom action that counts fingerprint configurations. Each case writes subkeys under
 * the Global Configurations key of a throwaway registry, runs CustomActions.GlobalConfig against a
 * Session in a fresh AppDomain, and checks the count left in GCONFIG. A configuration matching
 * every value of Product is expected to be left out, and any other to be counted.
 */
using System;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using Xunit;

namespace GlobalConfig
{
    public class CustomActionsTests
    {
        private const string KeyPath = @"SYSTEM\CurrentControlSet\Services\WbioSrvc\Service Providers\Fingerprint\Global Configurations\";

        /// <summary>
        /// Names and values alternate, so each name sits at an even index with its value right
        /// after it.
        /// </summary>
        private static readonly object[] Product =
        {
            "DatabaseId", "6D30BE4B-22DA-48BE-A8FF-6E50E9042528",
            "EngineAdapterBinary", "vcsWBFEngineAdapter.dll",
            "SensorAdapterBinary", "winbiosensoradapter.dll",
            "SensorMode", 1,
            "StorageAdapterBinary", "winbiostorageadapter.dll",
            "SystemSensor", 1
        };

        private static readonly object[] Other =
        {
            "DatabaseId", "11111111-2222-3333-4444-555555555555",
            "EngineAdapterBinary", "otherEngineAdapter.dll",
            "SensorAdapterBinary", "winbiosensoradapter.dll",
            "SensorMode", 1,
            "StorageAdapterBinary", "winbiostorageadapter.dll",
            "SystemSensor", 1
        };

        // Puts the configurations in a registry of its own and runs the custom action in a fresh
        // AppDomain, as Windows Installer runs each call.
        private static string RunCustomAction(params object[][] configurations)
        {
            // The domain takes the same setup as the test domain so the test and GlobalConfig
            // assemblies load there; data goes in and out through SetData and GetData.
            var domain = AppDomain.CreateDomain("CustomAction", null, AppDomain.CurrentDomain.SetupInformation);
            var registry = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            try
            {
                domain.SetData("registry", registry);
                domain.SetData("configurations", configurations);
                domain.DoCallBack(CallCustomAction);
                return (string)domain.GetData("GCONFIG");
            }
            finally
            {
                AppDomain.Unload(domain);
                // A case may write no keys, so the folder is checked before it is deleted.
                if (Directory.Exists(registry))
                {
                    Directory.Delete(registry, true);
                }
            }
        }

        private static void CallCustomAction()
        {
            var domain = AppDomain.CurrentDomain;
            // Mono's file-based registry takes its root from MONO_REGISTRY_PATH, so this is set
            // before the first registry call in the domain to keep each case's keys apart.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", (string)domain.GetData("registry"));
            var configurations = (object[][])domain.GetData("configurations");
            for (int i = 0; i < configurations.Length; i++)
            {
                // All keys are made before any values so that the subkey name list is complete
                // when the loop below picks the i-th name.
                Registry.LocalMachine.CreateSubKey(KeyPath + "Config" + i).Close();
            }
            for (int i = 0; i < configurations.Length; i++)
            {
                // The i-th configuration goes to the i-th key in the order the custom action reads them.
                var name = Registry.LocalMachine.OpenSubKey(KeyPath).GetSubKeyNames()[i];
                using (var key = Registry.LocalMachine.OpenSubKey(KeyPath + name, true))
                {
                    for (int j = 0; j < configurations[i].Length; j += 2)
                    {
                        key.SetValue((string)configurations[i][j], configurations[i][j + 1]);
                    }
                }
            }
            var session = new Session();
            Assert.Equal(ActionResult.Success, CustomActions.GlobalConfig(session));
            domain.SetData("GCONFIG", session["GCONFIG"]);
        }

        [Fact]
        public void CountsConfigurationsThatAreNotTheProducts()
        {
            Assert.Equal("2", RunCustomAction(Other, Other));
        }

        [Fact]
        public void LeavesOutTheProductsOwnConfiguration()
        {
            Assert.Equal("0", RunCustomAction(Product));
        }

        [Fact]
        public void CountsTheConfigurationsAfterTheProductsOwn()
        {
            Assert.Equal("2", RunCustomAction(Product, Other, Other));
        }

        [Fact]
        public void CountsAConfigurationWithOneValueThatIsNotTheProducts()
        {
            var almost = (object[])Product.Clone();
            // Index 11 holds SystemSensor's value, so this copy differs from Product in that one
            // value; Clone leaves Product itself unchanged for the other cases.
            almost[11] = 0;
            Assert.Equal("1", RunCustomAction(almost));
        }

        [Fact]
        public void GivesZeroWithoutTheKey()
        {
            // With no configurations nothing is created under the key, and the action is still
            // expected to succeed with a count of 0.
            Assert.Equal("0", RunCustomAction());
        }
    }
}
