/*
 * Spins a prize wheel. SpinPressed hides the spin and close buttons, then tweens the wheel by a
 * random angle over SPIN_TIME while counter-rotating each reward cell's parent so the cells stay
 * upright. When the wheel tween finishes, ShowPrizePopup restores the buttons and shows the prize
 * panel with a fixed message, and DismissPrizePressed hides it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpinnerController : MonoBehaviour
{
   public GameObject NormalSpinner;
   public Image[] NormalRewardCells;
   public Button SpinButton;

   public Button CloseButton;
   public Text SpinAmountLabel;
    
   public GameObject PrizePanel;
   public Text PrizeDescriptionLabel;
   public Image PrizeIcon;

   /// <summary>
   /// Duration in seconds of both the wheel tween and the cell tweens; the two must match for the
   /// counter-rotation to cancel out.
   /// </summary>
   private float SPIN_TIME = 7;
                         
   	// Use this for initialization
   	void Start () 
   	{
		SoundManager.PlaySFX("popup_open");
	}
    
   	public void SpinPressed() {
        ShowOtherButtons(false);

        // Stop gap for Normal spinner
		if (NormalSpinner != null && !LeanTween.isTweening(NormalSpinner)) {
			SpinButton.gameObject.SetActive(false);
            // Random.Range with ints returns 2000 to 3999 degrees, which is several full turns.
            float endPosition = NormalSpinner.transform.localRotation.z + Random.Range(2000, 4000);
            // Rotate the cells the opposite way
            if (NormalRewardCells != null) {
                for (int i = 0; i < NormalRewardCells.Length; i++) {
                    // Rotating each cell's parent by the negative angle keeps its net orientation;
                    // for example, a wheel turn of +3000 pairs with a cell turn of −3000.
                    LeanTween.rotateAroundLocal(NormalRewardCells[i].transform.parent.gameObject, new Vector3(0, 0, -1), -endPosition, SPIN_TIME).setEase(LeanTweenType.easeOutQuad);
                }
			}                      
            // Only the wheel tween triggers the prize popup, so the cells add no extra callbacks.
            LeanTween.rotateAroundLocal(NormalSpinner, new Vector3(0, 0, -1), endPosition, SPIN_TIME).setEase(LeanTweenType.easeOutQuad).setOnComplete(() => {
                ShowPrizePopup("You won a thing!");
    });     
        }
    }

    private void ShowPrizePopup(string message) 
    {        
       SpinButton.gameObject.SetActive(true);
        ShowOtherButtons(true);
        if (PrizePanel != null) {
            if (PrizeDescriptionLabel != null) {
               PrizeDescriptionLabel.text = message;
            }

            if (PrizeIcon != null) {
  
                
            }            

            PrizePanel.SetActive(true);         
        }    
	}

    public void DismissPrizePressed() {
        if (PrizePanel != null) {           
            PrizePanel.SetActive(false);
        }
    }
    

	public void CloseButtonPressed() {
		SoundManager.PlaySFX("popup_close");    	     
	}

    /// <summary>
    /// Toggles only the close button; the spin button is handled separately.
    /// </summary>
    void ShowOtherButtons(bool show = true) {
        if (CloseButton != null) {
            CloseButton.gameObject.SetActive(show);
        }        
    }

    private float DeterminePrize() 
    {
        float wonValue = 0;

        return wonValue;
    }    
}
