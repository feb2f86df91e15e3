/*
 * Caches ranking lists per board name. Each successful RequestRanking replaces that board's list,
 * and GetRankers reads it back.
 */
using System;
using System.Collections.Generic;

namespace DCCore.Logic
{
    /// <summary>The rankings by board ("pvp", "infinite"), as the server last sent them.</summary>
    public class RankingManager : TMonoSingleton<RankingManager>
    {
        private Dictionary<string, List<RankerInfo>> m_rankers = new Dictionary<string, List<RankerInfo>>();

        public void RequestRanking(string board, List<ulong> uids, Action<string> taskDone)
        {
            UserManager.Request<RankingRequest, RankingResult>(new RankingRequest { board = board, uids = uids }, (result) => m_rankers[board] = result.rankers, taskDone);
        }

        public void RequestPvPRanking(List<ulong> uids, Action<string> taskDone)
        {
            RequestRanking("pvp", uids, taskDone);
        }

        public List<RankerInfo> GetRankers(string board)
        {
            List<RankerInfo> rankers;
            // A board that was never fetched, or whose requests all failed, gives a new empty list
            // that is not stored. A fetched board returns the stored list itself.
            return m_rankers.TryGetValue(board, out rankers) ? rankers : new List<RankerInfo>();
        }
    }
}
