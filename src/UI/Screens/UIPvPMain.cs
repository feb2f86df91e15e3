/*
 * Shows the player's PvP points, wins and losses, and the player's own rank, found by uid among
 * the "pvp" rankers.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DCCore.Logic
{
    /// <summary>The PvP main view: the player's record and rank.</summary>
    public class UIPvPMain : UIBase
    {
        [SerializeField] private Text m_textRecord;
        [SerializeField] private Text m_textRank;

        public override void Display(int uiScreenType)
        {
            base.Display(uiScreenType);
            PvPInfo info = UserManager.Instance.PVPInfo;
            // Only a player already in the loaded ranking list gets a rank; anyone else sees "-".
            RankerInfo mine = RankingManager.Instance.GetRankers("pvp").Find((x) => x.uid == UserManager.Instance.UserProperty.uid);
            m_textRecord.text = info == null ? "-" : string.Format("{0} pt, {1} W {2} L", info.point, info.win, info.lose);
            m_textRank.text = mine == null ? "-" : mine.rank.ToString();
        }
    }
}
