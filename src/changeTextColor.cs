/*
 * A plain class, not a component, with no members.
 */
using UnityEngine;
using TMPro;

public class changeTextColor
{
    
}
