/*
 * Runs the peacetime action step of a castle turn, built like the wartime phase. PhaseStart shows
 * the choice UI's politics group with PhaseEnd as the callback. PhaseEnd applies the picked action
 * to the shared CountryData, fills NoticeMessage, updates the chosen unit's loyalty and raises
 * OnCompleted. Pioneer, Subjugation and Giving scale with a unit's stats and loyalty rate.
 * ImposeTax and UseDiamond use effectPower instead.
 */
using UnityEngine;
using UnityEngine.Events;

namespace LastSaga.Scripts.Castle
{
    /// <summary>
    /// 平時活動フェーズ管理クラス
    /// </summary>
    public class PoliticsPhase : MonoBehaviour
    {
        [SerializeField] private ChoiceUiCanvas choiceUiCanvas;

        /// <summary>
        /// 平時活動フェーズ完了時のアクション
        /// </summary>
        public UnityAction OnCompleted;

        /// <summary>
        /// フェーズ終了後に表示するメッセージ
        /// </summary>
        public string NoticeMessage;


        /// <summary>
        /// 平時活動フェーズ開始
        /// </summary>
        public void PhaseStart()
        {
            choiceUiCanvas.Show(ChoiceUiCanvas.UiGroups.Politics, PhaseEnd);
        }

        public void PhaseEnd(ChoiceUiCanvas.AffairsAction selectedAction, int useValue, int effectPower, int selectedUnitId)
        {
            CountryData country = SingletonMonoBehaviour<DataManager>.Instance.Country;

            // 選択した配置武将
            UnitTable.Entity selectedUnit = null;
            float rateByLoyalty = 0f;
            // -1 from the selector means no unit; in that case the loyalty rate stays 0 and
            // selectedUnit stays null.
            if (selectedUnitId != -1)
            {
                selectedUnit = UnitTable.Instance.Datas[selectedUnitId];
                rateByLoyalty = GameParameters.PerformanceRateTableByLoyalty[country.IndexByLoyalty(selectedUnitId)];
            }

            switch (selectedAction)
            {
                case ChoiceUiCanvas.AffairsAction.Pioneer:
                    country.Capital -= useValue;
                    // E.g. Political 70, rate 1.0 and 2500 capital spent add (int)(70*1*2500/2500)
                    // = 70 national power.
                    country.NationalPower += (int)(selectedUnit.Political * rateByLoyalty * useValue / 2500f);
                    NoticeMessage = CreateMessage("国力", "資金", selectedUnit.Political * useValue / 2500, useValue, rateByLoyalty);
                    break;

                case ChoiceUiCanvas.AffairsAction.Subjugation:
                    // Paid in soldiers rather than money, with a divisor of 20000; e.g. Military
                    // 80, rate 1 and 5000 troops add 20 popularity.
                    country.MilitaryForces -= useValue;
                    country.Popularity += (int)(selectedUnit.Military * rateByLoyalty * useValue / 20000f);
                    NoticeMessage = CreateMessage("支持", "兵力", selectedUnit.Military * useValue / 20000, useValue, rateByLoyalty);
                    break;

                case ChoiceUiCanvas.AffairsAction.Giving:
                    country.Capital -= useValue;
                    // The added 1 sits outside the cast, so a gift whose scaled part truncates to
                    // 0 still raises popularity by 1. E.g. Political 50, rate 1 and 1000 spent
                    // give 1 + (int)2.5 = 3.
                    country.Popularity += 1 + (int)(selectedUnit.Political * rateByLoyalty * useValue / 20000f);
                    NoticeMessage = CreateMessage("支持", "資金", selectedUnit.Political * useValue / 20000, useValue, rateByLoyalty);
                    break;

                case ChoiceUiCanvas.AffairsAction.ImposeTax:
                    // The message is built from pre-tax Popularity. The tax is Popularity ×
                    // effectPower; e.g. popularity 40 with effectPower 10 yields 400 capital, and
                    // the tax costs 1 + useValue popularity.
                    NoticeMessage = CreateMessage("資金", "支持", country.Popularity * effectPower, 1 + useValue);
                    country.Capital += country.Popularity * effectPower;
                    country.Popularity -= (1 + useValue);
                    break;

                case ChoiceUiCanvas.AffairsAction.UseDiamond:
                    // Diamonds come from the profile; effectPower is the capital gained.
                    SingletonMonoBehaviour<DataManager>.Instance.Profile.DiamondNum -= useValue;
                    country.Capital += effectPower;
                    NoticeMessage = CreateMessage("資金", "ダイヤ", effectPower, useValue);
                    break;
            }

            // Called for every action, including when no unit was chosen.
            country.UpdateUnitLoyalty(selectedUnitId);

            // Raised last, so listeners see the new country values and NoticeMessage.
            if (OnCompleted != null) OnCompleted();
        }

        /// <summary>
        /// 平時活動メッセージ作成
        /// </summary>
        /// <param name="addResourceName">増加したリソースの名前</param>
        /// <param name="reduceResourceName">減少するリソースの名前</param>
        /// <param name="addBase">増加したリソースの数</param>
        /// <param name="reduceBase">減少したリソースの数</param>
        /// <param name="performanceRate">武将の能力による反映率（適応日外交／国内のときに使用）</param>
        /// <returns></returns>
        private string CreateMessage(string addResourceName, string reduceResourceName, int addBase, int reduceBase,
            float performanceRate = 1f)
        {
            string msg = $"{addResourceName}が{addBase}増加。{reduceResourceName}が{reduceBase}減りました。";
            // Same rule as the wartime builder, apart from the closing punctuation. E.g. rate 1.5
            // with addBase 10 adds a gain line of (int)(0.5*10) = 5; a rate of exactly 1 adds
            // nothing.
            if (Mathf.Abs(1f - performanceRate) > float.Epsilon)
            {
                if (performanceRate - 1f > 0f)
                {
                    msg += $"\n（武将の努力で{addResourceName}がさらに{(int)((performanceRate - 1f) * addBase)}増加）";
                }
                else
                {
                    msg += $"\n（武将の怠慢で{addResourceName}がさらに{(int)((1f - performanceRate) * addBase)}減少）";
                }
            }
            return msg;
        }
    }
}
