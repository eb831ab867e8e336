/*
 * Decides how the GUI reports a malfunction: it always shows a hint, and uses full channels only
 * when the processor is not alive.
 */
namespace PrisaRel;
public static class MalfunctionChannelPolicy
{
    public static Decision DecideForGui(bool processorAlive)
    {
        return processorAlive ? new Decision { ShowHint = true, UseFullChannels = false, Reason = dje_zF6WVRA2GHLTAYALT5TFVV7HF45W8WV6JDS_ejd.dje_zJK9UT8HK_ejd(523411301) } : new Decision { ShowHint = true, UseFullChannels = true, Reason = dje_zF6WVRA2GHLTAYALT5TFVV7HF45W8WV6JDS_ejd.dje_zJK9UT8HK_ejd(523410970) };
    }

    /// <summary>
    /// Immutable result whose init-only properties are filled by object initializers.
    /// </summary>
    public readonly struct Decision
    {
        public bool ShowHint
        {
            get;
            init;
        }

        public bool UseFullChannels
        {
            get;
            init;
        }

        public string Reason
        {
            get;
            init;
        }
    }
}
