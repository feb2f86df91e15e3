/*
 * Shows the player's best and current infinite-dungeon floors and the top "infinite" rankers.
 * RequestDefaultRankerData asks RankingManager for that ranking so a later Display can read it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DCCore.Logic
{
    /// <summary>The infinite dungeon: the player's floors and the top rankers.</summary>
    public class UIInfiniteDungeonView : UIBase
    {
        [SerializeField] private Text m_textFloor;
        [SerializeField] private Text m_textRankers;

        public void RequestDefaultRankerData(Action done)
        {
            RankingManager.Instance.RequestRanking("infinite", new List<ulong>(), (error) =>
            {
                // done runs once the request returns, whether or not an error came back; the error
                // is not checked.
                if (done != null)
                    done();
            });
        }

        public override void Display(int uiScreenType)
        {
            base.Display(uiScreenType);
            BattleInfiniteDataResult data = UserManager.Instance.BattleInfiniteData;
            m_textFloor.text = data == null ? "-" : string.Format("best {0}, current {1}", data.bestFloor, data.currentFloor);
            m_textRankers.text = UIPvPRank.RankersText(RankingManager.Instance.GetRankers("infinite"));
        }
    }
}
