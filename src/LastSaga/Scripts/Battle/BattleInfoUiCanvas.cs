/*
 * Shows the battle's numbers on screen. UpdateInfoText copies morale, current military strength
 * and formation name for both troops from DataManager.Instance.Battle into text fields and toggles
 * the player's surprised mark. ShowPlayerDamage and ShowEnemyDamage each display one damage number
 * and replay its animation. Nothing is cached, so the labels show the battle only as of the last
 * UpdateInfoText call.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LastSaga.Scripts.Battle
{
    public class BattleInfoUiCanvas : MonoBehaviour
    {
        [SerializeField] private Text playerMoraleText;
        [SerializeField] private Text enemyMoraleText;
        [SerializeField] private Text playerMilitaryText;
        [SerializeField] private Text enemyMilitaryText;
        [SerializeField] private Text playerFormationText;
        [SerializeField] private Text enemyFormationText;
        [SerializeField] private Text playerDamageText;
        [SerializeField] private Text enemyDamageText;
        [SerializeField] private Image playerSurprisedMark;

        public void UpdateInfoText()
        {
            var battle = DataManager.Instance.Battle;
            playerMoraleText.text = battle.PlayerTroop.Morale.ToString();
            enemyMoraleText.text = battle.EnemyTroop.Morale.ToString();
            playerMilitaryText.text = battle.PlayerTroop.NowMilitaryStrength.ToString();
            enemyMilitaryText.text = battle.EnemyTroop.NowMilitaryStrength.ToString();
            playerFormationText.text = battle.PlayerTroop.FormationName;
            enemyFormationText.text = battle.EnemyTroop.FormationName;
            // The mark is visible only while the player's buff is Surprised; any other buff hides
            // it.
            playerSurprisedMark.gameObject.SetActive(battle.PlayerTroop.BuffKind == BattleData.Buff.Surprised);
        }

        public void ShowPlayerDamage(int damage)
        {
            // Activated first so that a text hidden earlier shows again; the text's object must
            // also carry an Animation component for the Play call below.
            playerDamageText.gameObject.SetActive(true);
            playerDamageText.text = damage.ToString();
            playerDamageText.GetComponent<Animation>().Play();
        }

        public void ShowEnemyDamage(int damage)
        {
            // Same steps as ShowPlayerDamage, on the enemy-side text.
            enemyDamageText.gameObject.SetActive(true);
            enemyDamageText.text = damage.ToString();
            enemyDamageText.GetComponent<Animation>().Play();
        }
    }
}
