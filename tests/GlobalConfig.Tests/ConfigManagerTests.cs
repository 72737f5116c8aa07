/*
 * Tests the backup settings store by running each step in a fresh AppDomain whose base directory
 * is a temp folder. That folder holds copies of the test DLLs and, where a case writes it,
 * BackUpConfig.xml. Each step is a static delegate that calls ConfigManager.GetInstance in that
 * domain and leaves a string under the domain data "report". A new domain per step gives a new
 * instance, so a later Load sees only what an earlier step saved to the file.
 */
using System;
using System.IO;
using Xunit;

namespace GlobalConfig
{
    public class ConfigManagerTests : IDisposable
    {
        /// <summary>
        /// Frequency is left as {0} so each case can choose it; the other values are what the Load
        /// report is checked against.
        /// </summary>
        private const string Settings = "<BackUpConfig><AutoBackUp>True</AutoBackUp><Frequency>{0}</Frequency>"
            + "<BackUpTime>06:30</BackUpTime><DeleteLocal>True</DeleteLocal><ShutDown>False</ShutDown>"
            + "<SmartVPath>D:\\SmartV</SmartVPath><V1orV2>2</V1orV2><CurrentUpdateID>7</CurrentUpdateID></BackUpConfig>";

        // The program's folder, its own for each case.
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public ConfigManagerTests()
        {
            Directory.CreateDirectory(folder);
            // Run's domain uses this folder as its base, so it needs copies of the built
            // assemblies to load GlobalConfig.
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string BackUpConfigFile
        {
            get { return Path.Combine(folder, "BackUpConfig.xml"); }
        }

        // Starts the program afresh in its folder, with its own ConfigManager, and gives what it reported.
        private string Run(CrossAppDomainDelegate program)
        {
            var domain = AppDomain.CreateDomain("Program", null, new AppDomainSetup { ApplicationBase = folder });
            try
            {
                domain.DoCallBack(program);
                return (string)domain.GetData("report");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void Load()
        {
            ConfigManager c = ConfigManager.GetInstance();
            // Values are joined with single spaces, so an empty SmartVPath shows as two spaces in
            // a row in the reports that expect defaults.
            AppDomain.CurrentDomain.SetData("report", string.Join(" ", c.AutoBackUp, c.Frequency, c.BackUpTime,
                c.DeleteLocal, c.ShutDown, c.SmartVPath, c.V1orV2, c.CurrentUpdateID));
        }

        private static void Change()
        {
            ConfigManager c = ConfigManager.GetInstance();
            c.Frequency = FrequencyEnum.ThreeDay;
            c.BackUpTime = "01:15";
            AppDomain.CurrentDomain.SetData("report", c.SaveToFile().ToString());
        }

        private static void UpdateMaxID()
        {
            // 3000000000 is above Int32.MaxValue, so the check needs the ID to keep a value wider
            // than 32 bits through the save and the reload.
            AppDomain.CurrentDomain.SetData("report", ConfigManager.GetInstance().UpdateMaxID(3000000000).ToString());
        }

        [Fact]
        public void GetInstanceLoadsBackUpConfigXml()
        {
            File.WriteAllText(BackUpConfigFile, string.Format(Settings, "PerWeek"));
            Assert.Equal("True PerWeek 06:30 True False D:\\SmartV 2 7", Run(Load));
        }

        [Fact]
        public void SaveToFileAndUpdateMaxIDWriteBackUpConfigXml()
        {
            File.WriteAllText(BackUpConfigFile, string.Format(Settings, "PerWeek"));
            Assert.Equal("True", Run(Change));
            Assert.Equal("True ThreeDay 01:15 True False D:\\SmartV 2 7", Run(Load));
            Assert.Equal("True", Run(UpdateMaxID));
            Assert.Equal("True ThreeDay 01:15 True False D:\\SmartV 2 3000000000", Run(Load));
        }

        [Fact]
        public void AValueThatCannotBeReadStopsTheLoadThere()
        {
            File.WriteAllText(BackUpConfigFile, string.Format(Settings, "Monthly"));
            // Monthly cannot be read, so only AutoBackUp, which comes before Frequency, takes the
            // file's True. Every later field keeps the default seen in the no-file report.
            Assert.Equal("True PerDay 22:00 False True  0 0", Run(Load));
        }

        [Fact]
        public void WithoutTheFileTheDefaultsStayAndNoFileIsWritten()
        {
            Assert.Equal("False PerDay 22:00 False True  0 0", Run(Load));
            Assert.Equal("True", Run(Change));
            // SaveToFile reports True even though no file was loaded, yet it creates none.
            Assert.False(File.Exists(BackUpConfigFile));
        }
    }
}
