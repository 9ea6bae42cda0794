/*
 * Declares an empty marker attribute deriving from PropertyAttribute that carries no data.
 */
using UnityEngine;

public class DisplayOnly : PropertyAttribute
{
    public DisplayOnly()
    {
    }
}
