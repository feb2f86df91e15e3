/*
 * Holds the player's mission list, which each successful RequestMissionData reply replaces. On
 * failure the previous list, possibly null, stays.
 */
using System;
using System.Collections.Generic;

namespace DCCore.Logic
{
    public class MissionManager : TMonoSingleton<MissionManager>
    {
        public List<MissionInfo> Missions { get; private set; }

        public void RequestMissionData(Action<string> taskDone)
        {
            UserManager.Request<MissionDataRequest, MissionDataResult>(new MissionDataRequest(), (result) => Missions = result.missions, taskDone);
        }
    }
}
