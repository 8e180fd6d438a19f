/*
 * Fills the lose screen: it writes the score into ScoreTxt's Text and hides all three stars.
 * ClosePressed does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class YouLoseMenu : MonoBehaviour {
    public GameObject ScoreTxt;
    public GameObject star1;
    public GameObject star2;
    public GameObject star3;

    public void ShowLose(int score) {
        ScoreTxt.GetComponent<Text>().text = score.ToString();

        star1.SetActive(false);
        star2.SetActive(false);
        star3.SetActive(false);
    }
    
    public void ClosePressed() {

    }
}
