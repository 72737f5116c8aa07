/*
 * Reports, as the installer property GCONFIG, how many subkeys under the fingerprint Global
 * Configurations registry key do not fully match one expected set of values. The custom action
 * calls SearchRegistry, which fills the static counter count, and then writes that counter into
 * the session. SearchRegistry starts each subkey counted and takes it back off only when every
 * value in it passed the checks. The static fields Valkey, valcount and subcount carry the
 * per-value and per-subkey state between the switch and the final test.
 */
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;

namespace GlobalConfig
{
    public class CustomActions
    {
        /// <summary>
        /// Logs, runs the registry scan, stores count as a decimal string in GCONFIG and returns
        /// Success whatever the scan found.
        /// </summary>
        [CustomAction]
        public static ActionResult GlobalConfig(Session session)
        {
            session.Log("Begin CustomAction1");
            SearchRegistry();
            // Example: three subkeys where one matches fully gives count 2, so GCONFIG becomes
            // "2".
            session["GCONFIG"] = count.ToString();
            return ActionResult.Success;
        }

        /// <summary>
        /// Valkey holds the outcome of the latest recognised value check and is read both per value
        /// and after the subkey loop.
        /// </summary>
        private static bool Valkey;
        private static int count;
        private static int subcount;
        private static int valcount;

        private static void SearchRegistry()
        {
            // The single-argument OpenSubKey opens the key read-only, so the scan never changes
            // the registry.
            using (var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\WbioSrvc\Service Providers\Fingerprint\Global Configurations"))
            {
                if (key == null)
                {
                    // When the key is absent no subkeys are counted and count keeps its current
                    // value.
                    return;
                }

                foreach (var subkeyName in key.GetSubKeyNames())
                {
                    // Every subkey is counted up front and is subtracted again at the end only if
                    // it matches completely.
                    count++;   //count the sub keys ie. stores fingerprint s /w installed
                    using (var subkey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\WbioSrvc\Service Providers\Fingerprint\Global Configurations\" + subkeyName))
                    {
                        // subcount is the total number of values, including names the switch does
                        // not recognise, so each of them must also pass for a match.
                        subcount = subkey.ValueCount;
                        valcount = 0;

                        foreach (var valueName in subkey.GetValueNames())
                        {

                            // Values are compared as strings, so a DWORD of 1 is matched as "1".
                            var value = subkey.GetValue(valueName).ToString();
                            // A value name not listed here leaves Valkey as the previous value set
                            // it, so it passes only if the value before it passed.
                            switch (valueName)
                            {

                                case "DatabaseId":

                                    if (value == "6D30BE4B-22DA-48BE-A8FF-6E50E9042528")
                                    {
                                        Valkey = true;
                                        break;
                                    }
                                    else
                                        Valkey = false;
                                    break;

                                case "EngineAdapterBinary":
                                    if (value == "vcsWBFEngineAdapter.dll")
                                    {
                                        Valkey = true;
                                        break;
                                    }
                                    else
                                        Valkey = false;
                                    break;

                                case "SensorAdapterBinary":
                                    if (value == "winbiosensoradapter.dll")
                                    {
                                        Valkey = true;
                                        break;
                                    }
                                    else
                                        Valkey = false;
                                    break;

                                case "SensorMode":
                                    if (value == "1")
                                    {
                                        Valkey = true;
                                        break;
                                    }
                                    else
                                        Valkey = false;
                                    break;

                                case "StorageAdapterBinary":
                                    if (value == "winbiostorageadapter.dll")
                                    {
                                        Valkey = true;
                                        break;
                                    }
                                    else
                                        Valkey = false;
                                    break;

                                case "SystemSensor":
                                    if (value == "1")
                                    {
                                        Valkey = true;
                                        break;
                                    }
                                    else
                                        Valkey = false;
                                    break;
                            }//switch

                            // valcount counts the values whose check, or inherited result, came
                            // out true.
                            if (Valkey)
                            {
                                valcount++;
                            }//for values under the valuesubkey if all matched that mean this value matches proceed to delete subkey 
                        }//for each valuesubkeys check condition

                        // Example: six values with five passing gives valcount 5 against subcount
                        // 6, so the subkey stays counted; a subkey with no values also stays
                        // counted because Valkey is false.
                        if (Valkey && valcount == subcount)
                        {                           
                            count--;
                            // Resetting here keeps a match from carrying into the first value of
                            // the next subkey.
                            Valkey = false;
                        }
                        else
                        {
                            Valkey = false;
                        }//now at last the node we need to check it fingerprint s /w installed or not ie valcount shd be
                        //equal to keycount  

                    }
                }
            }

        }
    }
}
