/*
 * An empty MonoBehaviour with no fields or behavior, so attaching it does nothing.
 */
using UnityEngine;

public class HUDFPS : MonoBehaviour
{
}
