/*
 * Holds one play-through's serializable state: unit roster slots, clamped national stats, event
 * random numbers, reserved scenario data and enemy castle garrisons. Init resets everything and
 * ends by calling SetReignMonth(0). SetReignMonth is the monthly step: it rerolls the event
 * numbers, regenerates enemy garrisons and returns queued soldiers and injured units. Unit details
 * come from UnitTable by Id, and the Index* methods map a held unit's loyalty or stats onto
 * GameParameters threshold arrays. Garrison entries line up index by index with
 * EnemyTable.Instance.Datas, and JudgeEndingNo scans EndingConditionTable in row order.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class CountryData
{
    /// <summary>
    /// One roster slot; an Id of -1 marks the slot as empty, which is how Init, AddUnit, UnitNum
    /// and ReduceUnitLoyalty treat it.
    /// </summary>
    [Serializable]
    public class UnitInfo
    {
        public enum WorkState
        {
            Stay,       //不活動
            Injured,    //負傷
        }

        public int Id = 0;                      //標準 0
        public int Loyalty = 0;                 //忠誠度
        /// <summary>
        /// Compared by exact equality with the month passed to SetReignMonth, so a unit returns
        /// only in that exact month.
        /// </summary>
        public int ComebackMonth = 0;           //復帰予定の(0始まり)×ヶ月目
        public UnitInfo.WorkState State = UnitInfo.WorkState.Stay;   //進行不能、通常など状態      
    }

    /// <summary>
    /// A batch of soldiers waiting to rejoin MilitaryForces, either when SetReignMonth reaches
    /// Month or all at once in AllComeback.
    /// </summary>
    [Serializable]
    public class ComebackMilitaryInfo
    {
        public int Month;
        public int Militarys; //合計復帰兵士数

        public ComebackMilitaryInfo(int month, int militarys)
        {
            Month = month;
            Militarys = militarys;
        }
    }

    /// <summary>
    /// Fixes the length of HaveUnitInfos, so AddUnit fails once all 8 slots hold an Id other than
    /// -1.
    /// </summary>
    private const int UnitMax = 8; //登録できるエフィグルの最大数
    /// <summary>
    /// Sizes NowSoldierEnemyCastles; Init and SetReignMonth read EnemyTable.Instance.Datas at the
    /// same indexes, so that table needs at least this many rows.
    /// </summary>
    public const int EnemyCastleNum = 9; //エネミー城の数

    public int ReignMonth = 0; //治世(ゲーム内月)        

    //100月毎にイベント
    public int CheckPoint = 0;

    //ユニット(エフィグル)の状態     
    public UnitInfo[] HaveUnitInfos = new UnitInfo[UnitMax]; //保有ユニット(エフィグル)全情報
    public List<ComebackMilitaryInfo> ComebackMilitaryInfos = new List<ComebackMilitaryInfo>(); //兵士復帰予定情報

    //国力三要素
    [SerializeField]
    private int _militaryForces = 0; //兵力
    /// <summary>
    /// Clamped to 0..9999999: adding 5 to 9999998 stores 9999999, and any negative result stores 0.
    /// </summary>
    public int MilitaryForces
    {
        get { return _militaryForces; }
        set
        {
            if (value < 0)
            {
                _militaryForces = 0;
            }
            else if (9999999 < value)
            {
                _militaryForces = 9999999;
            }
            else
            {
                _militaryForces = value;
            }
        }
    }

    [SerializeField]
    private int _capital = 0; //資金
    /// <summary>
    /// Unlike the other stats, funds may go negative; they are clamped to -9999999..9999999.
    /// </summary>
    public int Capital
    {
        get { return _capital; }
        set
        {
            if (value < -9999999)
            {
                _capital = -9999999;
            }
            else if (9999999 < value)
            {
                _capital = 9999999;
            }
            else
            {
                _capital = value;
            }
        }
    }

    //城省略可能状態
    public int CapturedCastleNum = 0; //攻め落とした敵城の総数
    [SerializeField]
    private int _nationalPower = 0;
    /// <summary>
    /// The cap is read from CapturedCastleNum at the moment of the set: with 3 captured castles,
    /// setting 450 stores 300, and with 0 castles every set stores 0. Changing CapturedCastleNum
    /// later does not re-clamp the stored value.
    /// </summary>
    public int NationalPower
    {
        get { return _nationalPower; }
        set
        {
            int max = CapturedCastleNum * 100;
            if (value < 0)
            {
                _nationalPower = 0;
            }
            else if (max < value)
            {
                _nationalPower = max;
            }
            else
            {
                _nationalPower = value;
            }
        }
    }

    [SerializeField]
    private int _proficiency = 0; //熟練度
    /// <summary>
    /// Clamped to 0..999.
    /// </summary>
    public int Proficiency
    {
        get { return _proficiency; }
        set
        {
            if (value < 0)
            {
                _proficiency = 0;
            }
            else if (999 < value)
            {
                _proficiency = 999;
            }
            else
            {
                _proficiency = value;
            }
        }
    }

    public int _popularity = 0;//人望
    /// <summary>
    /// Clamped to 0..100.
    /// </summary>
    public int Popularity
    {
        get { return _popularity; }
        set
        {
            if (value < 0)
            {
                _popularity = 0;
            }
            else if (100 < value)
            {
                _popularity = 100;
            }
            else
            {
                _popularity = value;
            }
        }
    }

    //イベント情報
    //乱数
    public int RandomNumForEvent = 0; //イベント選出の抽選の数字
    public int RandomNumForResult = 0; //イベント結果表示の数字
    public int RandomNumForAppearance = 0; //設定した出現率を参照して発生するイベントを決める際の数字

    //選んだ選択肢
    public int SelectedChoice = 0; //ユーザーが選んだ選択肢

    //再生予約してあるシナリオ
    public List<int> ReservedPlaySinarioMonths = new List<int>();
    public string ReservedSinarioName = string.Empty;

    //エネミー城の兵士数
    public int[] NowSoldierEnemyCastles = new int[EnemyCastleNum];

    //治世を文字列で返す ゲームスタートは00年00ヵ月目として表現
    public string StringReignMonth
    {
        get
        {
            // Splits the month count into years and months, e.g. ReignMonth 27 gives 27/12 = 2 and
            // 27%12 = 3, so "02年 03ヵ月".
            return string.Format("{0:D2}年 {1:D2}ヵ月", ReignMonth / 12, ReignMonth % 12);
        }
    }

    //Idが-1以外のUnitの数
    public int UnitNum
    {
        get
        {
            // Counts the slots whose Id is not -1; right after Init all 8 slots read as empty, so
            // this returns 0.
            return HaveUnitInfos.Count(unit => unit.Id != -1);
        }
    }

    //各要素を初期化
    public void Init()
    {
        //ユニット
        foreach (var unit in HaveUnitInfos)
        {
            // -1 is the empty-slot marker that AddUnit looks for.
            unit.Id = -1;
            unit.Loyalty = 0;

            unit.ComebackMonth = 0;
            unit.State = UnitInfo.WorkState.Stay;
        }

        MilitaryForces = 0;
        ComebackMilitaryInfos.Clear();

        Capital = 0;
        CapturedCastleNum = 0;
        // Set after CapturedCastleNum is zeroed, so the setter's cap is 0 here anyway.
        NationalPower = 0;

        Proficiency = 0;
        Popularity = 0;

        ReservedPlaySinarioMonths.Clear();
        ReservedSinarioName = string.Empty;

        // Fills each castle to its table maximum; the 5% regeneration in the SetReignMonth call
        // below is then clamped back to that maximum.
        for (int i = 0; i < NowSoldierEnemyCastles.Length; i++)
        {
            NowSoldierEnemyCastles[i] = EnemyTable.Instance.Datas[i].MilitaryForcesMax;
        }

        // Also resets CheckPoint to 0, rolls fresh random numbers and sets SelectedChoice to -1.
        SetReignMonth(0);
    }

    //治世(ゲーム内月)と乱数をセット
    public void SetReignMonth(int month)
    {
        ReignMonth = month;
        CheckPoint = 0;

        // The int overload of Random.Range excludes its upper bound, so each number lies in 0..99.
        RandomNumForEvent = UnityEngine.Random.Range(0, 100);
        RandomNumForResult = UnityEngine.Random.Range(0, 100);
        RandomNumForAppearance = UnityEngine.Random.Range(0, 100);

        // -1 stands for no choice made yet this month.
        SelectedChoice = -1;

        // Each castle regains 5% of its maximum, truncated, capped at the maximum: with a maximum
        // of 1000 and 980 soldiers, 980 + 50 = 1030 is clamped to 1000.
        for (int i = 0; i < NowSoldierEnemyCastles.Length; i++)
        {
            //回復値 : MilitaryForcesMaxの5％
            NowSoldierEnemyCastles[i] += (int)(EnemyTable.Instance.Datas[i].MilitaryForcesMax * 0.05);

            //回復値がMilitaryForcesMaxより多い場合はMilitaryForcesMaxで頭打ち
            if (EnemyTable.Instance.Datas[i].MilitaryForcesMax < NowSoldierEnemyCastles[i])
            {
                NowSoldierEnemyCastles[i] = EnemyTable.Instance.Datas[i].MilitaryForcesMax;
            }
        }

        //兵士復帰
        for (int i = ComebackMilitaryInfos.Count - 1; 0 <= i; i--)
        {
            // Walks backward so RemoveAt does not shift entries still to be visited; the break
            // means at most one queued entry with this month is returned per call.
            if (ComebackMilitaryInfos[i].Month == month)
            {
                // The MilitaryForces setter clamps the sum to 9999999.
                MilitaryForces += ComebackMilitaryInfos[i].Militarys;
                ComebackMilitaryInfos.RemoveAt(i);
                break;
            }
        }

        //ユニット復帰
        foreach (var unit in HaveUnitInfos)
        {
            // Every slot whose ComebackMonth equals the month goes back to Stay, whether or not it
            // was injured, including empty slots.
            if (unit.ComebackMonth == month)
            {
                unit.State = UnitInfo.WorkState.Stay;
            }
        }
    }

    //引数のユニットIdの追加
    public void AddUnit(int addUnitId)
    {
        // Takes the first slot with Id -1 and gives it the table's InitLoyalty; First throws
        // InvalidOperationException if no UnitTable row has that Id. With no free slot, only an
        // error is logged and the roster is unchanged.
        for (int i = 0; i < HaveUnitInfos.Length; i++)
        {
            //空いている場合
            if (HaveUnitInfos[i].Id != -1) continue;

            HaveUnitInfos[i].Id = addUnitId;
            HaveUnitInfos[i].Loyalty = UnitTable.Instance.Datas.First(data => data.Id == addUnitId).InitLoyalty;

            HaveUnitInfos[i].ComebackMonth = 0;
            HaveUnitInfos[i].State = UnitInfo.WorkState.Stay;
            return;
        }

        Debug.LogError("ユニット枠の空きがありません");
    }

    //選択しているセリフの人物の忠誠度の増減、及びその他のユニットの忠誠度を変動
    public void UpdateUnitLoyalty(int activeUnitId)
    {
        // The chosen unit gains loyalty first; ReduceUnitLoyalty then skips that same Id, so it
        // only gains while every other held unit loses.
        AddUnitLoyalty(activeUnitId);

        ReduceUnitLoyalty(activeUnitId);
    }

    //ユニットの性格に対応した加算値を足す
    private void AddUnitLoyalty(int targetUnitId)
    {
        //未選択の場合
        if (targetUnitId == -1) return;

        // The gain comes from AddLoyaltyTable indexed by the unit's Personality. Every slot
        // holding that Id gets it, capped at 100 with no lower clamp here.
        var addValue = GameParameters.AddLoyaltyTable[UnitTable.Instance.Datas.First(data => data.Id == targetUnitId).Personality];

        //忠誠度加算(ユニットの性格参照)
        foreach (var unit in HaveUnitInfos)
        {
            if (unit.Id != targetUnitId) continue;

            unit.Loyalty += addValue;

            if (100 < unit.Loyalty)
            {
                unit.Loyalty = 100;
            }
        }
    }

    //選択しているセリフ以外のユニットの忠誠度減算
    private void ReduceUnitLoyalty(int exclusionUnitId)
    {
        // Each held unit except the excluded one loses its personality's amount, with a floor of
        // 1: loyalty 3 minus 5 gives -2, which is stored as 1. When exclusionUnitId is -1, empty
        // slots are still skipped by the second check.
        foreach (var unit in HaveUnitInfos)
        {
            //交渉したユニットを除外
            if (unit.Id == exclusionUnitId) continue;
            //未登録
            if (unit.Id == -1) continue;

            //ユニットの性格参照
            unit.Loyalty -= GameParameters.ReduceLoyaltyTable[UnitTable.Instance.Datas.First(data => data.Id == unit.Id).Personality];

            if (unit.Loyalty < 1)
            {
                unit.Loyalty = 1;
            }
        }
    }

    //所持ユニットの忠誠度からインデックスを取得(SpecTableの行番号)
    public int IndexByLoyalty(int unitId)
    {
        // Defaults to 1 when the unit is not held, and the last matching slot wins. The loop
        // returns the highest index i ≥ 1 whose threshold is ≤ loyalty, else 0. With thresholds
        // {0, 30, 70} and loyalty 50: 70 > 50, then 30 ≤ 50, so 1 is returned. The threshold at
        // index 0 is never compared.
        var loyalty = 1;

        foreach (var unit in HaveUnitInfos)
        {
            if (unit.Id != unitId) continue;

            loyalty = unit.Loyalty;
        }

        for (var i = GameParameters.ThresholdsOfLoyalty.Length - 1; 0 < i; i--)
        {
            if (GameParameters.ThresholdsOfLoyalty[i] <= loyalty) return i;
        }

        return 0;
    }

    //指定したユニットの政治力からインデックスを取得(SpecTableの列番号)
    public int IndexByPolitical(int unitId)
    {
        // Same pattern as IndexByLoyalty, but it uses the unit's Political value from UnitTable
        // against ThresholdsOfSpec, and 1 when the unit is not held.
        var political = 1;

        foreach (var unit in HaveUnitInfos)
        {
            if (unit.Id != unitId) continue;

            political = UnitTable.Instance.Datas.First(data => data.Id == unit.Id).Political;
        }

        for (var i = GameParameters.ThresholdsOfSpec.Length - 1; 0 < i; i--)
        {
            if (GameParameters.ThresholdsOfSpec[i] <= political) return i;
        }

        return 0;
    }

    //指定したユニットの軍事力からインデックスを取得(SpecTableの列番号)
    public int IndexByMilitary(int unitId)
    {
        // Same pattern again, using the unit's Military value against ThresholdsOfSpec.
        var military = 1;

        foreach (var unit in HaveUnitInfos)
        {
            if (unit.Id != unitId) continue;

            military = UnitTable.Instance.Datas.First(data => data.Id == unit.Id).Military;
        }

        for (var i = GameParameters.ThresholdsOfSpec.Length - 1; 0 < i; i--)
        {
            if (GameParameters.ThresholdsOfSpec[i] <= military) return i;
        }

        return 0;
    }

    //治世100ヵ月ごとのイベント終了後、兵力を復帰させる
    public void AllComeback()
    {
        // Adds every queued batch regardless of its Month, with the setter clamping the total. It
        // then clears the queue and sets every slot to Stay regardless of ComebackMonth.
        foreach (var comebackMilitaryInfo in ComebackMilitaryInfos)
        {
            MilitaryForces += comebackMilitaryInfo.Militarys;
        }

        ComebackMilitaryInfos.Clear();

        foreach (var unit in HaveUnitInfos)
        {
            unit.State = UnitInfo.WorkState.Stay;
        }
    }

    //ゲームのエンディング分岐判定
    public int JudgeEndingNo()
    {
        // Units at 70 loyalty or more count toward each row's GoodLoyaltyUnitRequest.
        var goodLoyaltyUnitNum = HaveUnitInfos.Count(unitInfo => 70 <= unitInfo.Loyalty);

        //条件に合致するエンディングNoをリターン
        for (int i = 0; i < EndingConditionTable.Instance.Datas.Length; i++)
        {
            // The first row in table order that meets all three conditions wins, so row order is
            // priority. ReignMonth must be within MonthLimit, Popularity at least the request and
            // enough loyal units present. With ReignMonth 120, a row with MonthLimit 100 fails and
            // the scan moves to the next row.
            if (EndingConditionTable.Instance.Datas[i].MonthLimit >= ReignMonth && Popularity >= EndingConditionTable.Instance.Datas[i].PopularityRequest && EndingConditionTable.Instance.Datas[i].GoodLoyaltyUnitRequest <= goodLoyaltyUnitNum)
            {
                return i;
            }
        }

        //全ての条件に該当しなければ最下層のエンディング
        return EndingConditionTable.Instance.Datas.Length - 1;
    }
}
