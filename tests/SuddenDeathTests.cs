/*
 * Drives sudden-death hazards through the engine host and checks their timing, motion and cleanup.
 * LoadMatch and PlayInArena start a real match in the Game scene and keep the GameManager and
 * BaseScene in the gm and scene fields that the assertions read. MakeArena builds a lone arena
 * under a bare camera and activates its hazard at once. Mission must run before LoadMatch, because
 * it boots the GameManager and installs the round-settings override, and LoadMatch reuses that
 * instance instead of booting again. Time moves only through EngineHost stepping, so every
 * position and count below follows from the simulated seconds.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;
using Xunit;
using Object = UnityEngine.Object;

public class SuddenDeathTests : TestBase
{
	/// <summary>
	/// Set by whichever helper starts the test and read by its assertions afterwards.
	/// </summary>
	GameManager gm;
	BaseScene scene;

	// A match in level 1, its arena's sudden deaths set as in the inspector; the cars hover.
	Arena LoadMatch(params SuddenDeathType[] types)
	{
		// Reuses a GameManager that Mission already booted, so the mission and its round-settings
		// override stay in force for this match.
		gm = gm ?? Boot();
		gm.matchSettings = new MatchSettings { gameMode = GameMode.Classic, level = 1, p1Car = 1, p2Car = 2, p1Helmet = 1, p2Helmet = 2, p2AIOn = true };
		SceneManager.LoadScene("Game");
		Program.CreateGameScene();
		scene = GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene>();
		Arena arena = scene.mapScript;
		// The arena's sudden-death fields are written before the first step and before StartGame.
		// The 1 second delay puts the first activation between the 0.9 and 1.1 second checks in
		// SuddenDeathInAMatch.
		arena.suddenDeathTypes = types;
		arena.suddenDeathTime = 1f;
		arena.minWaterHeight = 300f;
		arena.maxWaterHeight = 400f;
		EngineHost.Step();
		scene.StartGame();
		Physics2D.gravity = Vector2.zero;
		return arena;
	}

	[Fact]
	public void SuddenDeathInAMatch()
	{
		Transform water = LoadMatch(SuddenDeathType.Water).transform.Find("Water(Clone)");
		Assert.Equal(-100f, water.position.y, 1);
		// With suddenDeathTime 1, nothing has fired at 0.9 seconds. By 1.1 seconds one activation
		// is counted and the alarm clip is playing.
		EngineHost.StepSeconds(0.9f);
		Assert.Equal(0, gm.EveryplayManager.metadata.suddenDeathActivations);
		EngineHost.StepSeconds(0.2f);
		Assert.Equal(1, gm.EveryplayManager.metadata.suddenDeathActivations);
		Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip.name == "alarm3");

		// The water rises 7 a second toward its height and reaches the helmets 18 above the spawns.
		Assert.True(EngineHost.StepUntil(() => scene.roundOver, 60 * 12));
		// From -100 at 7 a second, about 10.5 seconds of rising leave the water between -27 and
		// -25 when the round ends. Assert.True fails if the round has not ended within the 60 * 12
		// steps.
		Assert.InRange(water.position.y, -27f, -25f);
		Assert.Equal(1, gm.PlayerData.statistics.KilledByWater);

		// The round's end stops it there; the next round starts it over from the bottom.
		EngineHost.StepSeconds(1f);
		Assert.InRange(water.position.y, -27f, -25f);
		EngineHost.StepSeconds(1.1f);
		Assert.False(scene.roundOver);
		Assert.Equal(-100f, water.position.y, 1);
		// The delay restarts with the round, so the second activation comes one second into it.
		EngineHost.StepSeconds(1.1f);
		Assert.Equal(2, gm.EveryplayManager.metadata.suddenDeathActivations);
	}

	// A match that the loader builds in a shipped arena as it is; the cars hover.
	void PlayInArena(GameMode mode, int level, int car, int helmet)
	{
		// Always boots a fresh GameManager, unlike LoadMatch, and leaves the arena's own
		// sudden-death settings as shipped.
		gm = Boot();
		gm.matchSettings = new MatchSettings { gameMode = mode, level = level, p1Car = car, p2Car = car, p1Helmet = helmet, p2Helmet = helmet, p2AIOn = true };
		scene = LoadGameScene();
		scene.StartGame();
		Physics2D.gravity = Vector2.zero;
	}

	[Theory]
	[InlineData(GameMode.Classic, 1, 1, 1, 1)]
	[InlineData(GameMode.Koth, 2, 1, 1, 2)]
	[InlineData(GameMode.Classic, 3, 2, 2, 2)]
	[InlineData(GameMode.Football, 86, 127, 940, 1)]
	[InlineData(GameMode.Football, 88, 118, 941, 1)]
	public void EveryArenaBringsItsSuddenDeaths(GameMode mode, int level, int car, int helmet, int suddenDeaths)
	{
		PlayInArena(mode, level, car, helmet);
		// Shipped arenas are expected to first activate between 9.9 and 10.1 seconds after
		// StartGame. The last data column is the count 3 seconds later, which is 2 where the arena
		// brings a second sudden death.
		EngineHost.StepSeconds(9.9f);
		Assert.Equal(0, gm.EveryplayManager.metadata.suddenDeathActivations);
		EngineHost.StepSeconds(0.2f);
		Assert.Equal(1, gm.EveryplayManager.metadata.suddenDeathActivations);
		// A second one follows after its delay.
		EngineHost.StepSeconds(3f);
		Assert.Equal(suddenDeaths, gm.EveryplayManager.metadata.suddenDeathActivations);
	}

	[Fact]
	public void TheComputerDrownsInTheArenasWaterForTheDailyChallenge()
	{
		PlayInArena(GameMode.Classic, 1, 1, 1);
		// The booted daily challenge is expected to count water kills. The test expects its status
		// to read 1 once the AI's drowning ends the round.
		Assert.Equal(Serializer.Mission.EndConditionType.WaterKills, gm.CurrentDailyChallenge.conditionType);
		Assert.True(EngineHost.StepUntil(() => scene.roundOver, 60 * 30));
		Assert.Equal(1, gm.CurrentDailyChallenge.status);
	}

	// A mission's round settings take the place of the mode's.
	void Mission(Serializer.RoundSettings settings)
	{
		// Installs an active mission with no end conditions, so only its round settings take
		// effect. Call it before LoadMatch, which keeps this GameManager.
		gm = Boot();
		gm.currentMission = new Serializer.Mission { active = true, endConditions = new Serializer.Mission.EndCondition[0], roundSettingsOverride = settings };
	}

	[Fact]
	public void RetractingSuddenDeathAndCarsSpawnWhereItIsFree()
	{
		// The override moves the first activation to 0.5 seconds, so one has fired by 0.6.
		Mission(new Serializer.RoundSettings { overrideSuddenDeathTime = true, suddenDeathTime = 0.5f, suddenDeathRetracts = true });
		Transform water = LoadMatch(SuddenDeathType.Water).transform.Find("Water(Clone)");
		EngineHost.StepSeconds(0.6f);
		Assert.Equal(1, gm.EveryplayManager.metadata.suddenDeathActivations);
		Assert.True(EngineHost.StepUntil(() => scene.roundOver, 60 * 12));
		float top = water.position.y;
		// After the round ends the water is expected to sink 2 in one second. That is slower than
		// the 5 in 0.2 seconds that RetractSuddenDeath(true) gives.
		EngineHost.StepSeconds(1f);
		Assert.Equal(top - 2f, water.position.y, 1);

		// The water still covers the spawn points when the next round starts.
		Assert.True(EngineHost.StepUntil(() => !scene.roundOver, 90));
		// Both cars get (0, 60, 0), the point above that GetFreeSpawnPositions keeps when a hazard
		// covers the spawns.
		Assert.All(Object.FindObjectsOfType<CarBehavior>(), c => Assert.Equal(new Vector3(0f, 60f, 0f), c.transform.position));
	}

	[Fact]
	public void NoSuddenDeathWhereTheRoundSettingsTurnItOff()
	{
		// With suddenDeathEnabled false, the arena's Water type and 1 second delay have no effect,
		// so no activation is counted in 2 seconds.
		Mission(new Serializer.RoundSettings { suddenDeathEnabled = false });
		LoadMatch(SuddenDeathType.Water);
		EngineHost.StepSeconds(2f);
		Assert.Equal(0, gm.EveryplayManager.metadata.suddenDeathActivations);
	}

	[Fact]
	public void SuddenDeathComesBackWhereTheRoundSettingsResetIt()
	{
		Mission(new Serializer.RoundSettings { overrideSuddenDeathTime = true, suddenDeathTime = 0.5f, suddenDeathResets = true, suddenDeathResetTime = 1f });
		Transform water = LoadMatch(SuddenDeathType.Water).transform.Find("Water(Clone)");
		// Activation comes at 0.5 seconds, and 0.95 seconds of rising at 7 a second put the water
		// near -93.3. With suddenDeathResetTime 1 it is back at -100 by 1.55 seconds, and the
		// restarted delay gives a second activation by 2.05.
		EngineHost.StepSeconds(1.45f);
		Assert.Equal(-93.3f, water.position.y, 0);
		EngineHost.StepSeconds(0.1f);
		Assert.Equal(-100f, water.position.y, 0);
		EngineHost.StepSeconds(0.5f);
		Assert.Equal(2, gm.EveryplayManager.metadata.suddenDeathActivations);
	}

	// An arena outside a match; the camera's view reaches from -100 to 100.
	Arena MakeArena(SuddenDeathType type, Action<Arena> setup = null)
	{
		gm = Boot();
		// An orthographic size of 100 gives the view from -100 to 100 that the heights below are
		// measured against. The BaseScene sits under the scene manager's name because no scene is
		// loaded here.
		var cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>().orthographicSize = 100f;
		new GameObject(Loader.SCENE_MANAGER_NAME).AddComponent<BaseScene>();
		Arena arena = Object.Instantiate(gm.GetLevel(1));
		arena.suddenDeathTypes = new[] { type };
		// setup runs before the first step, so changed fields such as the water type are in place
		// when the arena starts.
		if (setup != null) setup(arena);
		EngineHost.Step();
		// With 0, TryActivateSuddenDeath is expected to fire at once and return exactly the
		// configured type. Every test using this helper therefore starts with its hazard live.
		Assert.Equal(new[] { type }, arena.TryActivateSuddenDeath(0f));
		return arena;
	}

	static Transform[] Drops(Arena arena)
	{
		// Instantiate names copies with a (Clone) suffix, so this picks the spawned objects among
		// the arena's direct children only.
		return arena.transform.Cast<Transform>().Where(t => t.name.EndsWith("(Clone)")).ToArray();
	}

	[Theory]
	[InlineData(SuddenDeathType.Asteroids, "Asteroid")]
	[InlineData(SuddenDeathType.Tyres, "LooseTyre")]
	[InlineData(SuddenDeathType.RandomItems, "")]
	[InlineData(SuddenDeathType.Penguins, "Penguin")]
	[InlineData(SuddenDeathType.Rockets, "RocketAsteroid")]
	[InlineData(SuddenDeathType.Lanterns, "LanternAsteroid")]
	[InlineData(SuddenDeathType.Cows, "CowAsteroid")]
	[InlineData(SuddenDeathType.Football, "FootballAsteroid")]
	[InlineData(SuddenDeathType.Mine, "Mine")]
	public void ShowersFallFromAbove(SuddenDeathType type, string drop)
	{
		Arena arena = MakeArena(type);
		// Drops come about one each half second. One exists after 0.55 seconds, placed between 150
		// and 200 above the view's top edge at 100, and moving down.
		EngineHost.StepSeconds(0.55f);
		Transform fallen = Drops(arena).Single();
		// An empty prefix matches any name, so the RandomItems row accepts whatever item falls.
		Assert.StartsWith(drop, fallen.name);
		Assert.InRange(fallen.position.y, 150f, 200f);
		Assert.True(fallen.GetComponentInChildren<Rigidbody2D>().velocity.y < 0f);
		EngineHost.StepSeconds(0.5f);
		// StopSuddenDeath ends spawning but leaves the two drops made by then. ResetSuddenDeath
		// removes them within one step.
		arena.StopSuddenDeath();
		EngineHost.StepSeconds(1f);
		Assert.Equal(2, Drops(arena).Length);
		arena.ResetSuddenDeath();
		EngineHost.Step();
		Assert.Empty(Drops(arena));
	}

	[Fact]
	public void VolcanoThrowsRocksAndDropsTheOldest()
	{
		Arena arena = MakeArena(SuddenDeathType.Volcano);
		// The first rock is expected within 40 steps at height 65, moving upward two steps later.
		Assert.True(EngineHost.StepUntil(() => Drops(arena).Length == 1, 40));
		Transform rock = Drops(arena)[0];
		Assert.Equal(65f, rock.position.y, 0);
		EngineHost.Step(2);
		Assert.True(rock.GetComponent<Rigidbody2D>().velocity.y > 0f);

		Assert.True(EngineHost.StepUntil(() => Drops(arena).Length == 5, 150));
		Transform[] oldest = Drops(arena);
		// Once 29 rocks exist, the count is expected to fall to 25 within half a second, with the
		// five oldest recorded earlier among those removed.
		Assert.True(EngineHost.StepUntil(() => Drops(arena).Length == 29, 60 * 13));
		EngineHost.StepSeconds(0.5f);
		Assert.Equal(25, Drops(arena).Length);
		Assert.Empty(Drops(arena).Intersect(oldest));
	}

	[Theory]
	[InlineData(SuddenDeathWater.WaterType.Water, "Water(Clone)", 0f)]
	[InlineData(SuddenDeathWater.WaterType.Lava, "Lava(Clone)", 40f)]
	public void LiquidRisesToItsHeightAndRetracts(SuddenDeathWater.WaterType type, string name, float offset)
	{
		// Lava starts 40 above water. Both rise 7 in the first second but only 14 after three. A
		// fast retract then takes 5 off in 0.2 seconds.
		Arena arena = MakeArena(SuddenDeathType.Water, a => { a.suddenDeathWaterType = type; a.maxWaterHeight = 314f; });
		Transform liquid = arena.transform.Find(name);
		Assert.Equal(-100f + offset, liquid.position.y, 1);
		EngineHost.StepSeconds(1f);
		Assert.Equal(-100f + offset + 7f, liquid.position.y, 1);
		EngineHost.StepSeconds(2f);
		Assert.Equal(-100f + offset + 14f, liquid.position.y, 1);
		arena.RetractSuddenDeath(true);
		EngineHost.StepSeconds(0.2f);
		Assert.Equal(-100f + offset + 9f, liquid.position.y, 1);
	}

	[Fact]
	public void StaticWaterStaysWhereItIs()
	{
		// StaticWater is placed at -100 and is expected not to rise.
		Arena arena = MakeArena(SuddenDeathType.StaticWater);
		EngineHost.StepSeconds(1f);
		Assert.Equal(-100f, arena.transform.Find("Water(Clone)").position.y, 1);
	}

	[Fact]
	public void SpikesComeDownFromTheCeilingAndGoBack()
	{
		Arena arena = MakeArena(SuddenDeathType.Spikes);
		Transform spikes = arena.transform.Find("Spikes(Clone)");
		Assert.True(spikes.gameObject.activeSelf);
		// Spikes start at 150, above the view, and descend 10 a second. RetractSuddenDeath(false)
		// lifts them 2 a second, while true returns them to 150 within a second and deactivates
		// them.
		Assert.Equal(150f, spikes.position.y, 1);
		EngineHost.StepSeconds(1f);
		Assert.Equal(140f, spikes.position.y, 1);
		arena.RetractSuddenDeath(false);
		EngineHost.StepSeconds(1f);
		Assert.Equal(142f, spikes.position.y, 1);
		arena.RetractSuddenDeath(true);
		EngineHost.StepSeconds(1f);
		Assert.False(spikes.gameObject.activeSelf);
		Assert.Equal(150f, spikes.position.y, 1);
	}

	[Theory]
	[InlineData(SuddenDeathType.Water, "Water(Clone)", 0f)]
	[InlineData(SuddenDeathType.Spikes, "Spikes(Clone)", -60f)]
	[InlineData(SuddenDeathType.Cows, null, 0f)]
	public void FreeSpawnPositionsLeaveOutWhatAHazardTakes(SuddenDeathType type, string hazard, float y)
	{
		Arena arena = MakeArena(type);
		// Moves the hazard to y: 0 for water and -60 for spikes, so it covers both player spawns.
		// Cows has no fixed hazard object, so nothing is moved.
		if (hazard != null) arena.transform.Find(hazard).position = new Vector3(0f, y, 0f);
		Vector3 above = new Vector3(0f, 60f, 0f);
		// With no hazard the expected list is P1, P2 and (0, 60, 0) in that order; with a hazard
		// only the point above remains.
		Assert.Equal(hazard == null ? new[] { arena.SpawnPositionP1, arena.SpawnPositionP2, above } : new[] { above }, arena.GetFreeSpawnPositions());
	}
}
