using UnityEngine;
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
		Assert.True(Everyplay.IsRecording());
		everyplay.PauseRecording(true);
		Assert.True(Everyplay.IsPaused());
		everyplay.PauseRecording(false);
		Assert.False(Everyplay.IsPaused());

		everyplay.StopRecording(2f);
		EngineHost.StepSeconds(1f);
		Assert.True(Everyplay.IsRecording());
		EngineHost.StepSeconds(1.1f);
		Assert.False(Everyplay.IsRecording());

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
}
