/*
 * Each xUnit fact first calls Game.Build, directly or through Start. It then drives time with
 * Game.Run, clicks and button presses with Game.Do, and keys with Input.SetKey. Afterwards it
 * checks the horde, the UI singletons and scene objects found by name. The helpers read private
 * fields by reflection, spawn GameManager event prefabs on the horde, add up per-frame gains, run
 * frames until a condition holds, and capture console output. Because the engine state is static,
 * parallel runs are switched off and every test builds the scene again.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The stand-in engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The jobs of the game, each through the example's scene and the game's own scripts.</summary>
public class JobTests
{
	static Horde	Horde { get { return Horde.Instance; } }

	/// <summary>
	/// Builds the scene and advances one frame before the test begins.
	/// </summary>
	static void		Start()
	{
		Game.Build();
		Game.Run(Game.FrameTime);
	}

	/// <summary>
	/// List.Find gives null once no member of that type is left, which the peon test relies on.
	/// </summary>
	static Avatar	Member(EAvatarType type) { return Horde.Members.Find(m => m.Type == type); }
	static bool		Shown(string name) { return GameObject.Find(name).GetComponent<Animator>().GetBool("isShow"); }
	static string	Text(Component root, string child) { return root.transform.FindChild(child).GetComponent<Text>().text; }
	/// <summary>
	/// Reads the x scale of the first life bar's foreground, which the tests expect to be the life
	/// fraction: 1 when full, 0.75 after a quarter is lost.
	/// </summary>
	static float	Bar(Component root) { return root.GetComponentsInChildren<UILifeBar>()[0].Foreground.rectTransform.localScale.x; }
	static Transform	Grid { get { return UIHorde.Instance.transform.FindChild("Grid"); } }
	static bool		Walking { get { return Horde.Members.Any(m => m.GetComponent<Animator>().GetBool("isWalking")); } }

	/// <summary>
	/// GetField with NonPublic skips private fields declared on base classes, so the loop climbs
	/// from the runtime type toward object until one type declares the name; if none does, the type
	/// becomes null and the call throws.
	/// </summary>
	static T		Field<T>(object target, string name)
	{
		for (var type = target.GetType(); ; type = type.BaseType)
		{
			var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (field != null)
				return (T)field.GetValue(target);
		}
	}

	/// <summary>Brings one of the GameManager's event prefabs to where the horde stands.</summary>
	static GameObject	Visit(string prefab)
	{
		// The prefab is read from a GameManager field by name, such as "_oasisPrefab", and placed
		// on the horde so the horde stands inside it at once.
		return UnityEngine.Object.Instantiate(Field<GameObject>(GameManager.Instance, prefab), Horde.transform.position, Quaternion.identity);
	}

	/// <summary>What a value gains frame by frame over some seconds, losses left out.</summary>
	static int		Gained(Func<int> value, float seconds)
	{
		int		gained = 0;
		// The loop runs one frame per FrameTime, ceil(seconds / FrameTime) times, and ignores
		// drops such as supply tics through Math.Max.
		for (int frame = 0; frame < seconds / Game.FrameTime; frame++)
		{
			int		before = value();
			Game.Run(Game.FrameTime);
			gained += Math.Max(0, value() - before);
		}
		return gained;
	}

	static void		RunUntil(Func<bool> done, float seconds)
	{
		// Stops as soon as done holds; the final assert fails the test if the time ran out first.
		for (int frame = 0; frame < seconds / Game.FrameTime && !done(); frame++)
			Game.Run(Game.FrameTime);
		Assert.True(done());
	}

	static string	Logged(Action run)
	{
		var console = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		try
		{
			run();
		}
		finally
		{
			// Restored in finally so a throwing run does not leave later output captured.
			Console.SetOut(console);
		}
		return log.ToString();
	}

	[Fact]
	public void		StartGathersTheCrewShowsTheCountersAndLoopsTheMusicAfterTheIntro()
	{
		Start();
		var music = UnityEngine.Object.FindObjectsOfType<AudioSource>().Single();

		// Members come in the declaration order of EAvatarType, one per value.
		Assert.Equal(Enum.GetValues(typeof(EAvatarType)), Horde.Members.Select(m => m.Type).ToArray());
		Assert.Equal("95", UIRessources.Instance.SupplyCount.text);
		Assert.Equal("10", UIRessources.Instance.ToolsCount.text);
		// The music switch falls between these two checks: still the intro just before, looping
		// "in game" just after.
		Game.Run(21.8f);
		Assert.Equal("intro", music.clip.name);
		Game.Run(0.2f);
		Assert.Equal("in game", music.clip.name);
		Assert.True(music.loop && music.isPlaying);
	}

	[Fact]
	public void		WalkEasesAndScrollsTheLayersWrapsThemAndStopsWithSpace()
	{
		Start();
		var firstPlan = GameObject.Find("Premier Plan").GetComponent<ParallaxScript>().parts.Select(p => p.transform.FindChild("Plan")).ToArray();
		var wreckPlan = GameObject.Find("Plan Epave").transform.FindChild("Part/Plan");

		Input.SetKey(KeyCode.Space, true);
		Game.Run(1);
		// After one second the first part has moved left by less than two units, which checks that
		// the walk starts slowly.
		Assert.InRange(firstPlan[0].localPosition.x, -1.9f, -0.1f);
		Assert.True(Shown("UITop") && !Shown("UITitle") && Walking && Horde.IsWalking);
		Game.Run(29);
		Input.SetKey(KeyCode.Space, false);
		// Releasing space takes effect within one frame.
		Game.Run(Game.FrameTime);

		Assert.False(Walking || Horde.IsWalking);
		// After 30 s of walking, every part still lies between -10 and 20, so parts have been
		// wrapped back rather than scrolled away.
		Assert.All(firstPlan, plan => Assert.InRange(plan.localPosition.x, -10f, 20f));
		Assert.NotEqual(new[] { 0f, 10f, 20f }, firstPlan.Select(p => p.localPosition.x));
		Assert.True(wreckPlan.localPosition.x < -10);
	}

	[Fact]
	public void		SupplyDropsEachTicAndStarvationDamagesEveryMemberUntilGameOver()
	{
		Start();
		Game.Run(4.8f);
		// A supply tic of 5 falls between 4.8 s and 5.2 s: 95 before, 90 after.
		Assert.Equal(95, Horde.CurrentSupply);
		Game.Run(0.4f);
		Assert.Equal("90", UIRessources.Instance.SupplyCount.text);

		RunUntil(() => Horde.CurrentSupply < 50, 60);
		var buble = UnityEngine.Object.FindObjectsOfType<UIBuble>().Single();
		Assert.Equal("Elim", Text(buble, "Speaker"));
		Assert.StartsWith("We are low in supply", Text(buble, "Message"));
		RunUntil(() => Horde.CurrentSupply <= 0, 60);
		Assert.StartsWith("You have no food left", Text(UnityEngine.Object.FindObjectsOfType<UIBuble>().Single(), "Message"));
		// Lives when supply hits zero, in member order.
		Assert.Equal(new[] { 5, 10, 15, 20, 25 }, Horde.Members.Select(m => m.CurrentLife));

		RunUntil(() => Horde.Members.Count < 5, 6);
		// Within the next tic each member loses 5: the first falls from 5 to 0 and leaves, and
		// 10..25 become 5..20.
		Assert.Equal(new[] { 5, 10, 15, 20 }, Horde.Members.Select(m => m.CurrentLife));
		var log = Logged(() => Game.Run(30));
		Assert.Empty(Horde.Members);
		// The console must show "GameOver" exactly once when the last member dies.
		Assert.Equal("GameOver" + Environment.NewLine, log);
	}

	[Fact]
	public void		EventsComeWithRisingChanceAlternateAndRideThePlanUntilItWrapsAgain()
	{
		Game.Build();
		var gameManager = GameManager.Instance;
		// Set right after Build, before any frame, so the event chance is under the test's control
		// from the start.
		typeof(GameManager).GetField("_baseEventProbability", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(gameManager, 0f);
		typeof(GameManager).GetField("_probabilityModifier", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(gameManager, 100f);
		// Gives the newest GameEvent named "Event", or null while none exists.
		Func<GameEvent>	placed = () => UnityEngine.Object.FindObjectsOfType<GameEvent>().LastOrDefault(e => e.name == "Event");

		Input.SetKey(KeyCode.Space, true);
		RunUntil(() => placed() != null, 40);
		var wreck = placed();
		var plan = wreck.transform.parent.parent;
		Assert.IsType<WreckEvent>(wreck);
		Assert.Equal("Premier Plan", plan.root.name);
		Assert.Equal(new Vector3(0, 0.5f, -1), wreck.transform.localPosition);
		// Relies on the engine object's truth test, which turns false once the object is
		// destroyed.
		RunUntil(() => !wreck, 20);
		// By the time the wreck is gone, its plan has been carried around to beyond 19.
		Assert.True(plan.localPosition.x > 19);

		// The next event is an oasis, which lives on the central plan instead.
		RunUntil(() => placed() is OasisEvent, 40);
		Assert.Equal("Plan Central", placed().transform.root.name);
		Assert.Equal(new Vector3(0, 0, -1), placed().transform.localPosition);
	}

	[Fact]
	public void		OasisFeedsTheHordeWhileInsideAndTheCookDoublesGainAndCap()
	{
		Start();
		// After 70 s of tics, supply sits low enough that the oasis gain over 8 s is not cut off.
		Game.Run(70);
		var oasis = Visit("_oasisPrefab");
		Assert.Equal(40, Gained(() => Horde.CurrentSupply, 8));
		var buble = UnityEngine.Object.FindObjectsOfType<UIBuble>().Single();
		Assert.Contains(Text(buble, "Speaker"), Horde.Members.Select(m => m.Surname));
		Assert.StartsWith("This oasis is a horn of plenty", Text(buble, "Message"));

		// With the cook dead and a fresh oasis placed for the horde to enter, the same 8 s give
		// half as much: 20 instead of 40.
		Member(EAvatarType.Cook).ReceiveDamages(100);
		UnityEngine.Object.Destroy(oasis);
		Visit("_oasisPrefab");
		Assert.Equal(20, Gained(() => Horde.CurrentSupply, 8));
		Horde.ChangeSupply(50);
		// Adding 60 leaves the counter at 100, the cap once the cook is gone.
		Horde.ChangeSupply(10);
		Assert.Equal("100", UIRessources.Instance.SupplyCount.text);
	}

	[Fact]
	public void		WreckGivesToolsAndTheEngineerDoublesGainAndCapUpToTheStartingTools()
	{
		Start();
		// The second Camp breaks the first, so the horde is not camping when the wreck arrives.
		Horde.Camp();
		Horde.Camp();
		Horde.BuildTotem();
		var wreck = Visit("_wreckPrefab");
		Assert.Equal(6, Gained(() => Horde.CurrentTools, 5));
		Assert.StartsWith("This spaceship wreck", Text(UnityEngine.Object.FindObjectsOfType<UIBuble>().Single(), "Message"));
		// The horde leaves the wreck for one frame; once the wreck is put back, no tools come in
		// the following second.
		wreck.transform.position += new Vector3(5, 0, 0);
		Game.Run(Game.FrameTime);
		wreck.transform.position = Horde.transform.position;
		Assert.Equal(0, Gained(() => Horde.CurrentTools, 1));

		Member(EAvatarType.Engineer).ReceiveDamages(100);
		Horde.BuildTotem();
		UnityEngine.Object.Destroy(wreck);
		Visit("_wreckPrefab");
		// Without the engineer, the same 5 s give 3 tools instead of 6.
		Assert.Equal(3, Gained(() => Horde.CurrentTools, 5));
		Horde.ChangeTools(5);
		// Adding 5 stops at 10, the starting tools.
		Assert.Equal("10", UIRessources.Instance.ToolsCount.text);
	}

	[Fact]
	public void		RuinsGiveFavorPerTicDoubledWhileCampingCappedAtTheStartingFavor()
	{
		Start();
		var ruins = UnityEngine.Object.FindObjectsOfType<RuinsEvent>().Single();
		Horde.Camp();
		ruins.transform.position = Horde.transform.position;
		Game.Run(10);

		// The ruins have counted 6 favor given, while the horde's favor sits at the cap of 10.
		Assert.Equal(6, Field<int>(ruins, "_addedFavor"));
		Assert.Equal(10, Horde.CurrentFavor);
	}

	[Fact]
	public void		ClickOnTheHordeOpensThePanelWithARowPerMemberAndClosesIt()
	{
		Start();
		// A click at x 100 misses the horde and leaves the panel closed (scale 0); x 400 opens it.
		Game.Do("click 100 300");
		Assert.Equal(0, UIHorde.Instance.transform.localScale.x);

		Game.Do("click 400 300");
		Assert.Equal(1, UIHorde.Instance.transform.localScale.x);
		var rows = Grid.GetComponentsInChildren<UIAvatar>();
		Assert.Equal(Horde.Members, rows.Select(r => r.Target));
		foreach (var row in rows)
		{
			Assert.Equal(row.Target.Picture, row.transform.FindChild("Picture").GetComponent<Image>().sprite);
			Assert.Equal(row.Target.Icon != null, row.transform.FindChild("Icon").gameObject.activeSelf);
			Assert.Equal(1, Bar(row));
		}

		Game.Do("click 400 300");
		Assert.Equal(0, UIHorde.Instance.transform.localScale.x);
		// Closing destroys every row and removes each member's OnValueChanged handler.
		Assert.Equal(0, Grid.childCount);
		Assert.All(Horde.Members, m => Assert.Null(m.OnValueChanged));
	}

	[Fact]
	public void		LifeBarsFollowDamageAndHealCappedAtMaxLife()
	{
		Start();
		Game.Do("click 400 300");
		var medic = Member(EAvatarType.Medic);
		// The third row belongs to the medic, third in member order.
		var row = Grid.GetChild(2);

		medic.ReceiveDamages(5);
		// Losing 5 leaves 75%, so the medic's maximum is 20; healing 10 from 15 then stops at 20.
		Assert.Equal(75, medic.GetPercentLife());
		Assert.Equal(0.75f, Bar(row));
		medic.ReceiveHeal(10);
		Assert.Equal(20, medic.CurrentLife);
		Assert.Equal(1, Bar(row));
	}

	[Fact]
	public void		RowOpensOneCardWithTheMembersHealthAndSacrificeDamagesIt()
	{
		Start();
		Game.Do("click 400 300");
		// Pressing row 3 opens the medic's card under the main canvas.
		Game.Do("press 3");
		var card = UnityEngine.Object.FindObjectsOfType<UIAvatarCard>().Single();
		var medic = Member(EAvatarType.Medic);

		Assert.Equal(GameManager.Instance.MainCanvas, card.transform.parent);
		Assert.Equal("Cyra", Text(card, "Name"));
		Assert.Equal(medic.Description, Text(card, "Description"));
		Assert.Equal(medic.Icon, card.transform.FindChild("Icon").GetComponent<Image>().sprite);
		Game.Do("press Sacrifice");
		Assert.Equal("15", Text(card, "Health"));
		// Sacrifice costs the medic 5, from 20 to 15.
		Assert.Equal(0.75f, Bar(card));

		Game.Do("press 1");
		// Opening another row replaces the card, and the old card drops its handler, so only the
		// panel row still listens to the medic.
		card = UnityEngine.Object.FindObjectsOfType<UIAvatarCard>().Single();
		Assert.Equal("Amon", Text(card, "Name"));
		Assert.Single(medic.OnValueChanged.GetInvocationList());
		// The first row's member shows no icon.
		Assert.False(card.transform.FindChild("Icon").gameObject.activeSelf);
		GameManager.Instance.PopUp(null, "Sand ahead");
		// Any popup closes an open card.
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<UIAvatarCard>());
	}

	[Fact]
	public void		MemberAtZeroLifeLeavesWithItsRowAndCardAndTheLastLossEndsTheGame()
	{
		Start();
		Game.Do("click 400 300");
		Game.Do("press 1");
		// Two sacrifices bring the peon to zero, which removes it together with its row and card.
		Game.Do("press Sacrifice");
		Game.Do("press Sacrifice");

		Assert.Null(Member(EAvatarType.Peon));
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<UIAvatarCard>());
		Assert.Equal(4, Grid.childCount);
		// Iterates a copy because each death removes the member from Members.
		var log = Logged(() => Horde.Members.ToList().ForEach(m => m.ReceiveDamages(100)));
		Assert.Equal("GameOver" + Environment.NewLine, log);
		Assert.Equal(0, UIHorde.Instance.transform.localScale.x);
		Assert.Equal(0, Grid.childCount);
	}

	[Fact]
	public void		CampCostsToolsStopsTheWalkHealsWithTheMedicAndBreaksAgain()
	{
		Start();
		Game.Do("click 400 300");
		var peon = Member(EAvatarType.Peon);
		var engineer = Member(EAvatarType.Engineer);
		peon.ReceiveDamages(8);
		engineer.ReceiveDamages(10);

		Game.Do("press Camp");
		Assert.True(Horde.IsCamping && Shown("Campement"));
		// Camping costs 5 of the 10 starting tools.
		Assert.Equal("5", UIRessources.Instance.ToolsCount.text);
		Input.SetKey(KeyCode.Space, true);
		Game.Run(4);
		Assert.False(Walking || Horde.IsWalking || DecorsManagerScript.Instance.caravaneIsWalking);
		// Holding space while camping does not walk, and within 4 s the medic has healed both
		// damaged members.
		Assert.Equal(new[] { 10, 23 }, new[] { peon.CurrentLife, engineer.CurrentLife });

		Game.Do("press Camp");
		Assert.False(Horde.IsCamping || Shown("Campement"));
		// Breaking camp closes the panel; reopening it rebuilds all five rows.
		Assert.Equal(0, UIHorde.Instance.transform.localScale.x);
		Game.Do("click 400 300");
		Assert.Equal(5, Grid.childCount);
		// Camp with 5 tools spends them, the next call breaks camp, and the third finds no tools
		// and does not camp.
		Horde.Camp();
		Horde.Camp();
		Horde.Camp();
		Assert.False(Horde.IsCamping);
		Assert.Equal(0, Horde.CurrentTools);
	}

	[Fact]
	public void		TotemIsBuiltAtTheHordeOnTheFirstPlanAndPaidWhenToolsSuffice()
	{
		Start();
		Game.Do("click 400 300");
		for (int press = 0; press < 4; press++)
			Game.Do("press Totem");

		var totems = GameObject.Find("Premier Plan").transform.GetComponentsInChildren<Transform>().Where(t => t.name == "Totem(Clone)").ToArray();
		Assert.Equal(4, totems.Length);
		Assert.All(totems, t => Assert.Equal(Horde.transform.position, t.position));
		// All four presses place a totem, but the tools fall only from 10 to 1.
		Assert.Equal("1", UIRessources.Instance.ToolsCount.text);
	}

	[Fact]
	public void		BubbleShowsTheSpeakerOrTheDefaultPictureAndOkClosesIt()
	{
		Start();
		GameManager.Instance.PopUp(Member(EAvatarType.Cook), "Water!");
		// The second popup replaces the first, so only one bubble exists.
		GameManager.Instance.PopUp(null, "Sand ahead");
		var buble = UnityEngine.Object.FindObjectsOfType<UIBuble>().Single();

		Assert.Equal("Sand ahead", Text(buble, "Message"));
		Assert.False(buble.transform.FindChild("Speaker").gameObject.activeSelf);
		// A null speaker hides the name and falls back to the sprite named "default speaker".
		Assert.Equal("default speaker", buble.transform.FindChild("Picture").GetComponent<Image>().sprite.name);
		GameManager.Instance.PopUp(Member(EAvatarType.Cook), "Water!");
		// The test advances a frame before looking the bubble up again.
		Game.Run(Game.FrameTime);
		buble = UnityEngine.Object.FindObjectsOfType<UIBuble>().Single();
		Assert.Equal("Elim", Text(buble, "Speaker"));
		Assert.Equal(Member(EAvatarType.Cook).Picture, buble.transform.FindChild("Picture").GetComponent<Image>().sprite);

		Game.Do("press OK");
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<UIBuble>());
	}

	[Fact]
	public void		GetDescGivesEachMemberTypeItsOwnText()
	{
		Start();
		var gameManager = GameManager.Instance;
		foreach (EAvatarType type in Enum.GetValues(typeof(EAvatarType)))
			typeof(GameManager).GetField(type + "Desc").SetValue(gameManager, type + " text");

		foreach (EAvatarType type in Enum.GetValues(typeof(EAvatarType)))
			Assert.Equal(type + " text", gameManager.GetDesc(type));
		// A value outside the enum gives "No description".
		Assert.Equal("No description", gameManager.GetDesc((EAvatarType)99));
	}
}
