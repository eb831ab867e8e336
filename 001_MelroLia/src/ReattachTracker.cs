/*
 * OnAttached returns true only for the first attach after a detach, then clears the flag.
 */
namespace MelroLia;

public sealed class ReattachTracker
{
    private bool _detached;

    public void OnDetached()
    {
        _detached = true;
    }

    public bool OnAttached()
    {
        if (!_detached)
        {
            return false;
        }
        _detached = false;

        return true;
    }
}
