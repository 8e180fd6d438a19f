/*
 * Shows a formatted score threshold and, once the tracked player is within 12 units behind it on
 * x, adds one star to the menu and removes itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarMarker : MonoBehaviour {
    public Text ScoreLabel;

    bool _isAnimating;
    Transform _playerObject;
    PostgameMenuController _menuController;

    /// <summary>
    /// Until Init runs, _playerObject stays null, so Update never triggers.
    /// </summary>
    public void Init(int scoreNeeded, PostgameMenuController menuRef, Transform playerObj) {
        _playerObject = playerObj;
        _menuController = menuRef;
        ScoreLabel.text = scoreNeeded.ToString("N0");
    }

    void Update() {
        if (_playerObject != null) {
            // For example, a player at x 90 triggers a marker at x 102 or less.
            if (_playerObject.position.x + 12 >= transform.position.x && !_isAnimating) {
                AnimateOut();
            }
        }
    }

    public void AnimateOut() {
        _isAnimating = true;
        _menuController.IncrementStars();
        Destroy(gameObject);
    }
}
