/*
 * Serializable data for one tutorial step: its text, the name of the object to highlight, a
 * continue button flag and separate portrait and landscape placements for the dialogue box,
 * highlight rect and arrow.
 */
using System;
using LitJson;
using UnityEngine;

[Serializable]
public class WFTUEStep
{
    // Whether the step auto generate an int step
    public bool AutoGenerate;

    // The Info of the step
    public string Info;

    // The name of the highlight object
    public string HighlightObject;

    /// <summary>
    /// The Menu and Hl fields hold RectTransform values. Left is offsetMin.x, Right is offsetMax.x,
    /// Top is offsetMax.y and Bottom is offsetMin.y, while Width and Height come from sizeDelta.
    /// They are hidden from the inspector because the layout editor fills them in.
    /// </summary>
    [HideInInspector]
    public float MenuPortLeft;

    [HideInInspector]
    public float MenuPortRight;

    [HideInInspector]
    public float MenuPortTop;

    [HideInInspector]
    public float MenuPortBottom;

    [HideInInspector]
    public float MenuPortWidth;

    [HideInInspector]
    public float MenuPortHeight;

    [HideInInspector]
    public float MenuLandLeft;

    [HideInInspector]
    public float MenuLandRight;

    [HideInInspector]
    public float MenuLandTop;

    [HideInInspector]
    public float MenuLandBottom;

    [HideInInspector]
    public float MenuLandWidth;

    [HideInInspector]
    public float MenuLandHeight;

    /// <summary>
    /// The editor sets HasHighlight and HasArrow to true when it saves a highlight box or arrow.
    /// </summary>
    public bool HasHighlight;

    [HideInInspector]
    public float HlPortLeft;

    [HideInInspector]
    public float HlPortRight;

    [HideInInspector]
    public float HlPortTop;

    [HideInInspector]
    public float HlPortBottom;

    [HideInInspector]
    public float HlPortHeight;

    [HideInInspector]
    public float HlPortWidth;

    [HideInInspector]
    public float HlLandLeft;

    [HideInInspector]
    public float HlLandRight;

    [HideInInspector]
    public float HlLandTop;

    [HideInInspector]
    public float HlLandBottom;

    [HideInInspector]
    public float HlLandHeight;

    [HideInInspector]
    public float HlLandWidth;

    public bool HasArrow;

    [HideInInspector]
    public float ArrowPortX;

    [HideInInspector]
    public float ArrowPortY;

    [HideInInspector]
    public float ArrowLandX;

    [HideInInspector]
    public float ArrowLandY;

    /// <summary>
    /// The editor shown writes the quaternion fields below, not these angle fields.
    /// </summary>
    [HideInInspector]
    public float ArrowPortAngle;

    /// <summary>
    /// These four fields are the x, y, z and w of one local rotation quaternion and are read back
    /// together to rebuild it.
    /// </summary>
    [HideInInspector]
    public float ArrowRotX;

    [HideInInspector]
    public float ArrowRotY;

    [HideInInspector]
    public float ArrowRotZ;

    [HideInInspector]
    public float ArrowRotW;

    [HideInInspector]
    public float ArrowLandAngle;

    [HideInInspector]
    public float ArrowLandRotX;

    [HideInInspector]
    public float ArrowLandRotY;

    [HideInInspector]
    public float ArrowLandRotZ;

    [HideInInspector]
    public float ArrowLandRotW;

    // Flag for forcing a continue button
    public bool ContinueButton;
}
