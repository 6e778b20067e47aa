// The host's part of the engine (not one of the game's scripts): it builds the scene in code,
// setting serialized fields by name as a scene file would, runs frames at one fixed time step and
// reads typed commands from standard input, printing what the screen would show.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Game
{
	public const	float	FrameTime = 0.05f;
	/// <summary>A click or a press lasts two frames, so that what it opens has started.</summary>
	public const	float	ClickTime = 2 * FrameTime;

	public static void	Main()
	{
		Build();
		Engine.Step(FrameTime);
		Console.WriteLine(Screen());
		string	command;
		while ((command = Console.ReadLine()) != null && command.Trim() != "quit")
			Console.WriteLine(Do(command));
	}

	/// <summary>A new scene; nothing runs before the first frame.</summary>
	public static void	Build()
	{
		Engine.Reset();
		Add<Camera>(Obj("Main Camera", null, new Vector3(0, 0, -10)));
		var canvas = Obj("Canvas", null, default(Vector3), true).transform;
		var ressources = Obj("UIRessources", canvas);
		Add<UIRessources>(ressources, "_supplyCount", Child<Text>(ressources, "Supply"), "_toolsCount", Child<Text>(ressources, "Tools"));
		Add<Animator>(Obj("UITop", canvas));
		Add<Animator>(Obj("UITitle", canvas)).SetBool("isShow", true);

		var card = Prefab("Card");
		Add<UIAvatarCard>(card, "_picture", Child<Image>(card, "Picture"), "_icon", Child<Image>(card, "Icon"), "_name", Child<Text>(card, "Name"), "_health", Child<Text>(card, "Health"), "_healthBar", LifeBar(card), "_description", Child<Text>(card, "Description"), "_sacrifice", Child<Button>(card, "Sacrifice"));
		var row = Prefab("Crew Row");
		Add<Button>(row);
		Add<UIAvatar>(row, "_picture", Child<Image>(row, "Picture"), "_icon", Child<Image>(row, "Icon"), "_healthBar", LifeBar(row), "_avatarCardPrefab", card);
		var buble = Prefab("Buble");
		Add<UIBuble>(buble, "_okButton", Child<Button>(buble, "OK"), "_speakerName", Child<Text>(buble, "Speaker"), "_text", Child<Text>(buble, "Message"), "_speakerSprite", Child<Image>(buble, "Picture"), "_defaultSprite", Asset<Sprite>("default speaker"));
		var panel = Obj("UIHorde", canvas);
		panel.transform.localScale = Vector3.zero;
		var uiHorde = Add<UIHorde>(panel, "_campButton", Child<Button>(panel, "Camp"), "_totemButton", Child<Button>(panel, "Totem"), "_grid", Obj("Grid", panel.transform).transform, "_avatarPrefab", row);

		var oasis = Prefab("Oasis", false);
		Add<BoxCollider>(oasis);
		Add<OasisEvent>(oasis, "_ticDelay", 1f, "_supplyValue", 5, "_supplyMax", 20, "_cookModifier", 2);
		var wreck = Prefab("Wreck", false);
		Add<BoxCollider>(wreck);
		Add<WreckEvent>(wreck, "_ticDelay", 1f, "_toolsValue", 1, "_toolsMax", 3, "_engineerModifier", 2);

		Add<DecorsManagerScript>(Obj("DecorsManagerScript", null), "speedParallax", 2f, "coefspeedPlans", new[] { 1f, 0.5f });
		var firstPlan = Layer("Premier Plan", 0, 0);
		var centralPlan = Layer("Plan Central", 1, 2);
		var wreckPart = Obj("Part", Obj("Plan Epave", centralPlan.transform).transform);
		var ruins = Obj("Ruins", Obj("Plan", wreckPart.transform, new Vector3(15, 0, 0)).transform, new Vector3(0, 0, 2));
		Add<BoxCollider>(ruins);
		Add<RuinsEvent>(ruins, "_ticDelay", 1f, "_favorValue", 1, "_favorMax", 5, "_campModifier", 2);
		centralPlan.parts = centralPlan.parts.Concat(new[] { wreckPart }).ToArray();

		var gameManager = Add<GameManager>(Obj("GameManager", null), "_timeBetweenEvents", 10f, "_walkingTimeBetweenEvents", 5f, "_baseEventProbability", 30f, "_probabilityModifier", 20f, "BublePrefab", buble, "_mainCanvas", canvas,
			"_centralPlan", centralPlan, "_firstPlan", firstPlan, "_planCentralGameObject", centralPlan.gameObject, "_oasisPrefab", oasis, "_wreckPrefab", wreck);
		var horde = Obj("Horde", null);
		Add<BoxCollider>(horde).size = new Vector3(2, 2, 10);
		Add<Horde>(horde, "_walkingSpeed", 1, "_startingSupply", 100, "_startingTools", 10, "_startingFavor", 10, "_supplyConsumptionTic", 5, "_supplyConsumptionAmount", 5,
			"_lifeAvatarRegen", 2, "_lifeAvatarRegenTime", 3f, "_medicModifier", 2, "_campingCost", 5, "_totemCost", 3, "_uiHorde", uiHorde, "_totem", Prefab("Totem", false));
		Add<Animator>(Obj("Campement", horde.transform));
		string[] names = { "Amon", "Bako", "Cyra", "Dag", "Elim" };
		foreach (EAvatarType type in Enum.GetValues(typeof(EAvatarType)))
		{
			var member = Obj(names[(int)type], horde.transform);
			Add<Animator>(member);
			Add<Avatar>(member, "_type", type, "_maxLife", 10 + 5 * (int)type, "_damages", 1, "_name", member.name, "_description", gameManager.GetDesc(type),
				"_picture", Asset<Sprite>(member.name), "_icon", type >= EAvatarType.Medic ? Asset<Sprite>(type + " icon") : null);
		}
		var sound = Obj("SoundScript", null);
		Add<AudioSource>(sound);
		Add<SoundScript>(sound, "intro_sound", Asset<AudioClip>("intro"), "ingame_sound", Asset<AudioClip>("in game"));
	}

	/// <summary>A layer of three parts whose plans stand 10 apart, each with an "Image".</summary>
	static ParallaxScript	Layer(string name, int index, float z)
	{
		var layer = Obj(name, null, new Vector3(0, 0, z));
		var sprites = new[] { Asset<Sprite>("dunes"), Asset<Sprite>("rocks") };
		var parts = new GameObject[3];
		for (int i = 0; i < parts.Length; i++)
		{
			parts[i] = Obj("Part", layer.transform);
			Add<SpriteRenderer>(Obj("Image", Obj("Plan", parts[i].transform, new Vector3(10 * i, 0, 0)).transform)).sprite = sprites[0];
		}
		return Add<ParallaxScript>(layer, "parts", parts, "sprites", sprites, "index", index, "posXparallaxplantoset", 10f, "speedlerptime", 1f, "switchSpriteActivation", true);
	}

	static GameObject	Obj(string name, Transform parent, Vector3 position = default(Vector3), bool ui = false)
	{
		var go = ui || parent is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		go.transform.SetParent(parent);
		go.transform.localPosition = position;
		return go;
	}

	static GameObject	Prefab(string name, bool ui = true)
	{
		var go = Obj(name, null, default(Vector3), ui);
		Engine.MakePrefab(go);
		return go;
	}

	static T	Asset<T>(string name) where T : UnityEngine.Object, new()
	{
		return new T { name = name };
	}

	static T	Child<T>(GameObject parent, string name) where T : Component
	{
		return Add<T>(Obj(name, parent.transform));
	}

	static UILifeBar	LifeBar(GameObject parent)
	{
		var bar = Obj("LifeBar", parent.transform);
		return Add<UILifeBar>(bar, "_background", Child<Image>(bar, "Background"), "_foreground", Child<Image>(bar, "Foreground"));
	}

	/// <summary>Adds a component and sets its fields by name, private ones too.</summary>
	static T	Add<T>(GameObject go, params object[] fields) where T : Component
	{
		var component = go.AddComponent<T>();
		for (int i = 0; i < fields.Length; i += 2)
		{
			FieldInfo	field = null;
			for (var type = typeof(T); field == null; type = type.BaseType)
				field = type.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			field.SetValue(component, fields[i + 1]);
		}
		return component;
	}

	/// <summary>Runs one typed command and returns the screen, or says why it did nothing.</summary>
	public static string	Do(string command)
	{
		var words = command.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		var verb = words.Length > 0 ? words[0] : "";
		float	value;
		var numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out value) && value >= 0 ? value : float.NaN).ToArray();

		if ((verb == "walk" || verb == "wait") && numbers.Length == 1 && !float.IsNaN(numbers[0]))
		{
			Input.SetKey(KeyCode.Space, verb == "walk");
			Run(numbers[0]);
			if (verb == "walk")
			{
				Input.SetKey(KeyCode.Space, false);
				Run(FrameTime);
			}
		}
		else if (verb == "click" && numbers.Length == 2 && !numbers.Any(float.IsNaN))
		{
			Input.Click(new Vector3(numbers[0], numbers[1], 0));
			Run(ClickTime);
		}
		else if (verb == "press" && words.Length == 2)
		{
			if (!Press(words[1]))
				return "nothing to press: " + words[1];
			Run(ClickTime);
		}
		else
			return "unknown or malformed command: " + command;
		return Screen();
	}

	public static void	Run(float seconds)
	{
		for (int frames = (int)Math.Round(seconds / FrameTime); frames > 0; frames--)
			Engine.Step(FrameTime);
	}

	/// <summary>Clicks a shown button by its name, or a crew row by its number from 1.</summary>
	static bool		Press(string name)
	{
		int		row;
		var grid = UIHorde.Instance.transform.FindChild("Grid");
		var target = int.TryParse(name, out row) ? (row >= 1 && row <= grid.childCount ? grid.GetChild(row - 1).gameObject : null) : GameObject.Find(name);
		var button = target ? target.GetComponent<Button>() : null;
		for (var t = button ? button.transform : null; t; t = t.parent)
			if (t.localScale.x == 0)
				return false;
		if (!button)
			return false;
		try
		{
			button.onClick.Invoke();
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
		return true;
	}

	public static string	Screen()
	{
		var horde = Horde.Instance;
		var music = (AudioSource)UnityEngine.Object.FindObjectOfType(typeof(AudioSource));
		var screen = new StringBuilder();
		screen.AppendFormat("time {0:0.00}  supply {1}  tools {2}  favor {3}  music {4}{5}\n", Time.time, UIRessources.Instance.SupplyCount.text, UIRessources.Instance.ToolsCount.text,
			horde.CurrentFavor, music.clip.name, music.loop ? " (loop)" : "");
		screen.AppendFormat("camping {0}  Campement {1}  UITop {2}  UITitle {3}\n", horde.IsCamping ? "yes" : "no", Shows("Campement"), Shows("UITop"), Shows("UITitle"));
		foreach (var member in horde.Members)
			screen.AppendFormat("  {0} the {1}: life {2}{3}\n", member.Surname, member.Type, member.CurrentLife, member.GetComponent<Animator>().GetBool("isWalking") ? ", walking" : "");

		var grid = UIHorde.Instance.transform.FindChild("Grid");
		screen.AppendLine(UIHorde.Instance.transform.localScale.x == 0 ? "crew panel closed" : "crew panel open (Camp, Totem)");
		for (int i = 0; i < grid.childCount; i++)
			screen.AppendFormat("  [{0}] {1}, icon {2}, life bar {3}\n", i + 1, Part(grid.GetChild(i), "Picture"), Part(grid.GetChild(i), "Icon"), Bar(grid.GetChild(i)));
		foreach (var card in UnityEngine.Object.FindObjectsOfType<UIAvatarCard>())
			screen.AppendFormat("card: {0} ({1}, icon {2}) health {3}, bar {4} [Sacrifice]\n  {5}\n", Part(card.transform, "Name"), Part(card.transform, "Picture"), Part(card.transform, "Icon"),
				Part(card.transform, "Health"), Bar(card.transform), Part(card.transform, "Description"));
		foreach (var buble in UnityEngine.Object.FindObjectsOfType<UIBuble>())
			screen.AppendFormat("bubble: {0} ({1}): {2} [OK]\n", Part(buble.transform, "Speaker"), Part(buble.transform, "Picture"), Part(buble.transform, "Message"));

		foreach (var layer in UnityEngine.Object.FindObjectsOfType<ParallaxScript>())
		{
			screen.Append(layer.name + ":");
			foreach (var plan in layer.parts.Select(p => p.transform.FindChild("Plan")))
				screen.AppendFormat(" {0:0.0}{1}", plan.localPosition.x, plan.FindChild("Image") ? " " + plan.FindChild("Image").GetComponent<SpriteRenderer>().sprite.name : " (" + plan.parent.parent.name + ")");
			screen.AppendLine();
		}
		foreach (var decor in UnityEngine.Object.FindObjectsOfType<GameEvent>())
			screen.AppendFormat("{0} ({1}) on {2} at x {3:0.0}\n", decor.name, decor.GetType().Name, decor.transform.root.name, decor.transform.position.x);
		var totems = GameObject.Find("Premier Plan").transform.GetComponentsInChildren<Transform>().Count(t => t.name == "Totem(Clone)");
		if (totems > 0)
			screen.AppendFormat("totems on Premier Plan: {0}\n", totems);
		return screen.ToString();
	}

	static string	Shows(string name)
	{
		return GameObject.Find(name).GetComponent<Animator>().GetBool("isShow") ? "shown" : "hidden";
	}

	/// <summary>What a child shows: its text or its picture's name, or "none" when hidden.</summary>
	static string	Part(Transform root, string name)
	{
		var part = root.FindChild(name);
		if (!part.gameObject.activeSelf)
			return "none";
		var text = part.GetComponent<Text>();
		return text != null ? text.text : part.GetComponent<Image>().sprite + "";
	}

	static string	Bar(Transform root)
	{
		return string.Format("{0:0}%", root.GetComponentsInChildren<UILifeBar>()[0].Foreground.rectTransform.localScale.x * 100);
	}
}
