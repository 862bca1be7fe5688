// Stand-in for Xam.Plugin.Connectivity (not served here): the phone is connected unless the
// person switches the network off.
namespace Plugin.Connectivity
{
    public class Connectivity
    {
        public bool IsConnected { get; set; } = true;
    }

    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }
}
