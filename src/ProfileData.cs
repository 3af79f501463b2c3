/*
 * Serializable player profile holding the name, reward diamonds, DiamondAcquiredTicks and which of
 * the 10 endings were achieved. Init clears the name and endings, sets 3 diamonds and zeroes the
 * tick value.
 */
using System;

using UnityEngine;

[Serializable]
public class ProfileData
{
    //プレイヤー名
    public string PlayerName;

    //報酬で入手したダイア
    [SerializeField]
    private int _diamondNum = 0;
    public int DiamondNum
    {
        get { return _diamondNum; }
        // Only the upper bound is enforced: setting 120 stores 99, while a negative value is
        // stored as given.
        set
        {
            _diamondNum = value;
            if (99 < _diamondNum)
            {
                _diamondNum = 99;
            }
        }
    }

    public long DiamondAcquiredTicks;

    //実績
    public bool[] AchievedEndings = new bool[10];

    //各要素を初期化
    public void Init()
    {
        //プレイヤー名初期化
        PlayerName = string.Empty;

        //実績初期化
        for (int i = 0; i < AchievedEndings.Length; i++)
        {
            AchievedEndings[i] = false;
        }

        //報酬リセット
        DiamondNum = 3;
        DiamondAcquiredTicks = 0L;
    }
}
