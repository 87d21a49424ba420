// Stand-ins for the game's script tools: no sound device is here, so a sound is logged; the network check asks the machine.
using System.Net.NetworkInformation;
using UnityEngine;

namespace Plugins.AlneVex.ScriptTools
{
    public static class Audio
    {
        public static void PlaySound(string name, float volume)
        {
            Debug.Log("Sound " + name + " at volume " + volume);
        }
    }

    public static class InternetChecker
    {
        public static bool InternetIsON
        {
            get { return NetworkInterface.GetIsNetworkAvailable(); }
        }
    }
}
