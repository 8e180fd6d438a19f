/*
 * Draws a full-screen quad tinted with FadeColor after this camera renders, but only while the
 * static FadeEnabled is set; both statics are shared by every instance and any caller.
 */
using UnityEngine;

public class LANVANIA_Fade : MonoBehaviour{
    public Material FadeMat;
    public static bool FadeEnabled = false; 
    public static Color FadeColor = Color.clear;

    void OnPostRender()
    {
       
         if ( FadeEnabled && FadeMat != null )
        {
            FadeMat.SetPass(0);
            GL.PushMatrix();
            GL.LoadOrtho();

            GL.Begin(GL.QUADS);

            GL.Color(FadeColor);
            GL.Vertex3(0, 0, -1);
            GL.Vertex3(0, 1, -1);
            GL.Vertex3(1, 1, -1);
            GL.Vertex3(1, 0, -1);

            GL.End();
            GL.PopMatrix();
        }

    }



}
