namespace MelroLia
{
    // Service configuration check. WrongExecutable means the registered service
    // points to an executable other than the expected one.
    public enum ProcessorServiceConfigState
    {
        /// <summary>
        /// Ok is 0, so a default-initialized state reads as Ok.
        /// </summary>
        Ok,
        WrongExecutable,
    }
}
