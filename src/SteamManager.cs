/*
 * Wraps Steamworks.NET behind a lazily created singleton. The first read of Instance runs the
 * constructor, which checks the native binaries, may relaunch the game through Steam and quit,
 * then initializes the API and records the result in initialized. On success it creates a
 * persistent GameObject whose Update pumps Steam callbacks each frame and whose OnDestroy shuts
 * the API down. The remote storage helpers return early or a default when initialized is false,
 * add ".data" to the given name and convert text with ASCII.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using HutongGames.PlayMaker;
using Steamworks;
using UnityEngine;
using Debug = UnityEngine.Debug;

public partial class SteamManager {
    public const uint appID = 480;
    /// <summary>
    /// Set only from SteamAPI.Init's result; it stays false if the constructor returned earlier,
    /// and every method here and every PlayMaker action checks it before calling Steam.
    /// </summary>
    public bool initialized;
    /// <summary>
    /// Held in a field so the delegate passed to native Steam stays referenced for as long as Steam
    /// may call it.
    /// </summary>
    private Steamworks.SteamAPIWarningMessageHook_t m_SteamAPIWarningMessageHook;

    /// <summary>
    /// Private, so the only way to construct it is through Instance.
    /// </summary>
    private SteamManager() {
        // These checks only log; initialization goes on even when they fail.
        if (!Packsize.Test()) {
            Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.");
        }

        if (!DllCheck.Test()) {
            Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.");
        }

        try {
            // If Steam is not running or the game wasn't started through Steam, SteamAPI_RestartAppIfNecessary starts the 
            // Steam client and also launches this game again if the User owns it. This can act as a rudimentary form of DRM.

            if (SteamAPI.RestartAppIfNecessary(new AppId_t(appID))) {
                Debug.LogError("Game cannot be started from outside Steam.");
                QuitApp();
                return;
            }
        }
        catch (DllNotFoundException e) {
            // We catch this exception here, as it will be the first occurence of it.
            Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e);

            QuitApp();
            return;
        }

        // Reached only when no relaunch was needed and the native library loaded.
        initialized = SteamAPI.Init();
        if (!initialized) {
            Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed.");
            // On failure no handler is created, so callbacks are never pumped and Shutdown is
            // never called.
            return;
        }

        // Set up our callback to recieve warning messages from Steam.
        // You must launch with "-debug_steamapi" in the launch args to recieve warnings.
        m_SteamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
        SteamClient.SetWarningMessageHook(m_SteamAPIWarningMessageHook);

        // We want to actively update the Steamworks API every frame.
        SteamManager.SteamManagerHandler.Create();
    }

    private static SteamManager instance = null;

    /// <summary>
    /// Calls Application.Quit, then kills the current process directly; a thread-pool item is
    /// queued first to kill it again after one second if it is still running.
    /// </summary>
    public static void QuitApp() {
        Application.Quit(); // register app quit in Unity
        Debug.Log("attempting to kill process");
        Process proc = Process.GetCurrentProcess();
        ThreadPool.QueueUserWorkItem(a => {
            Thread.Sleep(1000);
            Debug.Log("kill");
            proc.Kill();
        });
        proc.Kill();
    }

    /// <summary>
    /// The first access builds the manager and so initializes Steam. If that failed, the instance
    /// is still stored with initialized false and Init is not retried.
    /// </summary>
    public static SteamManager Instance {
        get {
            if (instance == null) {
                instance = new SteamManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// Severity is ignored; every message is logged as a warning.
    /// </summary>
    private static void SteamAPIDebugTextHook(int nSeverity, StringBuilder pchDebugText) {
        Debug.LogWarning(pchDebugText);
    }

    public bool FileExists(string filename) {
        if (!initialized) {
            return false;
        }
        return SteamRemoteStorage.FileExists(filename + ".data");
    }

    public void RemoveFile(string filename) {
        if (!initialized) {
            return;
        }
        SteamRemoteStorage.FileForget(filename + ".data");
    }

    /// <summary>
    /// Returns 0 when not initialized, which ReadFile treats as no file.
    /// </summary>
    public int GetFileSize(string filename) {
        if (!initialized) {
            return 0;
        }
        return SteamRemoteStorage.GetFileSize(filename + ".data");
    }

    /// <summary>
    /// Names are collected first and removed afterwards, so the indices passed to
    /// GetFileNameAndSize refer to one unchanged listing. Names are used as Steam reports them,
    /// without adding ".data", so files with other names are removed as well.
    /// </summary>
    public void RemoveAllFiles() {
        if (!initialized) {
            return;
        }
        int count = SteamRemoteStorage.GetFileCount();
        string[] allFiles = new string[count];
        for (int f = 0; f < count; f++) {
            int temp;
            allFiles[f] = SteamRemoteStorage.GetFileNameAndSize(f, out temp);

        }
        foreach (string fileName in allFiles) {
            SteamRemoteStorage.FileForget(fileName);

        }
    }

    /// <summary>
    /// Returns null when not initialized, when the file is empty or missing, or when fewer bytes
    /// are read than its size; a 5-byte file read in full gives a 5-character string.
    /// </summary>
    public string ReadFile(string filename) {
        string returnString = null;
        if (initialized) {
            int size = GetFileSize(filename);
            if (size > 0) {
                byte[] bytes = new byte[size];
                int readInt = SteamRemoteStorage.FileRead(filename + ".data", bytes, size);
                if (readInt == size) {
                    returnString = Encoding.ASCII.GetString(bytes);
                }
            }
        }
        return returnString;
    }

    public void WriteFile(string filename, string data) {
        if (!initialized) {
            return;
        }
        // Encoding.ASCII turns any character outside ASCII into '?', so such text does not survive
        // a round trip.
        byte[] bytes = Encoding.ASCII.GetBytes(data);
        bool success = SteamRemoteStorage.FileWrite(filename + ".data", bytes, bytes.Length);
        if (!success) {
            Debug.LogError("error writing file: " + filename);
        }
    }

    private class SteamManagerHandler : MonoBehaviour {
        public static void Create() {
            GameObject go = new GameObject("SteamManagerHandler");
            go.AddComponent<SteamManagerHandler>();
            // Keeps the handler across scene loads, so its OnDestroy runs only when the object is
            // destroyed, as at application exit.
            UnityEngine.Object.DontDestroyOnLoad(go);
        }

        private void OnDestroy() {
            if (!SteamManager.Instance.initialized) {
                return;
            }

            SteamAPI.Shutdown();
        }

        private void Update() {
            if (!SteamManager.Instance.initialized) {
                return;
            }
            // Dispatches pending CallResult callbacks, including the leaderboard lookups queued by
            // the PlayMaker actions.
            SteamAPI.RunCallbacks();
        }
    }

    [HutongGames.PlayMaker.Tooltip("Initializes SteamWorks.")]
    [ActionCategory("Steam")]
    public class SteamInit : FsmStateAction {
        /// <summary>
        /// Reading Instance constructs the manager on first use, so this action is what initializes
        /// Steam if nothing touched Instance earlier; it finishes whether or not that succeeded.
        /// </summary>
        public override void OnEnter() {
            if (!SteamManager.Instance.initialized) {
                UnityEngine.Debug.LogError("Steam not initialized");
            }
            Finish();
        }
    }
}
