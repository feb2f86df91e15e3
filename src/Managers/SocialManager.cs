/*
 * Stores the player's guild, guild raid, guild members and friends from the server's replies, sent
 * through UserManager.Request. Each request replaces only its own fields on success, and a failed
 * request leaves the old values in place.
 */
using System;
using System.Collections.Generic;

namespace DCCore.Logic
{
    /// <summary>The player's guild (null when in none), its members and raid position, and the friends.</summary>
    public class SocialManager : TMonoSingleton<SocialManager>
    {
        public GuildInfo MyGuildInfo { get; private set; }
        public GuildRaidInfo MyGuildRaidInfo { get; private set; }
        public List<UserInfo> GuildMembers { get; private set; }
        public List<UserInfo> Friends { get; private set; }

        public void RequestRoutineGetMyGuildInformation(ulong uid, Action<string> taskDone)
        {
            // The guild and its raid come from one reply, so both are replaced together, even when
            // the reply leaves either of them null.
            UserManager.Request<MyGuildRequest, MyGuildResult>(new MyGuildRequest { uid = uid }, (result) =>
            {
                MyGuildInfo = result.guild;
                MyGuildRaidInfo = result.guildRaid;
            }, taskDone);
        }

        public void RequestGuildMemberData(ulong guildId, Action<string> taskDone)
        {
            UserManager.Request<GuildMemberRequest, UserListResult>(new GuildMemberRequest { guildId = guildId }, (result) => GuildMembers = result.users, taskDone);
        }

        public void RequestFriendData(Action<string> taskDone)
        {
            UserManager.Request<FriendDataRequest, UserListResult>(new FriendDataRequest(), (result) => Friends = result.users, taskDone);
        }
    }
}
