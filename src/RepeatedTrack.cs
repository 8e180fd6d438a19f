/*
 * Hides the first offset tick children under the child named Ticks and shows the rest.
 */
using System.Collections.Generic;
using UnityEngine;

public class RepeatedTrack : MonoBehaviour {
  private int indexOffset;
  private List<Transform> ticks;

  public void Init(int start, int offset = 0) {
    getTicks();
    indexOffset = offset;
    adjustForOffset();
  }

  /// <summary>
  /// Example: offset 2 with 5 ticks hides ticks 0 and 1 and shows ticks 2 to 4.
  /// </summary>
  private void adjustForOffset() {
    if (ticks != null) {
      for (int i = 0; i < ticks.Count; i++) {
        ticks[i].gameObject.SetActive(i >= indexOffset);
      }
    }
  }

  /// <summary>
  /// Ticks are collected once. A missing Ticks child leaves an empty list.
  /// </summary>
  private void getTicks() {
    if (ticks == null) {
      ticks = new List<Transform>();
      var grid = transform.Find("Ticks");
      if (grid != null) {
        for (int i = 0; i < grid.childCount; i++) {
          ticks.Add(grid.GetChild(i));
        }
      }
    }
  }
}
