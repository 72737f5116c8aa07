// Stand-in for Windows Installer's DTF API (Microsoft.Deployment.WindowsInstaller, from WiX),
// which forwards every call to msi.dll and so cannot run without Windows Installer.
// It holds only the members that the custom action and its host use: a Session keeps the
// properties set on it and writes its log lines to the console.
using System;
using System.Collections.Generic;

namespace Microsoft.Deployment.WindowsInstaller
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CustomActionAttribute : Attribute
    {
    }

    /// <summary>
    /// Only Success here, unlike the library's enum, which also has Failure.
    /// </summary>
    public enum ActionResult
    {
        Success
    }

    public class Session
    {
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();

        public string this[string property]
        {
            get { return properties.TryGetValue(property, out var value) ? value : ""; }
            set { properties[property] = value; }
        }

        public void Log(string msg)
        {
            Console.WriteLine(msg);
        }
    }
}
