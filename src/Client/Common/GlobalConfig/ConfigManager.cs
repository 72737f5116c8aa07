/*
 * Keeps one shared set of backup settings in memory and mirrors them to BackUpConfig.xml in the
 * application's base directory. GetInstance creates the instance and reads the file into its
 * properties. Callers then change properties and call SaveToFile, while UpdateMaxID writes only
 * the CurrentUpdateID element. Both writers edit the XDocument kept from loading, so if the file
 * was absent or XDocument.Load failed, they write nothing yet still return true.
 */
using System;
using System.IO;
using System.Xml.Linq;
using NLog;

namespace GlobalConfig
{
    public sealed class ConfigManager
    {
        static Logger _logger = LogManager.GetCurrentClassLogger();

        static string bioNum = EncryptHandler.GetBIOSSerialNumber();
        private readonly string backUpFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BackUpConfig.xml");
        private static readonly object locker = new object();
        private static ConfigManager _config;
        /// <summary>
        /// XML tree kept from LoadConfig; both save methods edit this tree and rewrite the whole
        /// file from it.
        /// </summary>
        private XDocument backUpDoc;

        private bool autoBackUp;

        public bool AutoBackUp
        {
            get { return autoBackUp; }
            set { autoBackUp = value; }
        }



        private FrequencyEnum frequency;

        public FrequencyEnum Frequency
        {
            get { return frequency; }
            set { frequency = value; }
        }


        private string backUpTime = "22:00";
        public string BackUpTime
        {
            get { return backUpTime; }
            set { backUpTime = value; }
        }




        private bool deleteLocal;

        public bool DeleteLocal
        {
            get { return deleteLocal; }
            set { deleteLocal = value; }
        }

        private bool shutDown = true;
        public bool ShutDown
        {
            get { return shutDown; }
            set { shutDown = value; }
        }

        private string smartvPath = string.Empty;
        public string SmartVPath
        {
            get { return smartvPath; }
            set { smartvPath = value; }
        }


        private int v1ORv2;

        public int V1orV2
        {
            get { return v1ORv2; }
            set { v1ORv2 = value; }
        }

        private long currentUpdateID = 0;
        public long CurrentUpdateID
        {
            get { return currentUpdateID; }
        }

        private ConfigManager()
        {
        }

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once an instance exists, and
        /// the inner test stops two threads that both passed it from creating two instances; the
        /// file is read inside the lock right after creation.
        /// </summary>
        public static ConfigManager GetInstance()
        {
            if (_config == null)
            {
                lock (locker)
                {
                    if (_config == null)
                    {
                        _config = new ConfigManager();
                    }
                    _config.LoadConfig();
                }
            }
            return _config;
        }


        /// <summary>
        /// Reads each element by name. A missing element makes root.Element return null, and the
        /// resulting NullReferenceException is caught and logged. Properties set before it keep
        /// their file values and the rest keep their defaults; a missing file leaves every default
        /// in place.
        /// </summary>
        private void LoadConfig()
        {
            try
            {
                if (File.Exists(backUpFile))
                {
                    backUpDoc = XDocument.Load(backUpFile);

                    XElement root = backUpDoc.Element("BackUpConfig");

                    // Convert.ToBoolean accepts "True" or "false" in any case, matching what
                    // bool.ToString writes in SaveToFile.
                    _config.AutoBackUp = Convert.ToBoolean(root.Element("AutoBackUp").Value);
                    // Enum.Parse takes the member name, so "PerWeek" gives FrequencyEnum.PerWeek;
                    // it also accepts a numeric value such as "2".
                    _config.Frequency = (FrequencyEnum)Enum.Parse(typeof(FrequencyEnum), root.Element("Frequency").Value);
                    _config.BackUpTime = root.Element("BackUpTime").Value;
                    _config.DeleteLocal = Convert.ToBoolean(root.Element("DeleteLocal").Value);
                    _config.ShutDown = Convert.ToBoolean(root.Element("ShutDown").Value);
                    _config.SmartVPath = root.Element("SmartVPath").Value;
                    _config.V1orV2 = Convert.ToInt32(root.Element("V1orV2").Value);
                    _config.currentUpdateID = Convert.ToInt64(root.Element("CurrentUpdateID").Value);

                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "加载配置文件出错");
            }

        }

        /// <summary>
        /// Leaves CurrentUpdateID untouched, so it keeps the value last written by UpdateMaxID.
        /// Returns false only when an exception is caught, such as a missing child element or a
        /// failed save.
        /// </summary>
        public bool SaveToFile()
        {
            bool result = false;
            try
            {
                if (backUpDoc != null)
                {
                    XElement root = backUpDoc.Element("BackUpConfig");
                    if (root != null)
                    {
                        root.Element("AutoBackUp").Value = _config.AutoBackUp.ToString();
                        root.Element("Frequency").Value = _config.Frequency.ToString();
                        root.Element("BackUpTime").Value = _config.BackUpTime;
                        root.Element("DeleteLocal").Value = _config.DeleteLocal.ToString();
                        root.Element("ShutDown").Value = _config.ShutDown.ToString();
                        root.Element("SmartVPath").Value = _config.SmartVPath;
                        root.Element("V1orV2").Value = _config.V1orV2.ToString();



                        backUpDoc.Save(backUpFile);
                    }

                }
                result = true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "保存配置文件出错");
            }
            return result;
        }



        /// <summary>
        /// When maxID equals the current value, nothing is written and true is returned. The field
        /// is changed before the root check, so with no root element the in-memory value moves but
        /// the file does not.
        /// </summary>
        public bool UpdateMaxID(long maxID)
        {
            bool result = false;
            try
            {
                if (backUpDoc != null)
                {
                    if (currentUpdateID != maxID)
                    {
                        currentUpdateID = maxID;
                        XElement root = backUpDoc.Element("BackUpConfig");
                        if (root != null)
                        {
                            root.Element("CurrentUpdateID").Value = maxID.ToString();
                            backUpDoc.Save(backUpFile);
                        }
                    }
                }
                result = true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "保存配置文件出错");
            }
            return result;
        }
    }


    /// <summary>
    /// Stored by name in the Frequency element, so renaming a member stops files holding the old
    /// name from parsing.
    /// </summary>
    public enum FrequencyEnum
    {
        PerDay,
        ThreeDay,
        PerWeek
    }
}
