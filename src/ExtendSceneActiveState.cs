/*
 * Drives the active phase of an extended scene. Entering starts a coroutine that loads the scene
 * named by the controller's current scene bean additively, unloads the asset bundle held under the
 * bean's fid plus "&scene", and merges that scene and "ExtendScene" into the active scene. It then
 * initialises Vuforia if needed, registers a one-shot started callback and turns the AR camera on.
 * The callback enables the video background, points a storyboard player at the packet's cache
 * path, activates the MainController root, spawns a StandardCube and sends message 15087. Leaving
 * stops the coroutine, drops the callback, turns Vuforia rendering off and destroys the cube.
 */
using System;
using System.Collections;
using System.Reflection;
using DefaultNamespace;
using UnityEngine;
using UnityEngine.SceneManagement;
using Vuforia;

public class ExtendSceneActiveState : FSMStateBase
{
    public ExtendSceneController target;

    /// <summary>
    /// Created inside the Vuforia started callback and destroyed in DoBeforeLeaving.
    /// </summary>
    private GameObject StandardCube;
    private Coroutine mergeSceneCor;
    /// <summary>
    /// Holds the exact delegate instance that was registered, so DoBeforeLeaving can unregister
    /// that same instance.
    /// </summary>
    private Action startedCallback;

    public ExtendSceneActiveState(ExtendSceneController ctrl)
    {
        target = ctrl;
        stateID = (int)ExtendSceneController.SceneState.Active;
    }

    public override void DoEnter()
    {
        // The handle is kept so the coroutine can stop itself when Vuforia fails to initialise,
        // and be stopped when the state is left.
        mergeSceneCor = target.StartCoroutine(_MergeSceneAsync(target.curScene));
    }

    public override void DoBeforeLeaving()
    {
        // Left before the AR camera started: the merge stops and its started callback goes, so
        // neither runs for a scene that is no longer active.
        target.StopCoroutine(mergeSceneCor);
        VuforiaARController.Instance.UnregisterVuforiaStartedCallback(startedCallback);
        // The AR camera object is set active again before Vuforia itself is disabled.
        if (!VuforiaManager.Instance.ARCameraTransform.gameObject.activeSelf)
            VuforiaManager.Instance.ARCameraTransform.gameObject.SetActive(true);
        VuforiaBehaviour.Instance.enabled = false;
        VideoBackgroundManager.Instance.SetVideoBackgroundEnabled(false);

        UnityEngine.Object.Destroy(StandardCube);
    }

    public override void CopyStateData(FSMStateBase state)
    {
        
    }

    public override void Reason()
    {
        
    }

    public override void Act()
    {
        
    }

    private IEnumerator _MergeSceneAsync(SceneBean scenebean)
    {
        // The additive load keeps the current scene alive, and the yield below resumes only after
        // the load completes, so the scene exists before it is merged.
        AsyncOperation loading = SceneManager.LoadSceneAsync(scenebean.name, LoadSceneMode.Additive);
        yield return loading;

        // Unloading with false frees the bundle's own data but keeps the assets already loaded
        // into the new scene.
        var data = new DataBase(scenebean.fid + "&scene");
        (data.Value as AssetBundle).Unload(false);
        data.Value = null;

        // Merging moves every root object of the source scene into the active scene and discards
        // the source scene, so after these two calls the active scene holds all the content.
        SceneManager.MergeScenes(SceneManager.GetSceneByName("ExtendScene"), SceneManager.GetActiveScene());
        SceneManager.MergeScenes(SceneManager.GetSceneByName(scenebean.name), SceneManager.GetActiveScene());

        yield return null;
        if (!VuforiaRuntime.Instance.HasInitialized)
        {
            Debug.LogWarning("InitVuforia");
            VuforiaRuntime.Instance.InitVuforia();
        }

        // Checked again after InitVuforia; if it is still not initialised, the coroutine stops
        // itself through the handle stored in DoEnter.
        if (!VuforiaRuntime.Instance.HasInitialized)
        {
            Debug.LogError("____at _MergeSceneAsync function VuforiaRuntime Instance error_____");
            target.StopCoroutine(mergeSceneCor);
            yield return 0;
        }
        
        Action callback = null;
        // The lambda is declared null first so it can refer to itself through callback and
        // unregister itself, running once per registration.
        callback = () =>
        {
            VideoBackgroundManager.Instance.SetVideoBackgroundEnabled(true);

            GameObject mainStoryboard = GameObject.Find("Main Storyboard");
            if (mainStoryboard)
            {
                var ezplayer = GameObject.Find("Main Storyboard").GetComponent("EzStoryboard.Player.EzStoryboardPlayer");
                // The player component and its Path property are found by type name through
                // reflection, and Path is set to the packet's cache path.
                PropertyInfo pPath = Type.GetType("EzStoryboard.Player.EzStoryboardPlayer").GetProperty("Path");
                // The packet id is the part of fid before the first '@', e.g. an fid of "p1@v2"
                // gives "p1".
                string packetId = scenebean.fid.Split('@')[0];
                Debug.Log("Config.appidToPath(openappid) = " + Config.packetidToCachePath(packetId));
                pPath.SetValue(ezplayer, Config.packetidToCachePath(packetId), null);
            }

            var rootObjects = SceneManager.GetActiveScene().GetRootGameObjects();
            for (int i = 0; i < rootObjects.Length; i++)
            {
                // Only the first root object whose name contains MainController is activated.
                if (rootObjects[i].name.Contains("MainController"))
                {
                    rootObjects[i].SetActive(true);
                    break;
                }
            }
            
            StandardCube = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/controllers/model/StandardCube"))
            as GameObject;
            
            VuforiaARController.Instance.UnregisterVuforiaStartedCallback(callback);
            
            target.SendMsg(new MessageBase(15087));
        };
        startedCallback = callback;
        VuforiaARController.Instance.RegisterVuforiaStartedCallback(callback);

        yield return null;

        {
            Action openCamera = () =>
            {
                VuforiaBehaviour.Instance.enabled = true;
                CameraDevice.Instance.Start();
            };
            openCamera(); //执行函数自我调用
        }
        
    }
}
