using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ReplayRecordingTests : TestBase
{
	[Fact]
	public void AMatchIsRecordedAndItsReplayPlaysWithTheMatchsMetadata()
	{
		GameManager gm = Boot();
		EveryplayManager everyplay = gm.EveryplayManager;
		Assert.True(everyplay.IsEnabled);

		everyplay.StartRecording();

		everyplay.metadata.blueStars = 3;
		everyplay.metadata.humanPlayers = 1;
		everyplay.PlayLastRecording();
		Assert.Equal(1, Everyplay.LastRecordingPlayCount);
		Assert.Equal("3", Everyplay.Metadata["blueStars"]);
		Assert.Equal("1", Everyplay.Metadata["humanPlayers"]);
		Assert.Equal("0", Everyplay.Metadata["missionId"]);
		Assert.Equal("Classic", Everyplay.Metadata["gameMode"]);
		Assert.False(Everyplay.Metadata.ContainsKey("redStars"));
		Assert.False(Everyplay.Metadata.ContainsKey("kothScore"));
		Assert.False(Everyplay.Metadata.ContainsKey("car"));
		Assert.False(Everyplay.Metadata.ContainsKey("missionCompleted"));

		everyplay.ResetMetaData();
		everyplay.PlayLastRecording();
		Assert.False(Everyplay.Metadata.ContainsKey("blueStars"));
	}

	[Fact]
	public void RecordingIsOffWhenThePlayerTurnedItOff()
	{
		PlayerPrefs.SetInt("EveryplayEnabled", -1);
		EveryplayManager everyplay = Boot().EveryplayManager;

		Assert.False(everyplay.IsEnabled);
		everyplay.StartRecording();
		Assert.False(Everyplay.IsRecording());
		Assert.False(everyplay.GotVideo);
	}

	[Fact]
	public void ASingleCoreDeviceTurnsRecordingOffForGood()
	{
		Everyplay.SetSingleCoreDevice(true);
		EveryplayManager everyplay = Boot().EveryplayManager;

		Assert.False(everyplay.IsEnabled);
		Assert.False(everyplay.IsSupported);
		Assert.Equal(-1, PlayerPrefs.GetInt("EveryplayEnabled"));
	}

	[Fact]
	public void NothingIsRecordedInTheTutorialOrBeforeTheRecorderIsReady()
	{
		EveryplayManager everyplay = Boot().EveryplayManager;
		everyplay.TutorialOn = true;
		everyplay.StartRecording();
		Assert.False(Everyplay.IsRecording());

		everyplay.TutorialOn = false;
		Everyplay.SetReadyForRecording(false);
		everyplay.StartRecording();
		Assert.False(Everyplay.IsRecording());
		everyplay.PlayLastRecording();
		Assert.Equal(0, Everyplay.LastRecordingPlayCount);

		Everyplay.SetReadyForRecording(true);
		everyplay.StartRecording();
		Assert.True(Everyplay.IsRecording());
	}

	[Fact]
	public void AMatchIsRecordedFromItsStartToItsEnd()
	{
		GameManager gm = Boot();
		gm.matchSettings = new MatchSettings { gameMode = Utils.GameMode.Classic, level = 1, p1Car = 1, p2Car = 2, p1Helmet = 1, p2Helmet = 2, p1AIOn = true, p2AIOn = true };
		SceneManager.LoadScene("Game");
		Program.CreateGameScene();
		EngineHost.Step();
		Assert.Equal("Buggy", Everyplay.Metadata["car"]);
		Assert.Equal("Truck", Everyplay.Metadata["opponent"]);
		Assert.False(Everyplay.IsRecording());

		Object.FindObjectOfType<GameUI>().transform.Find("Tutorial/Play").GetComponent<Button>().onClick.Invoke();
		Assert.True(Everyplay.IsRecording());
		BaseScene scene = Object.FindObjectOfType<BaseScene>();
		scene.Pause();
		Assert.True(Everyplay.IsPaused());
		scene.Unpause();
		Assert.False(Everyplay.IsPaused());

		bool ended = false;
		BaseScene.GameStateChanged += e => ended |= e == GameStateEvent.GameEnded;
		Assert.True(EngineHost.StepUntil(() => ended, 3600));
		Assert.True(Everyplay.IsRecording());
		EngineHost.StepSeconds(2.1f);
		Assert.False(Everyplay.IsRecording());
	}
}
