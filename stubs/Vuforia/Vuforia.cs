// Stands in for the Vuforia AR engine: no camera or tracking; InitVuforia succeeds unless STANDIN_AR_ERROR names an InitError (e.g. INIT_NO_CAMERA_ACCESS), which it reports to the init-error callbacks; CameraDevice.Start fires the started callbacks on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Imitates Vuforia singletons with no camera or tracking: InitVuforia reads STANDIN_AR_ERROR
    /// and either marks the runtime initialized or passes the parsed InitError to each registered
    /// callback. The AR camera object is made on first access, and CameraDevice.Start posts the
    /// started callbacks to FrameLoop.
    /// </summary>
    public static class VuforiaUnity
    {
        public enum InitError
        {
            INIT_EXTERNAL_DEVICE_NOT_DETECTED = -10, INIT_LICENSE_ERROR_PRODUCT_TYPE_MISMATCH = -9, INIT_LICENSE_ERROR_INVALID_KEY = -8,
            INIT_LICENSE_ERROR_CANCELED_KEY = -7, INIT_LICENSE_ERROR_NO_NETWORK_TRANSIENT = -6, INIT_LICENSE_ERROR_NO_NETWORK_PERMANENT = -5,
            INIT_LICENSE_ERROR_MISSING_KEY = -4, INIT_NO_CAMERA_ACCESS = -3, INIT_DEVICE_NOT_SUPPORTED = -2, INIT_ERROR = -1
        }
    }

    public class VuforiaRuntime
    {
        public static VuforiaRuntime Instance { get; } = new VuforiaRuntime();
        readonly List<Action<VuforiaUnity.InitError>> initErrorCallbacks = new List<Action<VuforiaUnity.InitError>>();

        public bool HasInitialized { get; private set; }
        public void InitVuforia()
        {
            string error = Environment.GetEnvironmentVariable("STANDIN_AR_ERROR");
            if (string.IsNullOrEmpty(error)) { HasInitialized = true; return; }
            var e = (VuforiaUnity.InitError)Enum.Parse(typeof(VuforiaUnity.InitError), error);
            foreach (var cb in initErrorCallbacks.ToArray()) cb(e);
        }

        public void RegisterVuforiaInitErrorCallback(Action<VuforiaUnity.InitError> callback) { if (callback != null) initErrorCallbacks.Add(callback); }
    }

    /// <summary>Holds the stand-in AR camera object (created on first use, kept across scene loads).</summary>
    public class VuforiaManager
    {
        public static VuforiaManager Instance { get; } = new VuforiaManager();
        GameObject camera;

        internal GameObject Camera
        {
            get
            {
                if (camera == null)
                {
                    camera = new GameObject("ARCamera");
                    UnityEngine.Object.DontDestroyOnLoad(camera);
                    camera.AddComponent<VuforiaBehaviour>();
                }
                return camera;
            }
        }

        public Transform ARCameraTransform => Camera.transform;
    }

    public class VuforiaBehaviour : MonoBehaviour
    {
        public static VuforiaBehaviour Instance => VuforiaManager.Instance.Camera.GetComponent<VuforiaBehaviour>();
    }

    public class VideoBackgroundManager
    {
        public static VideoBackgroundManager Instance { get; } = new VideoBackgroundManager();
        public bool VideoBackgroundEnabled { get; private set; }
        public void SetVideoBackgroundEnabled(bool enable) { VideoBackgroundEnabled = enable; }
    }

    public class VuforiaARController
    {
        public static VuforiaARController Instance { get; } = new VuforiaARController();
        readonly List<Action> started = new List<Action>();

        public void RegisterVuforiaStartedCallback(Action callback) { if (callback != null) started.Add(callback); }
        public void UnregisterVuforiaStartedCallback(Action callback) => started.Remove(callback);
        internal void FireStarted() { foreach (var cb in started.ToArray()) cb(); }
    }

    public class CameraDevice
    {
        public static CameraDevice Instance { get; } = new CameraDevice();
        public bool IsActive { get; private set; }

        /// <summary>Starts the (absent) camera; the started callbacks run at the start of the next frame.</summary>
        public bool Start()
        {
            // Start always returns true here, while Vuforia returns false when the camera fails to
            // start.
            IsActive = true;
            var controller = VuforiaARController.Instance;
            FrameLoop.Post(controller.FireStarted);
            return true;
        }

        public bool Stop() { IsActive = false; return true; }
    }
}
