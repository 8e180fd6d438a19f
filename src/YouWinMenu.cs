/*
 * Win screen. It shows the score, scales the stars in one after another and, for each resource
 * tracker, shows its progress and flies small copies of the resource icon toward a counter found
 * by name. A delayed call tied to this object pops PostgameMenu five seconds after ShowWin.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class YouWinMenu : MonoBehaviour
{
    public GameObject ScoreTxt;

    public Image[] starImages;
    public Image[] resourceImages;
    public Text[] resourceText;
    public GameObject[] resourceDestinations;

    public void ShowWin(int score, ResourceTrackerModel[] resourceTrackers)
    {
        setScore(score);
        setStars(score);
        setResources(resourceTrackers);

        LeanTween.delayedCall(gameObject, 5f, () => {
            CloseYouWin();
        });
    }

    public void CloseYouWin()
    {
        MenuManager.PopMenu("PostgameMenu", 0.25f, false);
    }

    private void setScore(int score) {
        ScoreTxt.GetComponent<Text>().text = score.ToString();
    }

    /// <summary>
    /// The score is not used here, so every star image animates whatever the result.
    /// </summary>
    private void setStars(int score) {
        for (int i = 0; i < starImages.Length; i++) {
            RectTransform starTransform = starImages[i].GetComponent<RectTransform>();
            starTransform.localScale = new Vector2(0.1f, 0.1f);

            // Each star grows from 0.1 to full scale over 0.5 seconds, starting i times 0.5
            // seconds in. Star 0 starts at once, star 1 at 0.5 seconds and star 2 at 1 second, so
            // each begins as the previous one finishes.
            LeanTween.scale(starTransform, new Vector2(1f, 1f), 0.5f).setDelay(i * 0.5f); 
        }
    }

    private void setResources(ResourceTrackerModel[] resourceTrackers) {
        if (resourceTrackers == null) return;
        for (int i = 0; i < resourceTrackers.Length; i++) {

            Vector3 endPos = Vector3.zero;
            // Only indices 0 to 2 have named destinations, so a fourth tracker would fly its icons
            // to the world origin. The named objects and their Image children must exist, since
            // the results are used without a check. resourceText and resourceImages need at least
            // as many entries as there are trackers.
            if (i == 0) {
                endPos = GameObject.Find("ResourceAText").transform.Find("Image").transform.position;
            }
            else if (i == 1) {
                endPos = GameObject.Find("ResourceBText").transform.Find("Image").transform.position;
            }
            else if (i == 2) {
                endPos = GameObject.Find("ResourceCText").transform.Find("Image").transform.position;
            }
            // The 1-based index selects sprites such as resource1_0 for the first tracker.
            initResource(resourceTrackers[i], resourceText[i], resourceImages[i], endPos, (i + 1));
        }
    }

    private void initResource(ResourceTrackerModel tracker, Text rText, Image rImage, Vector3 endPos, int index) {
        rText.text  =  tracker.Progress.ToString();

        int numFlyingResources = getNumFlyingResources(tracker.Progress);

        for (int i = 0; i < numFlyingResources; i++) {
            // Each icon is a new 25 by 25 Image placed at the resource icon under the same parent.
            // Icon i waits 0.5 + i times 0.1 seconds, so three icons leave at 0.5, 0.6 and 0.7
            // seconds. Each moves for 1.5 seconds and is destroyed on arrival.
            GameObject flyingObject = new GameObject();

            flyingObject.transform.SetParent(rImage.transform.parent);
            Image iObject = flyingObject.AddComponent<Image>();
            iObject.sprite = GameResourceManager.instance.LoadSprite("resource" + index + "_0");
            iObject.transform.position = rImage.transform.position;
            RectTransform scaleSize = iObject.GetComponent<RectTransform>();
            scaleSize.localScale = new Vector3(1, 1, 1);
            scaleSize.sizeDelta = new Vector2(25, 25);
            LeanTween.delayedCall(gameObject, 0.5f + i * 0.1f, () => { 
                LeanTween.move(flyingObject, endPos, 1.5f).setEase(LeanTweenType.easeInOutQuad).
                setOnComplete(() => {
                    GameObject.Destroy(flyingObject);
                });
            });
        }
        
    }

    private int getNumFlyingResources(int progress) {
        int numDestinations = 0;
        if (progress > 0) {
            // There is one flying icon per started hundred: progress 250 gives 3, 100 gives 1 and
            // 1 gives 1, while zero or negative progress gives none.
            numDestinations = (int) Mathf.Ceil(progress / 100f);
        }
        return numDestinations;
    }
}
