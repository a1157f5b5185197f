/*
 * Pairs a name with a GameObject; [Serializable] lets Unity save and show it.
 */
using UnityEngine;

[System.Serializable]
public class InjectionParam
{
    public string name;
    public GameObject value;
}
