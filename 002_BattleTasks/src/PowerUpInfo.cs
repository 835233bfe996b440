/*
 * Holds a Unity GameObject reference together with a string name.
 */
using UnityEngine;

public partial class PowerUpInfo
{
    public GameObject  gameObject;
    public string name;
}
