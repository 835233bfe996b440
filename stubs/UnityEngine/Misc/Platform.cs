// Stand-in for the Unity engine's Screen, SystemInfo, SleepTimeout and Network.player (the device: a 1280x720 window on this machine), for running the game's code outside Unity.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1280;

        public static int height { get; set; } = 720;

        public static float dpi { get; set; } = 96f;

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        // The display's own resolution; SetResolution changes the window (width, height) only.
        public static Resolution currentResolution
        {
            get { return new Resolution { width = 1280, height = 720 }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    // A mid-range device, the same on every machine so that the game's defaults drawn from it are too.
    public static class SystemInfo
    {
        private static string s_deviceUniqueIdentifier;

        // Stable per machine: made from the machine's name.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_deviceUniqueIdentifier == null)
                {
                    byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
                    s_deviceUniqueIdentifier = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return s_deviceUniqueIdentifier;
            }
        }

        public static string deviceModel
        {
            get { return "PC"; }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }

        public static int systemMemorySize
        {
            get { return 8192; }
        }

        public static int graphicsMemorySize
        {
            get { return 2048; }
        }

        public static int graphicsShaderLevel
        {
            get { return 50; }
        }

        public static bool supportsImageEffects
        {
            get { return true; }
        }

        public static bool supportsRenderTextures
        {
            get { return true; }
        }
    }

    // The old Unity networking's local player: only its address is asked for.
    public static class Network
    {
        public static NetworkPlayer player
        {
            get { return new NetworkPlayer(LocalAddress()); }
        }

        // The machine's first IPv4 address that is up and not loopback, else 127.0.0.1.
        private static string LocalAddress()
        {
            string address = NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(nic => nic.GetIPProperties().UnicastAddresses)
                .Where(unicast => unicast.Address.AddressFamily == AddressFamily.InterNetwork)
                .Select(unicast => unicast.Address.ToString())
                .FirstOrDefault();
            return address ?? "127.0.0.1";
        }
    }

    public struct NetworkPlayer
    {
        internal NetworkPlayer(string ipAddress)
        {
            this.ipAddress = ipAddress;
        }

        public string ipAddress { get; }
    }
}
