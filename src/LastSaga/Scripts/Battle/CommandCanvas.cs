using UnityEngine;

namespace LastSaga.Scripts.Battle
{
    /// <summary>
    /// The battle's command buttons: one for each BattleData.Formation, in enum order, and the rush.
    /// </summary>
    public class CommandCanvas : MonoBehaviour
    {
        [SerializeField] private CommandButton[] formationButtons;
        [SerializeField] private CommandButton rushButton;

        public void AllDisable()
        {
            foreach (var button in formationButtons)
            {
                button.SetDisable();
            }
            rushButton.SetDisable();
        }

        public void UpdateAllButton()
        {
            var troop = DataManager.Instance.Battle.PlayerTroop;
            for (var i = 0; i < formationButtons.Length; i++)
            {
                // 使用中の陣形は強調、それ以外はリキャスト中なら無効
                if ((BattleData.Formation)i == troop.UseFormation)
                {
                    formationButtons[i].SetActivate();
                }
                else if (0 < troop.RecastTurn)
                {
                    formationButtons[i].SetDisable();
                }
                else
                {
                    formationButtons[i].SetNormal();
                }
            }

            if (troop.CheckRushable())
            {
                rushButton.SetNormal();
            }
            else
            {
                rushButton.SetDisable();
            }
        }
    }
}
