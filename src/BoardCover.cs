/*
 * Component that stores a board direction; both of its handlers are empty.
 */
using UnityEngine;

public class BoardCover : MonoBehaviour
{
    BoardModel.Direction myDir;

    public void  InitFromDir(BoardModel.Direction dir) {
    }

    void OnDestroy() {
    }
}
