/*
 * Spreads the characters of a UI Text apart by a distance scaled to its font size. The offset is
 * shifted by the horizontal alignment, so left, centred and right text stay anchored the same way.
 * Setting Spacing marks the graphic's vertices dirty, so ModifyMesh runs again. ModifyMesh reads
 * the triangle stream, moves the six vertices of each character line by line, and then rebuilds
 * the mesh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Add this component to a text object in order to modify the space between its characters.
/// </summary>
[AddComponentMenu("UI/Effects/Text Spacing")]
public class TextSpacing : BaseMeshEffect {

    // PRAGMA MARK - Public Interface
    public Text TextElement;

    public float Spacing {
        get { return m_spacing; }
        set {
            // Only a real change dirties the mesh, so assigning the same value does not trigger a
            // rebuild.
            if (m_spacing != value) {
                m_spacing = value;
                if (graphic != null) {
                    graphic.SetVerticesDirty();
                }
            }
        }
    }


    // PRAGMA MARK - Internal
    [SerializeField]
    float m_spacing = 0f;

    protected TextSpacing() { }


    // PRAGMA MARK - BaseMeshEffect Interface
    public override void ModifyMesh(VertexHelper vh) {
        if (!this.IsActive() || TextElement == null)
            return;

        List<UIVertex> verticies = new List<UIVertex>();
        vh.GetUIVertexStream(verticies);

        string[] linesByNewLine = TextElement.text.Split('\n');
        // Spacing is in hundredths of the font size. For example, Spacing 10 with fontSize 40 adds
        // 4 units per character.
        float currentSpacing = (Spacing * TextElement.fontSize) / 100;

        float startingPosMultiplier = 0;
        int characterIndex = 0;
        switch (TextElement.alignment) {
            case TextAnchor.UpperLeft:
            case TextAnchor.MiddleLeft:
            case TextAnchor.LowerLeft:
                startingPosMultiplier = 0.0f;
                break;
            case TextAnchor.UpperCenter:
            case TextAnchor.MiddleCenter:
            case TextAnchor.LowerCenter:
                startingPosMultiplier = 0.5f;
                break;
            case TextAnchor.UpperRight:
            case TextAnchor.MiddleRight:
            case TextAnchor.LowerRight:
                startingPosMultiplier = 1f;
                break;
        }

        for (int i = 0; i < linesByNewLine.Length; i++) {
            var line = linesByNewLine[i];
            var lineNumCharacters = line.Length;
            // Example: centred "abc" with a spacing of 4 gives a buffer of 2*4*0.5 = 4, so the
            // characters move by -4, 0 and +4 and the line stays centred.
            var startingPosBuffer = (lineNumCharacters - 1) * currentSpacing * startingPosMultiplier;

            for (int j = 0; j < line.Length; j++) {
                // Each character is a quad drawn as two triangles, so it has six entries in the
                // stream.
                for (int h = 0; h < 6; h++) {
                    int currentVertex = h + characterIndex * 6;
                    // we reached the end of UIVertex of our text so let's get out of here
                    if (currentVertex > verticies.Count - 1)
                        break;

                    UIVertex vertex = verticies[currentVertex];
                    var pos = Vector3.right * ((currentSpacing * j) - startingPosBuffer);
                    vertex.position += pos;
                    verticies[currentVertex] = vertex;
                }
                characterIndex++;
            }
            // Counts the '\n' that Split removed as one character, so characterIndex keeps
            // matching the position in the full text.
            characterIndex++;
        }

        // The modified list replaces the mesh contents entirely.
        vh.Clear();
        vh.AddUIVertexTriangleStream(verticies);
        verticies.Clear();
    }
}
