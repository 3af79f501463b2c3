/*
 * Moves and arranges the two armies' character chips in the battle scene. SettingLeaderSprite puts
 * the leader sprites on element 0 of each soldier array, RedrawByRemainingSoldier hides chips in
 * proportion to lost strength, and ChangeCharPosition lays out the player's chips by formation.
 * GoAhead tweens both roots with iTween toward a border set by player morale. GoBack returns them
 * to the morale-zero and morale-max points, and its completion calls GoAhead again, so the two
 * repeat until AllStop is called. AllPause and AllResume suspend and continue both roots' tweens.
 */
using UnityEngine;
using UnityEngine.Events;

namespace LastSaga.Scripts.Battle
{
    public class CharChipMover : MonoBehaviour
    {
        [SerializeField] private GameObject playerRoot;
        [SerializeField] private GameObject enemyRoot;
        [SerializeField] private GameObject[] playerSoldiers;
        [SerializeField] private GameObject[] enemySoldiers;
        /// <summary>
        /// Delay passed with the clash sound effect in GoAhead.
        /// </summary>
        [SerializeField] private float sePlayDelay;
        /// <summary>
        /// Gap kept on each side of the morale border: the player root stops at border x minus this
        /// value, the enemy root at border x plus it.
        /// </summary>
        [SerializeField] private float adjustBorder;
        [SerializeField] private iTween.EaseType easeTypeGoAhead;
        [SerializeField] private float timeGoAhead;
        [SerializeField] private iTween.EaseType easeTypeGoBack;
        [SerializeField] private float timeGoBack;
        /// <summary>
        /// Border point at morale 0 and the player root's return point in GoBack; posMoraleMax is
        /// the border at morale 100 and the enemy root's return point.
        /// </summary>
        [SerializeField] private Vector3 posMoraleZero;
        [SerializeField] private Vector3 posMoraleMax;
        /// <summary>
        /// Local positions indexed like playerSoldiers; each formation array needs at least as many
        /// entries as playerSoldiers, or ChangeCharPosition throws IndexOutOfRangeException.
        /// </summary>
        [SerializeField] private Vector3[] arrowPositions;
        [SerializeField] private Vector3[] wallPositions;
        [SerializeField] private Vector3[] wingPositions;
        [SerializeField] private Vector3[] dumplingPositions;

        /// <summary>
        /// Invoked when the player root's advance finishes; may be left null.
        /// </summary>
        public UnityAction goAheadCallback;

        // 武将グラを設定
        public void SettingLeaderSprite(int playerUnitId, int enemyUnitId)
        {
            // Index 0 of each array is the leader chip; the player faces right and the enemy left.
            playerSoldiers[0].GetComponent<SpriteRenderer>().sprite =
                CharaChipLoader.Instance.GetCharaSprite(playerUnitId, CharaChipLoader.CharaDirect.Right, 0);
            enemySoldiers[0].GetComponent<SpriteRenderer>().sprite =
                CharaChipLoader.Instance.GetCharaSprite(enemyUnitId, CharaChipLoader.CharaDirect.Left, 0);
        }

        // HPの割合で再描画
        public void RedrawByRemainingSoldier()
        {
            // 自軍と敵軍のHPパーセンテージを求める
            var playerRemainingRatio = 100 * DataManager.Instance.Battle.PlayerTroop.NowMilitaryStrength /
                                       DataManager.Instance.Battle.PlayerTroop.MaxMilitaryStrength;
            var enemyRemainingRatio = 100 * DataManager.Instance.Battle.EnemyTroop.NowMilitaryStrength /
                                      DataManager.Instance.Battle.EnemyTroop.MaxMilitaryStrength;

            // 駒を初期化
            foreach (var soldier in playerSoldiers)
            {
                // Every chip is shown again first, so a rise in strength since the last call
                // brings chips back.
                soldier.SetActive(true);
            }

            foreach (var soldier in enemySoldiers)
            {
                soldier.SetActive(true);
            }

            // HPのパーセンテージで駒削除
            for (var i = 0; i < playerSoldiers.Length; i++)
            {
                // The leader chip stays while any strength remains; at zero strength the ratio is
                // 0 and 0 <= 0 hides it too.
                if (i == 0 && 0 < DataManager.Instance.Battle.PlayerTroop.NowMilitaryStrength)
                {
                    continue;
                }

                // Integer thresholds: with 10 chips and 35% left they are 0, 10, ..., 90, so chips
                // 4 to 9 hide and 0 to 3 stay.
                if (playerRemainingRatio <= i * 100 / playerSoldiers.Length)
                {
                    playerSoldiers[i].SetActive(false);
                }
            }

            for (var i = 0; i < enemySoldiers.Length; i++)
            {
                if (i == 0 && 0 < DataManager.Instance.Battle.EnemyTroop.NowMilitaryStrength)
                {
                    continue;
                }

                if (enemyRemainingRatio <= i * 100 / enemySoldiers.Length)
                {
                    enemySoldiers[i].SetActive(false);
                }
            }
        }

