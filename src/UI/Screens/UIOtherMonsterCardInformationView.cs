/*
 * Shows another player's monster card by card id, monster data id and level, from the card stored
 * through SetMonsterCard.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DCCore.Logic
{
    /// <summary>Another player's monster card.</summary>
    public class UIOtherMonsterCardInformationView : UIBase
    {
        [SerializeField] private Text m_textMonsterCard;

        private ClientMonsterCard m_monsterCard;

        public void SetMonsterCard(ClientMonsterCard monsterCard) { m_monsterCard = monsterCard; }

        public override void Display(int uiScreenType)
        {
            base.Display(uiScreenType);
            // The card is read when Display runs, not when it is set; until one is set the text is
            // "-".
            m_textMonsterCard.text = m_monsterCard == null ? "-" : string.Format("card {0}: monster {1} Lv.{2}", m_monsterCard.cardId, m_monsterCard.dataId, m_monsterCard.level);
        }
    }
}
