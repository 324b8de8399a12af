/*
 * Holds one inspector-editable vertical offset, -40 by default; the class defines no methods.
 */
using UnityEngine;

public class MoveForIphoneX : MonoBehaviour
{

    public float deltaY = -40;
}
