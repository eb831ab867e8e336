namespace MelroLia
{
    // Three states: no holder, the Windows service, or another session of the same user.
    public enum ProcessingLockHolder
    {
        None,
        WindowsService,
        OtherSessionSameUser,
    }
}
