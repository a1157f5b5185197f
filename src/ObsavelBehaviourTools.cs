/*
 * Lets classes that are not MonoBehaviours start coroutines. getInstance lazily creates one
 * GameObject that is kept across scene loads and caches its component, and delaySec runs an action
 * after a wait.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A hidden, persistent object that runs coroutines for plain classes.
/// </summary>
public class ObsavelBehaviourTools : MonoBehaviour
{
    private static ObsavelBehaviourTools instance;

    public static ObsavelBehaviourTools getInstance()
    {
        if (instance == null)
        {
            GameObject go = new GameObject();
            go.name = "ObsavelBehaviourTools";
            DontDestroyOnLoad(go);
            instance = go.AddComponent<ObsavelBehaviourTools>();
        }
        return instance;
    }

    public Coroutine QuickStartCoroutine(IEnumerator routine)
    {
        return StartCoroutine(routine);
    }

    public void delaySec(float seconds, Action action)
    {
        StartCoroutine(_delay(seconds, action));
    }

    IEnumerator _delay(float seconds, Action action)
    {
        // WaitForSeconds counts scaled time, so the delay stretches as Time.timeScale drops and
        // never ends at zero.
        yield return new WaitForSeconds(seconds);
        if (action != null)
        {
            action();
        }
    }
}