        // 前に進む
        public void GoAhead()
        {
            var morale = DataManager.Instance.Battle.PlayerTroop.Morale;
            // Linear interpolation: with zero at x = -4, max at x = 4 and morale 75, the border is
            // -4 + 8 * 75 / 100 = 2; y and z come from posMoraleZero.
            var borderX = posMoraleZero.x + (posMoraleMax.x - posMoraleZero.x) * morale / 100f;
            Vector3 posBorder = new Vector3(borderX - adjustBorder, posMoraleZero.y, posMoraleZero.z); 
            Vector3 enemyBorder = new Vector3(borderX + adjustBorder, posMoraleZero.y, posMoraleZero.z);

            // Only the player tween has a completion handler, so goAheadCallback fires once per
            // advance; both tweens use timeGoAhead.
            iTween.MoveTo(playerRoot, iTween.Hash(
                "position", posBorder,
                "time", timeGoAhead,
                "easeType", easeTypeGoAhead,
                "oncompletetarget", gameObject,
                "oncomplete", "GoAheadCallback"));

            iTween.MoveTo(enemyRoot, iTween.Hash(
                "position", enemyBorder,
                "time", timeGoAhead,
                "easeType", easeTypeGoAhead));

            // Played as the advance starts, delayed by sePlayDelay.
            AudioManager.Instance.PlaySe("clash", sePlayDelay);
        }

        private void GoAheadCallback()
        {
            // The null check lets an advance finish with no listener set.
            if (goAheadCallback == null) return;
            goAheadCallback();
        }

        // 退く      
        public void GoBack()
        {
            // On finish, GoBackCallback starts the next advance.
            iTween.MoveTo(playerRoot, iTween.Hash(
                "position", posMoraleZero,
                "time", timeGoBack,
                "easeType", easeTypeGoBack,
                "oncompletetarget", gameObject,
                "oncomplete", "GoBackCallback"));

            iTween.MoveTo(enemyRoot, iTween.Hash(
                "position", posMoraleMax,
                "time", timeGoBack,
                "easeType", easeTypeGoBack));
        }

        private void GoBackCallback()
        {
            GoAhead();
        }

        // すべてのMove停止
        public void AllStop()
        {
            // Ends the running tweens on both roots, so the GoBack and GoAhead cycle does not
            // continue from them.
            iTween.Stop(playerRoot);
            iTween.Stop(enemyRoot);
        }

        // すべてのMove一時停止
        public void AllPause()
        {
            // Paused tweens keep their progress for AllResume.
            iTween.Pause(playerRoot);
            iTween.Pause(enemyRoot);
        }

        // すべてのMove再開
        public void AllResume()
        {
            iTween.Resume(playerRoot);
            iTween.Resume(enemyRoot);
        }

        // 歩兵戦の隊形をセット
        public void ChangeCharPosition()
        {
            Vector3[] positions;

            // The Surprised buff overrides the chosen formation with the dumpling layout and
            // mirrors the chips.
            var isFormationAdvantage = DataManager.Instance.Battle.PlayerTroop.BuffKind == BattleData.Buff.Surprised;
            if (isFormationAdvantage)
            {
                positions = dumplingPositions;
            }
            else
            {
                switch (DataManager.Instance.Battle.PlayerTroop.UseFormation)
                {
                    case BattleData.Formation.Arrow:
                        positions = arrowPositions;
                        break;
                    case BattleData.Formation.Wall:
                        positions = wallPositions;
                        break;
                    case BattleData.Formation.Wing:
                        positions = wingPositions;
                        break;
                    // Any other formation value throws.
                    default: throw new System.ArgumentOutOfRangeException();
                }
            }

            var posScale = new Vector3(2f, 2f, 0);
            // A negative x scale flips the sprite horizontally; only player chips are moved or
            // scaled here.
            var negScale = new Vector3(-2f, 2f, 0);
            for (var i = 0; i < playerSoldiers.Length; i++)
            {
                playerSoldiers[i].transform.localPosition = positions[i];
                playerSoldiers[i].transform.localScale = isFormationAdvantage ? negScale : posScale;
            }
        }
    }
}
