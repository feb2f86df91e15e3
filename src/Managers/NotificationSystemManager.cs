namespace DCCore.Logic
{
    /// <summary>The local notifications the player can turn on or off in the settings, one check box each.</summary>
    public class NotificationSystemManager
    {
        public enum LocalNotificationType
        {
            kStaminaFull, kExploreDone, kFieldRaidOpen, kWeekDungeonOpen, kGuildRaidOpen, kDailyReward, kPvPSeason, kEvent, kNightPush
        }
    }
}
