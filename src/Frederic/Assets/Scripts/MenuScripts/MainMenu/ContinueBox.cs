/*
 * Fills the continue box from the saved level and difficulty. It picks the level picture, shows
 * only the difficulty object whose index matches, and spells the level number with one digit
 * sprite per digit.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContinueBox : MonoBehaviour
{
    public Image level;
    public Image number1;
    public Image number2;

    public UnityEngine.Sprite[] numbers;
    public UnityEngine.Sprite[] levels;
    public GameObject[] difficulties;

    public void SetAvailable(bool available)
    {
        gameObject.SetActive(available);
    }

    public void SetupContinue(Enums.FredericLevel fredericLevel, Enums.Difficulty difficulty)
    {
        fredericLevel = (Enums.FredericLevel) Mathf.Clamp((int) fredericLevel, 0, levels.Length - 1);

        level.sprite = levels[(int)fredericLevel];

        // show only the stars of the given difficulty
        for (int i = 0; i < difficulties.Length; i++)
            difficulties[i].SetActive((int)difficulty == i);
        
        // The displayed number is one-based: level index 9 becomes "10" and is drawn as numbers[1]
        // then numbers[0], since each character minus '0' gives its digit.
        string levelNum = ((int) fredericLevel + 1).ToString();

        if (levelNum.Length == 1)
        {
            number1.sprite = numbers[levelNum[0] - '0'];
            number2.gameObject.SetActive(false);
        }
        else
        {
            number1.sprite = numbers[levelNum[0] - '0'];
            number2.sprite = numbers[levelNum[1] - '0'];
            number2.gameObject.SetActive(true);
        }
    }
}
