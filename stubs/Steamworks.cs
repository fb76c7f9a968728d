// Stand-in for the Steam client (Steamworks), an app store. It answers unpaid: the restart check
// asks for a relaunch from Steam and Init fails, unless a test's own call marks the app owned and
// launched from Steam. Remote storage keeps files in memory; leaderboards are those the host or a
// test created, and find results reach their CallResult on the next RunCallbacks.
using System;
using System.Collections.Generic;
using System.Text;

namespace Steamworks {

    public struct AppId_t {
        public uint m_AppId;

        public AppId_t(uint value) {
            m_AppId = value;
        }
    }

    public struct SteamAPICall_t {
        public ulong m_SteamAPICall;
    }

    public struct SteamLeaderboard_t {
        public ulong m_SteamLeaderboard;
    }

    public enum ELeaderboardUploadScoreMethod {
        k_ELeaderboardUploadScoreMethodNone,
        k_ELeaderboardUploadScoreMethodKeepBest,
        k_ELeaderboardUploadScoreMethodForceUpdate,
    }

    public struct LeaderboardFindResult_t {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;
    }

    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

    public static class SteamAPI {
        static bool ownedAndLaunchedFromSteam;
        static bool running;
        static ulong lastCall;
        internal static readonly Dictionary<ulong, object> results = new Dictionary<ulong, object>();
        internal static readonly List<Action> callResults = new List<Action>();

        /// <summary>
        /// For a test's own call only: the app is owned and was launched from Steam.
        /// </summary>
        public static void MarkOwnedAndLaunchedFromSteam() {
            ownedAndLaunchedFromSteam = true;
        }

        public static bool RestartAppIfNecessary(AppId_t unOwnAppID) {
            // Ignores the app id and answers only from the owned mark, unlike Steam, which asks
            // for a relaunch only when the app was not started through the Steam client.
            return !ownedAndLaunchedFromSteam;
        }

        public static bool Init() {
            // Succeeds only after the owned mark, and reaches no Steam client.
            running = ownedAndLaunchedFromSteam;
            return running;
        }

        public static bool IsSteamRunning() {
            return running;
        }

        public static void Shutdown() {
            running = false;
        }

        public static void RunCallbacks() {
            foreach (Action deliver in callResults.ToArray()) {
                deliver();
            }
        }

        internal static SteamAPICall_t Complete(object result) {
            SteamAPICall_t call = new SteamAPICall_t { m_SteamAPICall = ++lastCall };
            results[call.m_SteamAPICall] = result;
            return call;
        }
    }

    public class CallResult<T> {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        APIDispatchDelegate func;
        Action pending;

        public static CallResult<T> Create(APIDispatchDelegate func) {
            return new CallResult<T> { func = func };
        }

        /// <summary>
        /// The call's result reaches func on the next RunCallbacks.
        /// </summary>
        public void Set(SteamAPICall_t hAPICall) {
            ulong handle = hAPICall.m_SteamAPICall;
            pending = () => {
                SteamAPI.callResults.Remove(pending);
                object result = SteamAPI.results[handle];
                SteamAPI.results.Remove(handle);
                // Always reports no I/O failure in this stub, whereas Steam can report one.
                func((T)result, false);
            };
            SteamAPI.callResults.Add(pending);
        }
    }

    public static class Packsize {
        public static bool Test() {
            // Always true in this stub, unlike Steamworks.NET, which checks its struct sizes
            // against the expected packing.
            return true;
        }
    }

    public static class DllCheck {
        public static bool Test() {
            return true;
        }
    }

    public static class SteamClient {
        public static SteamAPIWarningMessageHook_t WarningHook { get; private set; }

        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction) {
            WarningHook = pFunction;
        }
    }

    public static class SteamRemoteStorage {
        static readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        static readonly List<string> names = new List<string>();

        public static bool FileWrite(string pchFile, byte[] pvData, int cubData) {
            byte[] copy = new byte[cubData];
            Array.Copy(pvData, copy, cubData);
            if (!files.ContainsKey(pchFile)) {
                names.Add(pchFile);
            }
            files[pchFile] = copy;
            return true;
        }

        public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead) {
            if (!files.TryGetValue(pchFile, out byte[] data)) {
                return 0;
            }
            int count = Math.Min(cubDataToRead, data.Length);
            Array.Copy(data, pvData, count);
            return count;
        }

        public static bool FileExists(string pchFile) {
            return files.ContainsKey(pchFile);
        }

        public static int GetFileSize(string pchFile) {
            return files.TryGetValue(pchFile, out byte[] data) ? data.Length : 0;
        }

        public static bool FileForget(string pchFile) {
            names.Remove(pchFile);
            return files.Remove(pchFile);
        }

        public static int GetFileCount() {
            return names.Count;
        }

        public static string GetFileNameAndSize(int iFile, out int pnFileSizeInBytes) {
            pnFileSizeInBytes = files[names[iFile]].Length;
            return names[iFile];
        }
    }

    public static class SteamUserStats {
        static readonly List<string> boards = new List<string>();

        /// <summary>
        /// The leaderboards the host or a test created, by name, with their best score (null
        /// until one is uploaded).
        /// </summary>
        public static readonly Dictionary<string, int?> Leaderboards = new Dictionary<string, int?>();

        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName) {
            LeaderboardFindResult_t result = new LeaderboardFindResult_t();
            if (Leaderboards.ContainsKey(pchLeaderboardName)) {
                if (!boards.Contains(pchLeaderboardName)) {
                    boards.Add(pchLeaderboardName);
                }
                result.m_bLeaderboardFound = 1;
                result.m_hSteamLeaderboard.m_SteamLeaderboard = (ulong)boards.IndexOf(pchLeaderboardName) + 1;
            }
            return SteamAPI.Complete(result);
        }

        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount) {
            string name = boards[(int)hSteamLeaderboard.m_SteamLeaderboard - 1];
            int? best = Leaderboards[name];
            if (best == null || nScore > best || eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate) {
                Leaderboards[name] = nScore;
            }
            // Returns a zero call handle with no result behind it, so no upload result is ever
            // delivered, unlike Steam, which posts one to a CallResult.
            return new SteamAPICall_t();
        }
    }
}
