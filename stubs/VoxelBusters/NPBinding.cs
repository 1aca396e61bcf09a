// Stands in for Cross-Platform Native Plugins' global NPBinding: the entry to each native feature.
using VoxelBusters.NativePlugins;

public class NPBinding
{
    static readonly Sharing sharing = new Sharing();
    static readonly GameServices gameServices = new GameServices();
    static readonly UI ui = new UI();
    static readonly TwitterService twitter = new TwitterService();
    static readonly Billing billing = new Billing();

    public static Sharing Sharing { get { return sharing; } }
    public static GameServices GameServices { get { return gameServices; } }
    public static UI UI { get { return ui; } }
    public static TwitterService Twitter { get { return twitter; } }
    public static Billing Billing { get { return billing; } }
}
