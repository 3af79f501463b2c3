/*
 * Drives a two-step choice menu for either the politics or the military group. Show fills the
 * shared buttons with action labels. A first press picks a row of AffairsButtons and relabels the
 * same buttons with amounts, and a second press resolves one cell of that row. Most actions then
 * open SelectUnitCanvas and finish only when a unit is picked, while tax, conscription and diamond
 * sales finish at once. Finishing hides the canvas and passes action, resource, effect and unit id
 * to the callback given to Show; cancel and an aborted unit pick return to the first step.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChoiceUiCanvas : MonoBehaviour
{
    [SerializeField]
    Text leaderSpeechText;
    [SerializeField]
    Button[] mainChoiceButtons;
    [SerializeField]
    Button mapButton;
    public Button functionButton;
    [SerializeField]
    SelectUnitCanvas selectUnitCanvas;
    [SerializeField]
    MapCanvas mapCanvas;
    [SerializeField]
    LastSaga.Scripts.Castle.DiamondSaleUiCanvas diamondSaleUiCanvas;

    /// <summary>
    /// Cast to int, this picks the LeaderSpeechTexts row and, multiplied by five, the first
    /// AffairsButtons row of the group's block.
    /// </summary>
    UiGroups nowUiGroups;
    /// <summary>
    /// Decides what the next press of a main button means. It is reset to SelectAction by Show, by
    /// cancel, by a diamond purchase and by an aborted unit pick.
    /// </summary>
    OperationPhase nowPhase = OperationPhase.SelectAction;
    /// <summary>
    /// Column picked in the first step. It is kept while the second step runs because the same
    /// buttons are reused for the amounts.
    /// </summary>
    int selectedActionIndex;
    int selectedConsumptionIndex;
    UnityAction<AffairsAction, int, int, int> closeCallback;

    /// <summary>
    /// Result of the last resolved choice, handed to closeCallback by Hide. selectUnitId is -1 for
    /// actions that need no unit.
    /// </summary>
    AffairsAction actedAction;
    int useResource;
    int effectPower;
    int selectUnitId;

    /// <summary>
    /// Labels for the first step, one row per group in UiGroups order. SetTextActionPhase indexes a
    /// row by button position, so a row needs at least as many entries as mainChoiceButtons has
    /// buttons.
    /// </summary>
    readonly string[][] ButtonActionTexts = new[]
    {
        new[]{
            "農地の開拓     <color='lime'>国力↑</color>   <color='Orange'>資金↓</color>",
            "治安を強化     <color='lime'>支持↑</color>   <color='Orange'>兵力↓</color>",
            "民への施し     <color='lime'>支持↑</color>   <color='Orange'>資金↓</color>",
            "民から徴収     <color='lime'>資金↑</color>   <color='Orange'>支持↓</color>",
            "<color='yellow'>ダイヤの売却・追加</color>",
        },
        new[]{
            "兵の訓練     <color='lime'>練度↑</color>   <color='Orange'>資金↓</color>",
            "兵の雇用     <color='lime'>兵力↑</color>   <color='Orange'>資金↓</color>",
            "兵の徴収     <color='lime'>兵力↑</color>   <color='Orange'>支持↓</color>",
            "出兵する",
            "<color='yellow'>ダイヤの売却・追加</color>",
        }
    };

    /// <summary>
    /// Indexed as [(int)nowUiGroups][selectedActionIndex] and shown as the leader's prompt in the
    /// consumption phase.
    /// </summary>
    readonly string[][] LeaderSpeechTexts = new[]
    {
        new[]{
            "開拓にいくら資金を投入しようか",
            "治安に何人の兵士を投入しようか",
            "民衆にいくら資金を施そうか",
            "民衆からいくら徴収しようか",
            "ダイヤをいくら換金しようか",
        },
        new[]{
            "訓練にいくら資金を投入しようか",
            "募兵にいくら資金を投入しようか",
            "民衆から何人くらい徴兵しようか",
            "侵攻にいくら兵士を投入しようか",
            "ダイヤをいくら換金しようか",
        }
    };

    /// <summary>
    /// Guide text for SelectUnitCanvas, indexed by (int)AffairsAction, so its order must match the
    /// enum's eleven members.
    /// </summary>
    readonly string[] unitSelectGuideMessages = new[]
     {
         "農地開拓：政治力が影響",
         "治安強化：軍事力が影響",
         "施し：政治力が影響",
         "（徴収）",
         "（ダイヤ資金化）",
         "訓練：軍事力が影響",
         "募兵：政治力が影響",
         "（徴兵）",
         "出兵",
         "（ダイヤ購入）",
         "（キャンセル）"
     };

    /// <summary>
    /// The row is selectedActionIndex + (int)nowUiGroups * 5, so politics uses rows 0-4 and military
    /// rows 5-9. The column is the button pressed in the consumption phase. Args1 is a percentage
    /// or count, and Args2 is a cap or multiplier, depending on the action.
    /// </summary>
    public ButtonParameter[,] AffairsButtons = new ButtonParameter[10, 5]
    {
        {
            new ButtonParameter(AffairsAction.Pioneer, 10, 500),
            new ButtonParameter(AffairsAction.Pioneer, 20, 1000),
            new ButtonParameter(AffairsAction.Pioneer, 30, 1500),
            new ButtonParameter(AffairsAction.Pioneer, 40, 2000),
            new ButtonParameter(AffairsAction.Cancel, 0, 0),
        },
        {
            new ButtonParameter(AffairsAction.Subjugation, 10, 500),
            new ButtonParameter(AffairsAction.Subjugation, 20, 1000),
            new ButtonParameter(AffairsAction.Subjugation, 30, 1500),
            new ButtonParameter(AffairsAction.Subjugation, 40, 2000),
                        new ButtonParameter(AffairsAction.Cancel, 0, 0),
        },
        {
            new ButtonParameter(AffairsAction.Giving, 10, 500),
            new ButtonParameter(AffairsAction.Giving, 20, 1000),
            new ButtonParameter(AffairsAction.Giving, 30, 1500),
            new ButtonParameter(AffairsAction.Giving, 40, 2000),
                        new ButtonParameter(AffairsAction.Cancel, 0, 0),
        },
        {
            new ButtonParameter(AffairsAction.ImposeTax, 5, 10),
            new ButtonParameter(AffairsAction.ImposeTax, 10, 20),
            new ButtonParameter(AffairsAction.ImposeTax, 15, 30),
            new ButtonParameter(AffairsAction.ImposeTax, 20, 40),
                        new ButtonParameter(AffairsAction.Cancel, 0, 0),
        },
        {
            new ButtonParameter(AffairsAction.UseDiamond, 1, 1000),
            new ButtonParameter(AffairsAction.UseDiamond, 2, 2500),
            new ButtonParameter(AffairsAction.UseDiamond, 3, 5000),
            new ButtonParameter(AffairsAction.BuyDiamond, 0, 0),
                        new ButtonParameter(AffairsAction.Cancel, 0, 0),
        },
        {
            new ButtonParameter(AffairsAction.Training, 10, 500),
            new ButtonParameter(AffairsAction.Training, 20, 1000),
            new ButtonParameter(AffairsAction.Training, 30, 1500),
            new ButtonParameter(AffairsAction.Training, 40, 2000),
                        new ButtonParameter(AffairsAction.Cancel, 0, 0),
        },
        {
            new ButtonParameter(AffairsAction.Recruit, 10, 500),
            new ButtonParameter(AffairsAction.Recruit, 20, 1000),
            new ButtonParameter(AffairsAction.Recruit, 30, 1500),
            new ButtonParameter(AffairsAction.Recruit, 40, 2000),
                        new ButtonParameter(AffairsAction.Cancel, 0, 0),
        },
        {
            new ButtonParameter(AffairsAction.Conscription, 5, 10),
            new ButtonParameter(AffairsAction.Conscription, 10, 20),
            new ButtonParameter(AffairsAction.Conscription, 15, 30),
            new ButtonParameter(AffairsAction.Conscription, 20, 40),
                        new ButtonParameter(AffairsAction.Cancel, 0, 0),
        },
        {
            new ButtonParameter(AffairsAction.Sally, 30, 0),
            new ButtonParameter(AffairsAction.Sally, 50, 0),
            new ButtonParameter(AffairsAction.Sally, 70, 0),
            new ButtonParameter(AffairsAction.Sally, 90, 0),
                        new ButtonParameter(AffairsAction.Cancel, 0, 0),
        },
        {
            new ButtonParameter(AffairsAction.UseDiamond, 1, 1000),
            new ButtonParameter(AffairsAction.UseDiamond, 2, 2500),
            new ButtonParameter(AffairsAction.UseDiamond, 3, 5000),
            new ButtonParameter(AffairsAction.BuyDiamond, 0, 0),
                        new ButtonParameter(AffairsAction.Cancel, 0, 0),
        }
    };

    void Start()
    {
        for (var i = 0; i < mainChoiceButtons.Length; i++)
        {
            // Copying i into setIndex gives each listener its own index. Capturing the loop
            // variable itself would make every button report the value i has after the loop ends.
            var setIndex = i;
            mainChoiceButtons[i].onClick.AddListener(() => Choice(setIndex));
        }
        // The map button opens MapCanvas in either step without changing nowPhase.
        mapButton.onClick.AddListener(()=> mapCanvas.Show(true, false));
    }

    /// <summary>
    /// Shared handler for all main buttons; what buttonIndex means depends on nowPhase.
    /// </summary>
    void Choice(int buttonIndex)
    {
        if (nowPhase == OperationPhase.SelectAction)
        {
            selectedActionIndex = buttonIndex;
            nowPhase = OperationPhase.SelectConsumption;

            // Every button is re-enabled for the amount step, since SetTextActionPhase may have
            // disabled some and no affordability check is made here.
            foreach (var button in mainChoiceButtons)
            {
                button.enabled = true;
            }

            SetTextConsumptionPhase();
        }
        else
        {
            // In the second step the index is the AffairsButtons column. ExecButtonAction can
            // leave nowPhase unchanged, for example on a diamond sale with too few diamonds, so a
            // later press still resolves within the same row.
            selectedConsumptionIndex = buttonIndex;
            ExecButtonAction();
        }
    }

    /// <summary>
    /// Entry point for each round. The canvas is activated and relabelled for the group, and
    /// callback replaces any earlier one; it receives (action, useResource, effectPower,
    /// selectUnitId) when a choice finishes.
    /// </summary>
    public void Show(UiGroups showUiGroup, UnityAction<AffairsAction, int, int,int> callback)
    {
        gameObject.SetActive(true);
        nowUiGroups = showUiGroup;
        nowPhase = OperationPhase.SelectAction;
        SetTextActionPhase();
        closeCallback = callback;
    }

    /// <summary>
    /// The callback runs after deactivation, so the receiver sees the menu already closed. With no
    /// callback set, the result is dropped.
    /// </summary>
    void Hide()
    {
        gameObject.SetActive(false);
        if (closeCallback == null) return;
        closeCallback(actedAction, useResource, effectPower, selectUnitId);
    }

    /// <summary>
    /// Lets DiamondSaleUiCanvas overwrite the speech text while its panel is open;
    /// PhaseHukidashiMessage restores the group prompt.
    /// </summary>
    public void SetHukidashiMessage(string message)
    {
        leaderSpeechText.text = message;
    }

    public void PhaseHukidashiMessage()
    {
        leaderSpeechText.text = nowUiGroups == UiGroups.Politics ? "政治は何を行おうか" : "軍事は何を行おうか";
    }

    /// <summary>
    /// Relabels the buttons for the first step and enables each one by what the country currently
    /// has.
    /// </summary>
    void SetTextActionPhase()
    {
        PhaseHukidashiMessage();

        string[] texts;
        if (nowUiGroups == UiGroups.Politics) texts = ButtonActionTexts[0];
        else texts = ButtonActionTexts[1];

        for (var index = 0; index < mainChoiceButtons.Length; index++)
        {
            if (nowUiGroups == UiGroups.Politics)
            {
                // Politics buttons 0 and 2 spend capital, so they stay disabled at zero or
                // negative capital. A disabled Button component ignores clicks.
                if (index == 0 || index == 2)
                {
                    mainChoiceButtons[index].enabled = 0 < DataManager.Instance.Country.Capital;
                }
                else
                {
                    mainChoiceButtons[index].enabled = true;
                }
            }
            else
            {
                // In the military group, buttons 0 and 1 spend capital and button 3 sends troops,
                // which needs at least 100 military forces. For example, 99 forces leave button 3
                // disabled.
                if (index == 0 || index == 1)
                {
                    mainChoiceButtons[index].enabled = 0 < DataManager.Instance.Country.Capital;
                }
                else if (index == 3)
                {
                    mainChoiceButtons[index].enabled = 100 <= DataManager.Instance.Country.MilitaryForces;
                }
                else
                {
                    mainChoiceButtons[index].enabled = true;
                }
            }

            // Each button needs a Text child. Each texts row has five entries, so more than five
            // buttons would overrun it.
            mainChoiceButtons[index].GetComponentInChildren<Text>().text = texts[index];
        }
    }

    void SetTextConsumptionPhase()
    {
        // For example, military with action 3 shows the prompt at [1][3].
        leaderSpeechText.text = LeaderSpeechTexts[(int)nowUiGroups][selectedActionIndex];

        for (var index = 0; index < mainChoiceButtons.Length; index++)
        {
            mainChoiceButtons[index].GetComponentInChildren<Text>().text = ChoiseButtonText(index);
        }
    }

    /// <summary>
    /// Builds the amount label for one cell from the current country values, using the same
    /// formulas as ExecButtonAction except for tax and conscription.
    /// </summary>
    string ChoiseButtonText(int buttonIndex)
    {
        var country = DataManager.Instance.Country;
        // Row offset: military action 1 maps to row 1 + 1 * 5 = 6.
        var parameter = AffairsButtons[selectedActionIndex + (int)nowUiGroups * 5, buttonIndex];

        switch (parameter.PressedBehaviour)
        {
            case AffairsAction.Pioneer:
            case AffairsAction.Giving:
            case AffairsAction.Training:
            case AffairsAction.Recruit:
                // For example, capital 3000 with (20, 1000) shows 600 G. With capital 8000, the
                // 1600 is capped to 1000 G.
                return RoundUseResource(country.Capital, parameter.Args1, parameter.Args2) + " G";

            case AffairsAction.Subjugation:
                return RoundUseResource(country.MilitaryForces, parameter.Args1, parameter.Args2) + " 人";

            // The label multiplies popularity by Args2, so popularity 50 with Args2 20 shows 1000
            // G. ExecButtonAction instead uses Args2 as effectPower and spends popularity * Args1
            // / 100.
            case AffairsAction.ImposeTax:
                return DataManager.Instance.Country.Popularity * parameter.Args2 + " G";

            case AffairsAction.Conscription:
                return DataManager.Instance.Country.Popularity * parameter.Args2 + " 人";

            case AffairsAction.Sally:
                // Percentage of forces with integer division; for example, 1050 forces at 30 gives
                // 315.
                return DataManager.Instance.Country.MilitaryForces * parameter.Args1 / 100 + " 人";

            case AffairsAction.UseDiamond:
                return parameter.Args2 + " G ／ " + parameter.Args1 + "コ売却";

            case AffairsAction.BuyDiamond:
                return "<color='yellow'>ダイヤを追加</color>";

            case AffairsAction.Cancel:
                return "やめる";

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Resolves the chosen cell. It fills the result fields, then either finishes through Hide,
    /// hands off to unit selection, or returns to the first step.
    /// </summary>
    void ExecButtonAction()
    {
        var country = DataManager.Instance.Country;
        var parameter = AffairsButtons[selectedActionIndex + (int)nowUiGroups * 5, selectedConsumptionIndex];

        actedAction = parameter.PressedBehaviour;
        // Cleared so that paths which compute no resource do not carry a value over from an
        // earlier choice.
        useResource = 0;

        switch (parameter.PressedBehaviour)
        {
            case AffairsAction.Pioneer:
            case AffairsAction.Giving:
            case AffairsAction.Training:
            case AffairsAction.Recruit:
                useResource = RoundUseResource(country.Capital, parameter.Args1, parameter.Args2);
                // The effect stays zero here; the unit picked later finishes the choice through
                // CloseSelectUnitUi.
                effectPower = 0;
                OpenSelectUnitUi(actedAction);
                break;

            case AffairsAction.Subjugation:
                useResource = RoundUseResource(country.MilitaryForces, parameter.Args1, parameter.Args2);
                effectPower = 0;
                OpenSelectUnitUi(actedAction);
                break;

            case AffairsAction.ImposeTax:
            case AffairsAction.Conscription:
                // Both actions spend a truncated share of popularity: popularity 55 with Args1 10
                // gives 5, and Args2 becomes effectPower. No unit is needed, so selectUnitId is -1
                // and the choice finishes immediately.
                useResource = DataManager.Instance.Country.Popularity * parameter.Args1 / 100;
                effectPower = parameter.Args2;
                selectUnitId = -1;
                Hide();
                break;

            case AffairsAction.Sally:
                useResource = DataManager.Instance.Country.MilitaryForces * parameter.Args1 / 100;
                effectPower = 0;
                OpenSelectUnitUi(actedAction);
                break;

            case AffairsAction.UseDiamond:
                // With fewer diamonds than this cell needs, no callback fires and the menu stays
                // in the second step, so the player can press another amount.
                if (DataManager.Instance.Profile.DiamondNum < parameter.Args1) return;
                // Args1 is the diamond count and Args2 the gold shown on the label; they are
                // passed on as useResource and effectPower.
                useResource = parameter.Args1;
                effectPower = parameter.Args2;
                selectUnitId = -1;
                Hide();
                break;

            case AffairsAction.BuyDiamond:
                // The menu is reset to the first step before the sale panel opens, so after that
                // panel closes the player picks an action again.
                nowPhase = OperationPhase.SelectAction;
                SetTextActionPhase();
                diamondSaleUiCanvas.Show();
                break;

            case AffairsAction.Cancel:
                nowPhase = OperationPhase.SelectAction;
                SetTextActionPhase();
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Takes a percentage of resourceValue, truncated toward zero, then caps it at limit. For
    /// example, (2500, 30, 1500) gives 750, and (9000, 30, 1500) gives 1500.
    /// </summary>
    int RoundUseResource(int resourceValue, int rate, int limit)
    {
        var value = resourceValue * rate / 100;
        return limit < value ? limit : value;
    }

    /// <summary>
    /// SelectUnitCanvas calls CloseSelectUnitUi back with the picked unit id or -1.
    /// </summary>
    void OpenSelectUnitUi(AffairsAction action)
    {
        selectUnitCanvas.Show(unitSelectGuideMessages[(int)action], CloseSelectUnitUi);
    }

    /// <summary>
    /// -1 means the unit pick was aborted, so the whole choice restarts at the first step instead
    /// of returning to the amount buttons.
    /// </summary>
    void CloseSelectUnitUi(int unitId)
    {
        if (unitId != -1)
        {
            selectUnitId = unitId;
            Hide();
        }
        else
        {
            nowPhase = OperationPhase.SelectAction;
            SetTextActionPhase();
        }
    }

    /// <summary>
    /// Order matters, because (int) of a member indexes unitSelectGuideMessages.
    /// </summary>
    public enum AffairsAction
    {
        Pioneer,
        Subjugation,
        Giving,
        ImposeTax,
        UseDiamond,
        Training,
        Recruit,
        Conscription,
        Sally,
        BuyDiamond,
        Cancel,
    }

    public enum OperationPhase
    {
        SelectAction,
        SelectConsumption,
    }

    /// <summary>
    /// The values double as indexes: 0 and 1 select text rows and, multiplied by five, the
    /// AffairsButtons block.
    /// </summary>
    public enum UiGroups
    {
        Politics,
        MilitaryAffairs,
    }

    /// <summary>
    /// One cell of AffairsButtons. PressedBehaviour chooses the branch in ChoiseButtonText and
    /// ExecButtonAction, which read Args1 and Args2.
    /// </summary>
    public class ButtonParameter
    {
        public AffairsAction PressedBehaviour;
        public int Args1;
        public int Args2;
        public int Args3;

        public ButtonParameter(AffairsAction pressedBehaviour, int args1, int args2, int args3=0)
        {
            PressedBehaviour = pressedBehaviour;
            Args1 = args1;
            Args2 = args2;
            Args3 = args3;
        }
    }
}
