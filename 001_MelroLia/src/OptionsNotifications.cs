/*
 * Notification options, adding nothing beyond what SendSettings already provides.
 */
namespace MelroLia
{
    public class OptionsNotifications : SendSettings
    {

    }
}
