/*
 * Walks one gateway through its main calls in order and prints each result. Initialize comes
 * first, then the driver version and the profile list are read. The enable handler is attached
 * before any writes, so it also reports the enable changes made by the two toggles at the end. The
 * curve is edited in place and read back again, so the gains printed are the ones the driver kept.
 */
namespace Fentetia.Example
{
    using System;
    using System.Linq;

    using Fentetia.Interop;

    /// <summary>
    /// Shows the gateway at work: version, profiles, active profile, equalizer curve, one change
    /// event and the master enable.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            using (var gateway = new FentetiaGateway())
            {
                gateway.Initialize();
                Console.WriteLine("Driver version: " + gateway.Version);

                foreach (var profile in gateway.GetProfiles())
                {
                    Console.WriteLine("Profile " + profile.Id + ": " + profile.Name);
                }

                gateway.EnableStateChanged += (s, e) => Console.WriteLine("Event: enable state is now " + (e.Value ? "on" : "off"));

                gateway.ActiveProfile = ProfileConstants.MusicProfile;
                Console.WriteLine("Active profile: " + gateway.ActiveProfile);

                var curve = gateway.GetGraphicEqualizer();
                for (int i = 0; i < curve.Length; i++)
                {
                    // The gains cycle 0, 3, 6, 9 across the bands; for i = 5, 5 % 4 * 3 = 1 * 3 =
                    // 3.
                    curve[i].Gain = i % 4 * 3;
                }

                gateway.SetGraphicEqualizer(curve);
                Console.WriteLine("Equalizer gains: " + string.Join(" ", gateway.GetGraphicEqualizer().Select(v => v.Gain)));

                Console.WriteLine("Toggled enable, now " + (gateway.ToggleFentetiaEnable() ? "on" : "off"));
                // Each toggle prints the state it produced, so the two lines show opposite states.
                Console.WriteLine("Toggled enable, now " + (gateway.ToggleFentetiaEnable() ? "on" : "off"));
            }
        }
    }
}
