/*
 * Reports the level editor as never active and gives a null current level string; both getters
 * always return these constant values.
 */
using UnityEngine;

namespace LevelEditor
{
  public class LevelEditorController
  {
    public static bool Active
    {
      get
      {
        return false;
      }
    }

    public static string CurrentLevelStr
    {
      get
      {
        return null;
      }
    }
  }
}
