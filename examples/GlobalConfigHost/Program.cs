using System;
using Microsoft.Deployment.WindowsInstaller;

namespace GlobalConfig
{
    // Does the part of Windows Installer: runs the custom action in a session and shows what it set.
    public class Program
    {
        public static void Main()
        {
            // This Session keeps properties in memory, so GCONFIG prints empty if the action never
            // set it.
            var session = new Session();
            ActionResult result = CustomActions.GlobalConfig(session);
            Console.WriteLine("ActionResult: " + result);
            Console.WriteLine("GCONFIG: " + session["GCONFIG"]);
        }
    }
}
