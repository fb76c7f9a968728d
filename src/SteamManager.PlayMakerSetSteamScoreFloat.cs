/*
 * Uploads PlayMaker float values to Steam leaderboards looked up by name. For each non-empty key
 * it starts an asynchronous leaderboard lookup with a callback. The callback runs later, when
 * SteamManagerHandler.Update pumps Steam callbacks, and uploads the value times 1000 as an
 * integer, keeping the best score. The action finishes at once, without waiting for the lookup or
 * the upload.
 */
using Steamworks;
using System;
using HutongGames.PlayMaker;

public partial class SteamManager {
[Tooltip("Uploads the value to a Steam leaderboard identified by key.")]
  [ActionCategory("Steam")]
    public class PlayMakerSetSteamScoreFloat : FsmStateAction {
        [CompoundArray("Count", "Key", "Value")]

        [Tooltip("Case sensitive key.")]
        public FsmString[] keys;
        /// <summary>
        /// Paired with keys by index; OnEnter assumes it has at least as many entries as keys.
        /// </summary>
        public FsmFloat[] values;

        public override void Reset() {
            keys = new FsmString[1];
            values = new FsmFloat[1];
        }

        public override void OnEnter() {
            // Returns without calling Finish, so the action stays active when Steam failed to
            // initialize.
            if (!SteamManager.Instance.initialized) {
                UnityEngine.Debug.LogError("Steam not initialized");
                return;
            }

            for (int i = 0; i < keys.Length; i++) {
                if (!keys[i].IsNone && !keys[i].Value.Equals(string.Empty)) {

                    string key = keys[i].Value;
                    // A value set to None is uploaded as 0.
                    float value = values[i].IsNone ? 0f : values[i].Value;

                    CallResult<LeaderboardFindResult_t> leaderboardFindCall = CallResult<LeaderboardFindResult_t>.Create((LeaderboardFindResult_t res, bool failure) => {
                        if (failure) {
                            UnityEngine.Debug.LogError("Leaderboard Find failure");
                        }
                        else if (res.m_bLeaderboardFound == 0) {
                            UnityEngine.Debug.LogError("leaderboard not found");
                        }
                        else {
                            // Scaling then casting truncates: 1.2345 becomes 1234.5, stored as
                            // 1234.
                            SteamUserStats.UploadLeaderboardScore(res.m_hSteamLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, (int)(value * 1000), null, 0);
                        }
                    });
                    SteamAPICall_t call = SteamUserStats.FindLeaderboard(key);
                    leaderboardFindCall.Set(call);
                }
            }
            Finish();
        }
    }
}
