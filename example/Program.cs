using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Welridor.Example
{
    /// <summary>
    /// The host's part: points the app at the stand-in server, loads "Account", runs the player
    /// loop and reads typed commands, one a line, printing what the screen shows after each.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Config.isLocal = true;
            Config.LocalServer = Setting("WELRIDOR_SERVER") ?? "http://127.0.0.1:8081";
            Application.persistentDataPath = Path.GetFullPath(Setting("WELRIDOR_DATA") ?? "data");
            Directory.CreateDirectory(Application.persistentDataPath);
            Devices.CameraImage = Setting("WELRIDOR_CAMERA_IMAGE");
            Devices.GalleryImage = Setting("WELRIDOR_GALLERY_IMAGE");

            Scenes.Register();
            SceneManager.LoadScene("Account");
            Console.WriteLine(Commands.Run("show"));

            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                Console.WriteLine(Commands.Run(line));
            }
        }

        static string Setting(string name)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? null : value;
        }
    }
}
