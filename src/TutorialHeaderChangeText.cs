/*
 * Fills in tutorial header texts: each entry containing {NUMBER} gets its 1-based array index
 * there and 12 for {TOTAL}. Update runs the pass again while the first entry still holds the
 * placeholder.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using UnityEngine.UI;

public class TutorialHeaderChangeText : MonoBehaviour
{
    public Text[] tutorialnumberText;
    void Start()
    {
        UpdateText();
    }

    void UpdateText()
    {
        for (int i = 0; i < tutorialnumberText.Length; i++)
        {
            if (tutorialnumberText[i].text.Contains("{NUMBER}"))
            {
                string input = tutorialnumberText[i].text;

                string pattern1 = "{NUMBER}";
                // The index is 0-based, so the third Text in the array reads 3.
                string replacement1 = (i+1).ToString();

                string pattern2 = "{TOTAL}";
                string replacement2 = "12";

                string result1 = Regex.Replace(input, pattern1, replacement1);
                string result2 = Regex.Replace(result1, pattern2, replacement2);

                tutorialnumberText[i].text = result2;
            }
        }
    }

    void Update()
    {
        if (tutorialnumberText[0].text.Contains("{NUMBER}"))
        {
            UpdateText();
        }
    }
}
