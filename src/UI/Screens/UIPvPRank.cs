/*
 * Shows the "pvp" ranking as text. RequestDefaultRankerData fetches it through RankingManager, and
 * Display prints whatever that manager holds when Display runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DCCore.Logic
{
    /// <summary>The PvP ranking: the top rankers.</summary>
    public class UIPvPRank : UIBase
    {
        [SerializeField] private Text m_textRankers;

        public void RequestDefaultRankerData(Action done)
        {
            RankingManager.Instance.RequestRanking("pvp", new List<ulong>(), (error) =>
            {
                // done runs once the request returns, and the error is ignored.
                if (done != null)
                    done();
            });
        }

        public override void Display(int uiScreenType)
        {
            base.Display(uiScreenType);
            m_textRankers.text = RankersText(RankingManager.Instance.GetRankers("pvp"));
        }

        /// <summary>One ranker a line: rank, nickname, score.</summary>
        public static string RankersText(List<RankerInfo> rankers)
        {
            // Example: rank 1, nickname A, score 900 gives the line "1. A 900". The infinite
            // dungeon view also uses this to format its rankers.
            return string.Join("\n", rankers.Select((x) => string.Format("{0}. {1} {2}", x.rank, x.nickname, x.score)));
        }
    }
}
