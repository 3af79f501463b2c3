/*
 * Starts a new game from one of three bonus buttons. A click resets the country through
 * GameParameters.SettingGameStartCountryData and applies the bonuses of every achieved ending. It
 * then adds the chosen starting bonus, saves, and opens story 0 with Castle as the following
 * scene. isPressed is set after the handler runs, so later clicks on any of the three buttons are
 * ignored.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LastSaga.Scripts.SelectType
{
    public class SceneController : MonoBehaviour
    {
        //ゲーム開始時ボーナスの選択肢を列挙型で定義
        public enum SelectBonus
        {
            Power,
            Popularity,
            Money,
        }

        //難易度選択ボタン
        [SerializeField] private Button choisePowerButton;
        [SerializeField] private Button choisePopularityButton;
        [SerializeField] private Button choiseMoneyButton;

        //連打防止
        private bool isPressed = false;

        private void Start()
        {
            //強さボタン初期化
            choisePowerButton.onClick.AddListener(() =>
            {
                if (isPressed) return;
                SetNewGameCountryData(SelectBonus.Power);
                NextScene();
                isPressed = true;
            });

            //人望ボタン初期化
            choisePopularityButton.onClick.AddListener(() =>
            {
                if (isPressed) return;
                SetNewGameCountryData(SelectBonus.Popularity);
                NextScene();
                isPressed = true;
            });

            //富ボタン初期化
            choiseMoneyButton.onClick.AddListener(() =>
            {
                if (isPressed) return;
                SetNewGameCountryData(SelectBonus.Money);
                NextScene();
                isPressed = true;
            });
        }

        //ゲーム開始に選ばれたストーリーによって変化するCountryDataのパラメータをセット
        private void SetNewGameCountryData(SelectBonus selectBonus)
        {
            var country = SingletonMonoBehaviour<DataManager>.Instance.Country;

            //共通の初期値セット
            GameParameters.SettingGameStartCountryData(country);

            //達成済みの実績参照してボーナス加算
            var achieved = SingletonMonoBehaviour<DataManager>.Instance.Profile.AchievedEndings;
            // Achieved endings are applied in index order, each adding flat values and then
            // scaling by rates, and every step goes through the clamping setters. A later ending's
            // rate also scales earlier additions. Capital 1000 with ending 0 adding 500 at rate
            // 1.0 gives 1500; ending 1 adding 0 at rate 1.2 then gives 1800.
            for (var i = 0; i < achieved.Length; i++)
            {
                if (!achieved[i]) continue;

                country.Capital += AchievementTable.Instance.Datas[i].CapitalAddValue;
                country.MilitaryForces += AchievementTable.Instance.Datas[i].MilitaryForcesAddValue;
                // The NationalPower cap uses CapturedCastleNum as the start data left it, so any
                // amount above CapturedCastleNum × 100 is dropped.
                country.NationalPower += AchievementTable.Instance.Datas[i].NationalPowerAddValue;
                country.Popularity += AchievementTable.Instance.Datas[i].PopularityAddValue;
                country.Proficiency += AchievementTable.Instance.Datas[i].ProficiencyAddValue;

                // The (int) casts truncate, e.g. Popularity 3 at rate 1.5 gives 4.5, stored as 4.
                country.Capital = (int)(country.Capital * AchievementTable.Instance.Datas[i].CapitalRate);
                country.MilitaryForces = (int)(country.MilitaryForces * AchievementTable.Instance.Datas[i].MilitaryForcesRate);
                country.NationalPower = (int)(country.NationalPower * AchievementTable.Instance.Datas[i].NationalPowerRate);
                country.Popularity = (int)(country.Popularity * AchievementTable.Instance.Datas[i].PopularityRate);
                country.Proficiency = (int)(country.Proficiency * AchievementTable.Instance.Datas[i].ProficiencyRate);
            }

            //ゲーム開始時ボーナスセット
            GameParameters.AddSelectedBouns(selectBonus, country);

            //セーブ
            SingletonMonoBehaviour<DataManager>.Instance.Save();
        }

        //次のシーンへ（ストーリーシーンへ）
        private void NextScene()
        {
            // Story 0 plays first; the Story scene then fades to Castle.
            Story.SceneController.SetParameter(0, "Castle");
            SingletonMonoBehaviour<FadeManager>.Instance.LoadScene("Story", 0.5f);
        }
    }
}
