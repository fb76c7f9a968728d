/*
 * Tests SteamManager against the Steamworks and PlayMaker types. The areas covered are start-up
 * with its warning hook, per-frame callback delivery and shutdown when its handler object goes,
 * the remote-file wrappers with and without initialization, and the PlayMaker actions that post
 * integer and float scores to leaderboards. Each test starts from Steam, which loads an empty
 * level as an owned copy and clears the log, so Debug.messages holds only what the test causes.
 * Call results and score uploads arrive on the frame after they are sent, so the tests run
 * Host.Frame before checking them.
 */
using System.Reflection;
using System.Text;
using HutongGames.PlayMaker;
using Steamworks;
using UnityEngine;
using Xunit;

public class SteamTests {
	// The store answers unpaid, so SteamManager would quit; the tests begin behind the check, as
	// an owned copy launched from Steam.
	static SteamManager Steam () {
		SteamAPI.MarkOwnedAndLaunchedFromSteam();
		Host.Level(9, () => { });
		Host.Load(9);
		// Clearing after the level load drops any start-up messages.
		Debug.messages.Clear();
		return SteamManager.Instance;
	}

	[Fact]
	public void OwnedItInitializesKeepsTheWarningHookRunsCallbacksEachFrameAndShutsDownWithItsHandler () {
		SteamManager steam = Steam();
		Assert.True(steam.initialized);
		// The hook installed at start-up should pass the warning text on to the log.
		SteamClient.WarningHook(1, new StringBuilder("careful"));
		Assert.Contains("careful", Debug.messages);

		bool delivered = false;
		// The find result is held back until callbacks run on the next frame.
		CallResult<LeaderboardFindResult_t>.Create((result, failure) => delivered = true).Set(SteamUserStats.FindLeaderboard("any"));
		Assert.False(delivered);
		Host.Frame();
		Assert.True(delivered);

		// Destroying the handler object shuts Steam down. The last two lines start Steam again and
		// rebuild the private handler through reflection, so the tests after this one find it
		// running.
		Object.Destroy(GameObject.Find("SteamManagerHandler"));
		Host.Frame();
		Assert.False(SteamAPI.IsSteamRunning());
		SteamAPI.Init();
		typeof(SteamManager).GetNestedType("SteamManagerHandler", BindingFlags.NonPublic).GetMethod("Create").Invoke(null, null);
	}

	[Fact]
	public void WrittenFilesReadBackAndAreRemovedOneOrAll () {
		SteamManager steam = Steam();
		steam.WriteFile("save", "level 3");
		steam.WriteFile("options", "units metric");
		Assert.True(steam.FileExists("save"));
		// "level 3" is seven characters, so seven bytes in ASCII or UTF-8.
		Assert.Equal(7, steam.GetFileSize("save"));
		Assert.Equal("level 3", steam.ReadFile("save"));
		// Removing one file leaves the other, and ReadFile gives null for a missing file;
		// RemoveAllFiles clears the rest.
		steam.RemoveFile("save");
		Assert.False(steam.FileExists("save"));
		Assert.Null(steam.ReadFile("save"));
		Assert.True(steam.FileExists("options"));
		steam.RemoveAllFiles();
		Assert.False(steam.FileExists("options"));
	}

	[Fact]
	public void UninitializedEveryFileCallAndActionDoesNothing () {
		SteamManager steam = Steam();
		steam.WriteFile("kept", "yes");
		// With initialized false, every wrapper should do nothing: writes and removes are dropped,
		// and queries give false, 0 and null.
		steam.initialized = false;
		try {
			steam.WriteFile("new", "no");
			steam.RemoveFile("kept");
			steam.RemoveAllFiles();
			Assert.False(steam.FileExists("kept"));
			Assert.Equal(0, steam.GetFileSize("kept"));
			Assert.Null(steam.ReadFile("kept"));
			// SteamInit still finishes, while the score action stays unfinished. Exactly two
			// "Steam not initialized" warnings are expected across all these calls.
			SteamManager.SteamInit init = new SteamManager.SteamInit();
			init.OnEnter();
			Assert.True(init.Finished);
			SteamManager.PlayMakerSetSteamScoreInt score = new SteamManager.PlayMakerSetSteamScoreInt();
			score.Reset();
			score.OnEnter();
			Assert.False(score.Finished);
			Assert.Equal(new[] { "Steam not initialized", "Steam not initialized" }, Debug.messages);
		} finally {
			// The flag is restored in finally so a failed assertion cannot leave the manager off
			// for later tests. Afterwards the kept file reads back and the dropped write never
			// took place.
			steam.initialized = true;
		}
		Assert.Equal("yes", steam.ReadFile("kept"));
		Assert.False(steam.FileExists("new"));
	}

	[Fact]
	public void ScoresUploadOnceAFrameDeliversTheFindKeepingTheBestAndSkippingEmptyKeys () {
		Steam();
		// Registering the key with null lets the checks below tell an upload from no upload.
		SteamUserStats.Leaderboards["Distance"] = null;
		SteamManager.PlayMakerSetSteamScoreInt ints = new SteamManager.PlayMakerSetSteamScoreInt();
		ints.Reset();
		// Four keys: the found board gets 42, the default and IsNone strings are skipped without a
		// log, and Missing logs a single not-found message.
		ints.keys = new[] { new FsmString { Value = "Distance" }, new FsmString(), new FsmString { IsNone = true }, new FsmString { Value = "Missing" } };
		ints.values = new[] { new FsmInt { Value = 42 }, new FsmInt { Value = 1 }, new FsmInt { Value = 2 }, new FsmInt { Value = 3 } };
		ints.OnEnter();
		Assert.True(ints.Finished);
		// The action finishes at once, but the upload lands only on the next frame.
		Assert.Null(SteamUserStats.Leaderboards["Distance"]);
		Host.Frame();
		Assert.Equal(42, SteamUserStats.Leaderboards["Distance"]);
		Assert.Equal(new[] { "leaderboard not found" }, Debug.messages);

		SteamManager.PlayMakerSetSteamScoreFloat floats = new SteamManager.PlayMakerSetSteamScoreFloat();
		floats.Reset();
		// After Reset the arrays already have a first slot. Float scores are scaled by 1000, so
		// 0.041 gives 41, which loses to the stored 42, while 0.05 gives 50 and replaces it.
		floats.keys[0] = new FsmString { Value = "Distance" };
		floats.values[0] = new FsmFloat { Value = 0.041f };
		floats.OnEnter();
		Host.Frame();
		Assert.Equal(42, SteamUserStats.Leaderboards["Distance"]);
		floats.values[0] = new FsmFloat { Value = 0.05f };
		floats.OnEnter();
		Host.Frame();
		Assert.Equal(50, SteamUserStats.Leaderboards["Distance"]);
	}
}
