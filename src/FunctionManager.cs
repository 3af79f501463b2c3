/*
 * Switches a help screen between panels. Each tutorial, Question and Words handler activates its
 * own panel, deactivates the others and swaps ReturnButton for ReturnButton2. PushReturnButton2
 * hides every panel and shows ReturnButton again, while PushReturnButton leaves for the "Castle"
 * scene. The Tutorial0xButtonClick methods only forward to the matching Push methods, so either
 * name can be wired to a button. Every handler touches all the GameObject fields, so each must be
 * assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FunctionManager : MonoBehaviour
{
    /// <summary>
    /// ReturnButton leaves the screen, and ReturnButton2 closes whichever panel is open.
    /// </summary>
    public GameObject Tutorial01, Tutorial02, Tutorial03, Tutorial04, Question, Words, ReturnButton, ReturnButton2;

    public void Tutorial01ButtonClick()
    {
        PushTutorial01Button();
    }
    public void Tutorial02ButtonClick()
    {
        PushTutorial02Button();
    }
    public void Tutorial03ButtonClick()
    {
        PushTutorial03Button();
    }
    public void Tutorial04ButtonClick()
    {
        PushTutorial04Button();
    }

    // Use this for initialization   
    private void Start()
    {
        // Only the return buttons are set here; the panels keep the active state they have in the
        // scene.
        ReturnButton.SetActive(true);
        ReturnButton2.SetActive(false);
    }

    // Update is called once per frame   
    private void Update()
    { }

    public void PushReturnButton()
    {
        // Loads by scene name, so "Castle" must be in the build's scene list.
        SceneManager.LoadScene("Castle");
    }

    public void PushReturnButton2()
    {
        // Toggled rather than set false; since the button can only be clicked while visible, a
        // click always hides it.
        ReturnButton2.SetActive(!ReturnButton2.activeSelf);
        Tutorial01.SetActive(false);
        Tutorial02.SetActive(false);
        Tutorial03.SetActive(false);
        Tutorial04.SetActive(false);
        Question.SetActive(false);
        Words.SetActive(false);
        ReturnButton.SetActive(true);
    }
    /// <summary>
    /// This and the following handlers share one pattern: exactly one panel active, ReturnButton
    /// hidden and ReturnButton2 shown, so both return buttons are never visible together while a
    /// panel is open.
    /// </summary>
    public void PushTutorial01Button()
    {
        Tutorial01.SetActive(true);
        Tutorial02.SetActive(false);
        Tutorial03.SetActive(false);
        Tutorial04.SetActive(false);
        Question.SetActive(false);
        Words.SetActive(false);
        ReturnButton.SetActive(false);
        ReturnButton2.SetActive(true);
    }
    public void PushTutorial02Button()
    {
        Tutorial01.SetActive(false);
        Tutorial02.SetActive(true);
        Tutorial03.SetActive(false);
        Tutorial04.SetActive(false);
        Question.SetActive(false);
        Words.SetActive(false);
        ReturnButton.SetActive(false);
        ReturnButton2.SetActive(true);
    }
    public void PushTutorial03Button()
    {
        Tutorial01.SetActive(false);
        Tutorial02.SetActive(false);
        Tutorial03.SetActive(true);
        Tutorial04.SetActive(false);
        Question.SetActive(false);
        Words.SetActive(false);
        ReturnButton.SetActive(false);
        ReturnButton2.SetActive(true);
    }
    public void PushTutorial04Button()
    {
        Tutorial01.SetActive(false);
        Tutorial02.SetActive(false);
        Tutorial03.SetActive(false);
        Tutorial04.SetActive(true);
        Question.SetActive(false);
        Words.SetActive(false);
        ReturnButton.SetActive(false);
        ReturnButton2.SetActive(true);
    }
    public void QuestionButton()
    {
        Tutorial01.SetActive(false);
        Tutorial02.SetActive(false);
        Tutorial03.SetActive(false);
        Tutorial04.SetActive(false);
        Question.SetActive(true);
        Words.SetActive(false);
        ReturnButton.SetActive(false);
        ReturnButton2.SetActive(true);
    }
    public void WordsButton()
    {
        Tutorial01.SetActive(false);
        Tutorial02.SetActive(false);
        Tutorial03.SetActive(false);
        Tutorial04.SetActive(false);
        Question.SetActive(false);
        Words.SetActive(true);
        ReturnButton.SetActive(false);
        ReturnButton2.SetActive(true);
    }
}
