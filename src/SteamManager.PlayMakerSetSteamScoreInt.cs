/*
 * Integer form of the float leaderboard action. For each non-empty key it queues an asynchronous
 * Steam leaderboard lookup, and the lookup's callback uploads the raw integer so that Steam keeps
 * the best score. The callback runs later, from SteamManagerHandler.Update. The action finishes as
 * soon as all lookups are queued.
 */
using System;
using Steamworks;
using HutongGames.PlayMaker;

public partial class SteamManager {
    [ActionCategory("Steam")]
    [Tooltip("Uploads the value to a Steam leaderboard identified by key.")]
    public class PlayMakerSetSteamScoreInt : FsmStateAction {
        [CompoundArray("Count", "Key", "Value")]

        [Tooltip("Case sensitive key.")]
        public FsmString[] keys;
        /// <summary>
        /// Paired with keys by index; OnEnter assumes it has at least as many entries as keys.
        /// </summary>
        public FsmInt[] values;

        public override void Reset() {
            keys = new FsmString[1];
            values = new FsmInt[1];
        }

        public override void OnEnter() {

            // Returns without calling Finish, so the action stays active when Steam is
            // unavailable.
            if (!SteamManager.Instance.initialized) {
                UnityEngine.Debug.LogError("Steam not initialized");
                return;
            }

            for (int i = 0; i < keys.Length; i++) {
                if (!keys[i].IsNone && !keys[i].Value.Equals(string.Empty)) {

                    string key = keys[i].Value;
                    // A value set to None is uploaded as 0.
                    int value = values[i].IsNone ? 0 : values[i].Value;

                    CallResult<LeaderboardFindResult_t> leaderboardFindCall = CallResult<LeaderboardFindResult_t>.Create((LeaderboardFindResult_t res, bool failure) => {
                        if (failure) {
                            UnityEngine.Debug.LogError("Leaderboard Find failure");
                        }
                        else if (res.m_bLeaderboardFound == 0) {
                            UnityEngine.Debug.LogError("leaderboard not found");
                        }
                        else {
                            SteamUserStats.UploadLeaderboardScore(res.m_hSteamLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, value, null, 0);
                        }
                    });
                    // Set binds this call handle to the callback above; key and value are declared
                    // inside the loop, so each callback uploads its own score.
                    SteamAPICall_t call = SteamUserStats.FindLeaderboard(key);
                    leaderboardFindCall.Set(call);
                }
            }
            Finish();
        }
    }
}
